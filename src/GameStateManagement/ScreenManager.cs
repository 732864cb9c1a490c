#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using ZenvoDor;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen. It also holds the shared fonts, menu and bounce
    /// sounds, the settings of the run and the trial and marketplace checks.
    /// </summary>
    class ScreenManager : DrawableGameComponent
    {
        #region Fields

        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> tempScreensList = new List<GameScreen>();

        InputState input = new InputState();

        SpriteBatch spriteBatch;
        SpriteFont font;
        SpriteFont buttonFont;
        SpriteFont buttonBkgndFont;
        SpriteFont hugeFont;
        Texture2D blankTexture;

        SoundEffect menuAcceptSound;
        SoundEffect menuDeclinedSound;
        SoundEffect tableBounceSound;
        SoundEffect cupBounceSound;
        SoundEffect scoreSound;

        BeerPongSettings settings = new BeerPongSettings();

        bool isInitialized;

        #endregion

        #region Properties

        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// A default font shared by all the screens. This saves
        /// each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }

        /// <summary>
        /// The font of the button prompts; "\u0080" to "\u0083" are the A, B, X and Y glyphs.
        /// </summary>
        public SpriteFont GetButtonFont
        {
            get { return buttonFont; }
        }

        /// <summary>
        /// The font of the backing pass drawn under the button prompts.
        /// </summary>
        public SpriteFont GetButtonBkgndFont
        {
            get { return buttonBkgndFont; }
        }

        public SpriteFont GetHugeFont
        {
            get { return hugeFont; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = content.Load<SpriteFont>("Fonts/MenuFont");
            buttonFont = content.Load<SpriteFont>("Fonts/ButtonFont");
            buttonBkgndFont = content.Load<SpriteFont>("Fonts/ButtonBkgndFont");
            hugeFont = content.Load<SpriteFont>("Fonts/HugeFont");

            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture.SetData(new[] { Color.White });

            menuAcceptSound = LoadSound("MenuAccept");
            menuDeclinedSound = LoadSound("MenuDeclined");
            tableBounceSound = LoadSound("TableBounce");
            cupBounceSound = LoadSound("CupBounce");
            scoreSound = LoadSound("Score");

            SetSettings(settings);

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.Activate(false);
            }
        }

        /// <summary>
        /// The sounds are wav files copied into the content folder.
        /// </summary>
        SoundEffect LoadSound(string name)
        {
            using (Stream stream = TitleContainer.OpenStream(
                       Path.Combine(Game.Content.RootDirectory, "Sounds", name + ".wav")))
            {
                return SoundEffect.FromStream(stream);
            }
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.Unload();
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            tempScreensList.Clear();

            foreach (GameScreen screen in screens)
                tempScreensList.Add(screen);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (tempScreensList.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = tempScreensList[tempScreensList.Count - 1];

                tempScreensList.RemoveAt(tempScreensList.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(gameTime, input);

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                screen.Activate(false);
            }

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.Unload();
            }

            screens.Remove(screen);
            tempScreensList.Remove(screen);
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();
            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             Color.Black * alpha);
            spriteBatch.End();
        }

        #endregion

        #region Sounds

        public void PlayMenuAccept()
        {
            PlaySound(menuAcceptSound, 1);
        }

        public void PlayMenuDeclined()
        {
            PlaySound(menuDeclinedSound, 1);
        }

        /// <summary>
        /// The faster the ball, the louder the bounce; at Trajectory.maxSpeed it plays at full
        /// sound volume.
        /// </summary>
        public void PlayTableBounceSound(float velocity)
        {
            PlaySound(tableBounceSound, velocity / Trajectory.maxSpeed);
        }

        public void PlayCupBounceSound(float velocity)
        {
            PlaySound(cupBounceSound, velocity / Trajectory.maxSpeed);
        }

        public void PlayScoreSound()
        {
            PlaySound(scoreSound, 1);
        }

        /// <summary>
        /// Plays at the share of the settings' sound volume; a sound volume of 0 mutes.
        /// </summary>
        void PlaySound(SoundEffect sound, float share)
        {
            float volume = MathHelper.Clamp(share, 0, 1) * settings.soundVolume / 10f;

            if (volume > 0)
                sound.Play(volume, 0, 0);
        }

        #endregion

        #region Settings, Trial and Marketplace

        public BeerPongSettings GetSettings()
        {
            return settings;
        }

        /// <summary>
        /// Keeps the settings for the run and hands the music volume to the media player.
        /// </summary>
        public void SetSettings(BeerPongSettings newSettings)
        {
            settings = newSettings;
            MediaPlayer.Volume = settings.musicVolume / 10f;
        }

        public bool isGameInTrialMode()
        {
            return Guide.IsTrialMode;
        }

        /// <summary>
        /// Opens the marketplace for the pad and returns 0, or returns 1 when that pad has no
        /// signed-in profile to buy with.
        /// </summary>
        public int GotoMarketplace(PlayerIndex playerIndex)
        {
            if (Gamer.SignedInGamers[playerIndex] == null)
                return 1;

            Guide.ShowMarketplace(playerIndex);
            return 0;
        }

        #endregion
    }
}

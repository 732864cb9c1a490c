#region Using Statements
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using ZenvoDor;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The game component that runs the stack of screens, bottom first, and hands the frame's
    /// input to the topmost screen showing. The screens share what it holds: the sprite batch,
    /// the fonts, the sounds, the settings of the run, and the trial and marketplace checks.
    /// </summary>
    class ScreenManager : DrawableGameComponent
    {
        #region Fields

        List<GameScreen> screens = new List<GameScreen>();
        InputState input = new InputState();
        BeerPongSettings settings = new BeerPongSettings();

        /// <summary>
        /// Screens added before the content is loaded are activated when it is.
        /// </summary>
        bool contentLoaded;

        SpriteBatch spriteBatch;
        SpriteFont font;
        SpriteFont buttonFont;
        SpriteFont buttonBkgndFont;
        SpriteFont hugeFont;
        Texture2D blankTexture;

        Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();

        #endregion

        #region Properties

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// The menu font.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }

        /// <summary>
        /// The font of the button prompts, in which "\u0080" to "\u0083" stand for the A, B, X
        /// and Y buttons.
        /// </summary>
        public SpriteFont GetButtonFont
        {
            get { return buttonFont; }
        }

        /// <summary>
        /// The font of the outline drawn under the button prompts.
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

        public ScreenManager(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("Fonts/MenuFont");
            buttonFont = Game.Content.Load<SpriteFont>("Fonts/ButtonFont");
            buttonBkgndFont = Game.Content.Load<SpriteFont>("Fonts/ButtonBkgndFont");
            hugeFont = Game.Content.Load<SpriteFont>("Fonts/HugeFont");

            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture.SetData(new[] { Color.White });

            // The sounds are wav files copied into the content folder as they are.
            foreach (string name in new[] { "MenuAccept", "MenuDeclined", "TableBounce", "CupBounce", "Score" })
            {
                using (Stream stream = TitleContainer.OpenStream(
                           Path.Combine(Game.Content.RootDirectory, "Sounds", name + ".wav")))
                {
                    sounds[name] = SoundEffect.FromStream(stream);
                }
            }

            SetSettings(settings);

            contentLoaded = true;
            foreach (GameScreen screen in screens)
                screen.Activate(false);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the screens from the top down. The first one found showing takes the input,
        /// and every screen under a showing full screen is told that it is covered.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            input.Update();

            bool inputTaken = false;
            bool covered = false;

            // A screen may add or remove screens as it updates, so the walk goes over a copy;
            // screens added now wait for the next frame.
            GameScreen[] stack = screens.ToArray();
            for (int i = stack.Length - 1; i >= 0; i--)
            {
                GameScreen screen = stack[i];
                if (!screens.Contains(screen))
                    continue;

                screen.Update(gameTime, inputTaken, covered);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    if (!inputTaken)
                        screen.HandleInput(gameTime, input);

                    inputTaken = true;
                    covered |= !screen.IsPopup;
                }
            }
        }

        /// <summary>
        /// Draws every screen that isn't hidden, bottom first, so popups stand over the screens
        /// under them.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState != ScreenState.Hidden)
                    screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Puts a screen on top of the stack, driven by the given player's pad or, with null, by
        /// any.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ScreenManager = this;
            screen.ControllingPlayer = controllingPlayer;

            if (contentLoaded)
                screen.Activate(false);

            screens.Add(screen);
        }

        /// <summary>
        /// Takes a screen off at once. Screens leave with ExitScreen, which lets them fade out.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            screen.Unload();
            screens.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Darkens the whole screen by alpha: 0 leaves it, 1 makes it black.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(blankTexture, GraphicsDevice.Viewport.Bounds, Color.Black * alpha);
            spriteBatch.End();
        }

        #endregion

        #region Sounds

        public void PlayMenuAccept()
        {
            PlaySound("MenuAccept", 1);
        }

        public void PlayMenuDeclined()
        {
            PlaySound("MenuDeclined", 1);
        }

        /// <summary>
        /// The bounces are louder the faster the ball; at Trajectory.maxSpeed they are as loud
        /// as the other sounds.
        /// </summary>
        public void PlayTableBounceSound(float velocity)
        {
            PlaySound("TableBounce", velocity / Trajectory.maxSpeed);
        }

        public void PlayCupBounceSound(float velocity)
        {
            PlaySound("CupBounce", velocity / Trajectory.maxSpeed);
        }

        public void PlayScoreSound()
        {
            PlaySound("Score", 1);
        }

        /// <summary>
        /// Plays at share times the sound volume of the settings, out of 10; at 0 nothing plays.
        /// </summary>
        void PlaySound(string name, float share)
        {
            float volume = MathHelper.Clamp(share, 0, 1) * settings.soundVolume / 10f;

            if (volume > 0)
                sounds[name].Play(volume, 0, 0);
        }

        #endregion

        #region Settings, Trial and Marketplace

        public BeerPongSettings GetSettings()
        {
            return settings;
        }

        /// <summary>
        /// Keeps the settings for the run and hands their music volume to the media player.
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
        /// Opens the marketplace for the player and returns 0, or returns 1 when no profile is
        /// signed in on that pad to buy with.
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

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// One layer of the game on the screen manager's stack: a menu, a popup or the match. It
    /// fades in when added, fades out when covered by a full screen or when it leaves, and gets
    /// input only while it is the topmost screen showing.
    /// </summary>
    abstract class GameScreen
    {
        #region Properties

        /// <summary>
        /// A popup is drawn over the screens below it, which then stay shown.
        /// </summary>
        public bool IsPopup { get; protected set; }

        public TimeSpan TransitionOnTime { get; protected set; }

        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// 0 when fully shown, 1 when fully faded out.
        /// </summary>
        public float TransitionPosition { get; private set; } = 1;

        public float TransitionAlpha
        {
            get { return 1 - TransitionPosition; }
        }

        public ScreenState ScreenState { get; private set; } = ScreenState.TransitionOn;

        /// <summary>
        /// Set once the screen is leaving for good: it is removed when its fade-out ends.
        /// </summary>
        public bool IsExiting { get; private set; }

        /// <summary>
        /// Shown or showing, and no screen above it has taken the input.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return hasFocus &&
                       (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        bool hasFocus;

        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The player whose pad drives this screen, or null when any player's may.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return ScreenManager.GraphicsDevice; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Loads the screen's content; the screen manager calls it as the screen is added.
        /// </summary>
        public virtual void Activate(bool instancePreserved) { }

        /// <summary>
        /// Nothing calls this yet; ReplayScreen overrides it.
        /// </summary>
        public virtual void Deactivate() { }

        /// <summary>
        /// Frees the screen's content; the screen manager calls it as the screen is removed.
        /// </summary>
        public virtual void Unload() { }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Runs every frame, whether or not the screen has the input, and moves the fade on.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            hasFocus = !otherScreenHasFocus;

            bool fadingOut = IsExiting || coveredByOtherScreen;
            TimeSpan fadeTime = fadingOut ? TransitionOffTime : TransitionOnTime;
            float step = 1;

            if (fadeTime > TimeSpan.Zero)
                step = (float)(gameTime.ElapsedGameTime.TotalSeconds / fadeTime.TotalSeconds);

            TransitionPosition = MathHelper.Clamp(TransitionPosition + (fadingOut ? step : -step), 0, 1);

            if (!fadingOut)
                ScreenState = TransitionPosition > 0 ? ScreenState.TransitionOn : ScreenState.Active;
            else if (TransitionPosition < 1)
                ScreenState = ScreenState.TransitionOff;
            else if (IsExiting)
                ScreenManager.RemoveScreen(this);
            else
                ScreenState = ScreenState.Hidden;
        }

        /// <summary>
        /// Runs only on the topmost screen that is showing.
        /// </summary>
        public virtual void HandleInput(GameTime gameTime, InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Leaves the stack: after the fade-out, or at once when there is none.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            else
                IsExiting = true;
        }

        #endregion

        #region Outlined Text

        /// <summary>
        /// Draws the rim of outlined text, one pixel wide, in black faded with the screen.
        /// </summary>
        protected void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text,
                                  Vector2 position, Vector2 origin, float scale)
        {
            DrawString(1, spriteBatch, font, text, position, origin, scale);
        }

        /// <summary>
        /// Draws the rim of outlined text: the text in the rim colour (black faded with the
        /// screen unless given), shifted border pixels to each of its eight sides. The caller
        /// then draws the text itself on top with the same origin, scale and rotation.
        /// </summary>
        protected void DrawString(int border, SpriteBatch spriteBatch, SpriteFont font, string text,
                                  Vector2 position, Vector2 origin, float scale,
                                  Color? color = null, float rotation = 0)
        {
            Color rim = color ?? Color.Black * TransitionAlpha;

            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (x != 0 || y != 0)
                    {
                        spriteBatch.DrawString(font, text, position + border * new Vector2(x, y), rim,
                                               rotation, origin, scale, SpriteEffects.None, 0);
                    }
                }
            }
        }

        #endregion
    }
}

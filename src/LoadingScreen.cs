using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Diagnostics;
using GameStateManagement;


namespace ZenvoDor
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created only when loadingIsSlow is set; otherwise null, and every use checks for that.
        /// </summary>
        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;
        bool loadingIsSlow;
        bool otherScreensAreGone;
        /// <summary>
        /// Milliseconds drawn so far. This drives the dot cycle and the pulsing size.
        /// </summary>
        int totalMilliSeconds;
        GameScreen[] screensToLoad;
        /// <summary>
        /// The worker thread's clock continues from this TotalGameTime.
        /// </summary>
        GameTime loadStartTime;

        #endregion

        #region Initialization

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            if (loadingIsSlow)
            {
                backgroundThread = new Thread(BackgroundWorkerThread);
                // Starts unsignalled. Once Set it stays set, so the worker's next WaitOne returns
                // true and its loop ends.
                backgroundThreadExit = new ManualResetEvent(false);
            }
        }


        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                if (backgroundThread != null)
                {
                    // Must be assigned before Start, because the worker reads it on its first
                    // frame.
                    loadStartTime = gameTime;
                    backgroundThread.Start();
                }

                // The new screens are added after this while the worker keeps drawing. Their
                // AddScreen calls can take long while content loads.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    // Null entries in screensToLoad are skipped.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                if (backgroundThread != null)
                {
                    // Signal first, then Join. The worker must be finished before the main loop
                    // draws again, since both use the same GraphicsDevice.
                    backgroundThreadExit.Set();
                    backgroundThread.Join();
                }

                // Stops the long load from showing up as one huge frame. Trajectory.Update, for
                // example, would otherwise run a burst of steps.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        private void BackgroundWorkerThread()
        {
            long lastTime = Stopwatch.GetTimestamp();

            // Draws at roughly 30 fps. WaitOne returns false on the 33 ms timeout and true once
            // exit is signalled.
            while (!backgroundThreadExit.WaitOne(33))
            {
                GameTime gameTime = GetGameTime(ref lastTime);

                DrawLoadAnimation(gameTime);
            }
        }

        /// <summary>
        /// The worker is not driven by the Game loop, so it builds its own GameTime from Stopwatch
        /// ticks.
        /// </summary>
        private GameTime GetGameTime(ref long lastTime)
        {
            long currentTime = Stopwatch.GetTimestamp();
            long elapsedTicks = currentTime - lastTime;
            lastTime = currentTime;

            // Multiplies before dividing to keep integer precision. With Frequency 3,000,000 and
            // 100,000 elapsed ticks, this gives 333,333 TimeSpan ticks, about 33.3 ms.
            TimeSpan elapsedTime = TimeSpan.FromTicks(elapsedTicks * TimeSpan.TicksPerSecond / Stopwatch.Frequency);
            TimeSpan totalGameTime = loadStartTime.TotalGameTime + elapsedTime;

            return new GameTime(totalGameTime, elapsedTime);
        }

        private void DrawLoadAnimation(GameTime gameTime)
        {
            // The device can be gone while the game is shutting down; drawing is skipped then.
            if (ScreenManager.GraphicsDevice == null || ScreenManager.GraphicsDevice.IsDisposed)
                return;
            // A failure while drawing or presenting ends only that frame. The loop runs on until
            // exit is signalled.
            try
            {

                ScreenManager.GraphicsDevice.Clear(Color.Black);
                Draw(gameTime);

                // Present is called directly because this drawing happens outside the Game's own
                // Draw cycle.
                ScreenManager.GraphicsDevice.Present();
            }
            catch
            {
            }

        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough to just test
            // ScreenState == TransitionOff: we only want to perform the load
            // once the screen is fully off, not just started to transition.
            if (ScreenState == ScreenState.Active &&
                ScreenManager.GetScreens().Length == 1)
            {
                // Update reads this flag on a later frame to start the real load.
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;

                totalMilliSeconds += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

                // The dot count steps every 400 ms: none for 0–399, one for 400–799, and so on,
                // returning to none at 1600.
                float frequency = totalMilliSeconds / 400f;

                int numDots = ((int)frequency) % 4;
                string loadingString = "Loading";
                // There are four possible cases for numDots, 0, 1, 2, 3
                for (int i = 1; i <= numDots; i++)
                {
                    loadingString += ".";
                }
                
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                // Measured without the dots, so the origin and the text position stay fixed as
                // dots appear.
                Vector2 theTextSize = font.MeasureString("Loading");
                Vector2 textPosition = viewportSize / 2;
                // Relative to a 1280 px wide screen; a 640 px viewport gives 0.5.
                float scalingFactor = viewport.Width / 1280f;

                // scale runs from 0 to 2 with a period of about 3.14 s. Size swings between 1.1
                // and 1.43 times scalingFactor.
                float scale = (float)Math.Sin(2 * totalMilliSeconds * 0.001) + 1;
                float size = 1.1f * scalingFactor * (1 + scale * 0.15f);

                Color color = Color.White * TransitionAlpha;

                spriteBatch.Begin();

                spriteBatch.DrawString(font, loadingString, textPosition, color,
                    0, 0.5f * theTextSize, size, SpriteEffects.None, 0);

                spriteBatch.End();
            }
        }

        #endregion
    }
}

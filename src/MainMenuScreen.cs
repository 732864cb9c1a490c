#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using GameStateManagement;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace ZenvoDor
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    internal class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Used only in trial mode. Outside trial mode the key has no effect.
        /// </summary>
        InputAction buyGame;

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen() : base("Main Menu")
        {
            // Create our menu entries.
            MenuEntry quickGameMenuEntry = new MenuEntry("Quick Game");
            MenuEntry localGameMenuEntry = new MenuEntry("Local Game");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            // Hook up menu event handlers.
            quickGameMenuEntry.Selected += QuickGameMenuEntrySelected;
            localGameMenuEntry.Selected += LocalGameMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            exitMenuEntry.Selected += ExitGameEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(quickGameMenuEntry);
            MenuEntries.Add(localGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
            buyGame = new InputAction(new Buttons[] { Buttons.Y }, new Keys[] { Keys.Y }, true);
        }



        #endregion

        #region Handle Input


        /// <summary>
        /// Handles input for the main menu.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Look up inputs for the active player profile.
            PlayerIndex playerIndex;

            //Buy game
            if ( buyGame.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                if (ScreenManager.isGameInTrialMode())
                {
                    int purchaseSucceeded = ScreenManager.GotoMarketplace(playerIndex);

                    // Any nonzero result is reported as the player not being signed in to a
                    // profile.
                    if (purchaseSucceeded != 0)
                    {
                        //no valid player
                        ScreenManager.PlayMenuDeclined();
                        // The box goes to ControllingPlayer, not to the player who pressed the
                        // button.
                        MessageBoxScreen messageBox = new MessageBoxScreen("You need to be signed in to an Xbox Live\n profile in order to make purchases.", "\u0080 OK");
                        ScreenManager.AddScreen(messageBox, ControllingPlayer);
                    }

                }
            }

            // The menu has its own input handling.
            base.HandleInput(gameTime,input);
        }


        /// <summary>
        /// Event handler for when the Quick Game menu entry is selected.
        /// </summary>
        void QuickGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.PlayMenuAccept();

            //Quick game against the CPU.
            List<BeerPongPlayer> P1 = new List<BeerPongPlayer>();
            List<BeerPongPlayer> P2 = new List<BeerPongPlayer>();

            //Get the correct profile
            int ProfileNbr = 1;
            // Maps the pressing controller to a display number. If no branch matches, it stays 1.
            if (e.PlayerIndex == PlayerIndex.One) ProfileNbr = 1;
            else if (e.PlayerIndex == PlayerIndex.Two) ProfileNbr = 2;
            else if (e.PlayerIndex == PlayerIndex.Three) ProfileNbr = 3;
            else if (e.PlayerIndex == PlayerIndex.Four) ProfileNbr = 4;


            // Fields not set here keep their default values. Player2 gets no playerNbr.
            BeerPongPlayer Player1 = default(BeerPongPlayer);
            Player1.playerName = "Player " + ProfileNbr.ToString();
            Player1.playerType = BeerPongPlayerType.Human;
            Player1.playerNbr = e.PlayerIndex;

            BeerPongPlayer Player2 = default(BeerPongPlayer);
            Player2.playerName = "CPU";
            Player2.playerType = BeerPongPlayerType.CPU;

            // Each side is a list of players. A quick game puts one human against one CPU.
            P1.Add(Player1);
            P2.Add(Player2);

            //Start quick game
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex,
                                                        new BeerPong(P1, P2));
        }

        /// <summary>
        /// Event handler for when the local multiplayer menu entry is selected.
        /// </summary>
        void LocalGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {

            // Multiplayer is refused in trial mode. Accepting the box leads to the purchase flow.
            if (ScreenManager.isGameInTrialMode())
            {
                ScreenManager.PlayMenuDeclined();
                MessageBoxScreen purchaseMessageBox = new MessageBoxScreen("Multiplayer is not available in Trial mode.\nPurchase game now?");
                purchaseMessageBox.Accepted += PurchaseGameBoxAccepted;

                ScreenManager.AddScreen(purchaseMessageBox, ControllingPlayer);
            }
            else
            {
                ScreenManager.PlayMenuAccept();

                // The screen is owned by the player who picked the entry.
                ScreenManager.AddScreen(new LocalGameScreen(), e.PlayerIndex);
            }


        }

        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.PlayMenuAccept();
            // The parameterless constructor leaves CPU difficulty editable.
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Exit menu entry is selected.
        /// </summary>
        void ExitGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.PlayMenuAccept();

            const string message = "Are you sure you want to exit the game?";

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// When the user cancels the main menu, close the menu screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Back closes this screen directly, without the exit confirmation.
            ScreenManager.PlayMenuAccept();
            ExitScreen();
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        /// <summary>
        /// Event handler for when the user selects to purchase game
        /// </summary>
        void PurchaseGameBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Trial mode is checked again when the box is accepted. If the game is no longer in
            // trial, nothing happens.
            if (ScreenManager.isGameInTrialMode())
            {
                int purchaseSucceeded = ScreenManager.GotoMarketplace(e.PlayerIndex);

                if (purchaseSucceeded != 0)
                {
                    //no valid player
                    ScreenManager.PlayMenuDeclined();
                    MessageBoxScreen messageBox = new MessageBoxScreen("You need to be signed in to an Xbox Live\n profile in order to make purchases.", "\u0080 OK");
                    ScreenManager.AddScreen(messageBox, ControllingPlayer);
                }

            }
        }


        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // This batch ends before base.Draw, so the menu entries are drawn after the button
            // prompt.
            spriteBatch.Begin();

            //Used for scaling the text.
            float gameWidthScalar = graphics.Viewport.Width / 1280.0f;
            
            SpriteFont buttonFont = ScreenManager.GetButtonFont;
            SpriteFont buttonShadowFont = ScreenManager.GetButtonBkgndFont;

            //Var for the button prompt
            string strPressA = "\u0080 OK  \u0081 Back";

            //If in trial mode, write a notice
            if(ScreenManager.isGameInTrialMode())

                strPressA = "\u0083 Buy Game  " + strPressA;

            // The prompt is anchored by its bottom right corner near the lower right of the
            // screen, so the extra trial text grows it leftwards.
            Vector2 buttonPos = new Vector2(graphics.Viewport.Width * 0.945f, graphics.Viewport.Height * 0.95f);
            Vector2 buttonOrigin = buttonFont.MeasureString(strPressA);

            DrawString(1, spriteBatch, buttonShadowFont, strPressA, buttonPos, buttonOrigin, 0.9f * gameWidthScalar, Color.Black * TransitionAlpha);

            spriteBatch.DrawString(buttonFont, strPressA, buttonPos, Color.White * TransitionAlpha, 0, buttonOrigin, 0.9f * gameWidthScalar, SpriteEffects.None, 0);

            spriteBatch.End();

            // Call the draw function in the menu base class
            base.Draw(gameTime);

        }

        #endregion

    }
}

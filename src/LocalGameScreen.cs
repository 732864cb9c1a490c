/*
 * Runs a lobby where up to four local players pick a team before a beer-pong match starts.
 * Activate must run first: it loads the gamepad images, creates one PlayerInput per slot (flagging
 * the slot that matches ControllingPlayer), and makes a solid-colored copy of the gamepad image
 * for each slot. HandleInput has two routes into the same PlayerInput methods (Left, Right,
 * Accept, Back). Keyboard keys act on the slot chosen with Up/Down, and gamepad buttons act on the
 * pad that pressed them. When every joined player is ready, joined players are split into two
 * teams, an empty team gets a CPU player, and BeerPong is loaded through LoadingScreen. Update
 * refreshes every slot each frame, and Draw lays the slots out in rows, shifted left or right by
 * team.
 */
#region File Description

#endregion

#region Using Statements

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;

#endregion

namespace ZenvoDor
{
    class LocalGameScreen : MenuScreen
    {
        #region Fields

        // Resources for input handling.
        ContentManager content;
        /// <summary>
        /// Base gamepad image, drawn for each slot; createSolidGamepad also reads its pixels as a
        /// shape mask, so it must be loaded before the backgrounds are built.
        /// </summary>
        Texture2D xboxGamepad;
        Texture2D playerReady;
        /// <summary>
        /// One solid-colored copy of the gamepad per slot, indexed by player number minus one,
        /// drawn behind the pad as a colored outline.
        /// </summary>
        Texture2D[] xboxGamepadBkgnd;

        /// <summary>
        /// Four slots where index = player number minus one; created in Activate, so HandleInput,
        /// Update and Draw depend on Activate having run.
        /// </summary>
        PlayerInput[] players;

        /// <summary>
        /// Only this action is evaluated for ControllingPlayer alone; every other action is
        /// evaluated with a null player so that any pad or the keyboard can trigger it.
        /// </summary>
        InputAction MenuBack;
        InputAction Accept;
        InputAction Back;
        InputAction Left;
        InputAction Right;
        InputAction Up;
        InputAction Down;

        /// <summary>
        /// Keyboard counterparts of the gamepad actions; they act on the slot held in
        /// selectedPlayer instead of on the pad that pressed them.
        /// </summary>
        InputAction LeftKeybrd;
        InputAction RightKeybrd;
        InputAction Connect;
        InputAction AcceptKeybrd;
        InputAction BackKeybrd;

        /// <summary>
        /// Player number (1 to 4) targeted by keyboard actions; HandleInput clamps it to that
        /// range, and Draw makes that slot's label pulsate.
        /// </summary>
        int selectedPlayer = 1;

        #endregion

        /// <summary>
        /// The base menu gets an empty title because Draw renders its own title text.
        /// </summary>
        public LocalGameScreen() : base("")
        {
            // The gamepad actions list buttons and no keys, and Up/Down list keys and no buttons,
            // so each action answers to only one kind of device.
            MenuBack = new InputAction(new Buttons[] { Buttons.Back }, new Keys[] { Keys.Back, Keys.Escape }, true);
            Left = new InputAction(new Buttons[] { Buttons.DPadLeft, Buttons.LeftThumbstickLeft }, new Keys[0], true);
            Right = new InputAction(new Buttons[] { Buttons.DPadRight, Buttons.LeftThumbstickRight }, new Keys[0], true);
            Accept = new InputAction(new Buttons[] { Buttons.A }, new Keys[0], true);
            Back = new InputAction(new Buttons[] { Buttons.B }, new Keys[0], true);
            Up = new InputAction(new Buttons[0], new Keys[] {Keys.Up }, true);
            Down = new InputAction(new Buttons[0], new Keys[] { Keys.Down }, true);

            LeftKeybrd = new InputAction(new Buttons[0], new Keys[] { Keys.Left }, true);
            RightKeybrd = new InputAction(new Buttons[0], new Keys[] { Keys.Right }, true);
            // Y toggles the connected flag of the selected slot (see HandleInput).
            Connect = new InputAction(new Buttons[0], new Keys[] { Keys.Y }, true);
            AcceptKeybrd = new InputAction(new Buttons[0], new Keys[] { Keys.A }, true);
            BackKeybrd = new InputAction(new Buttons[0], new Keys[] { Keys.B }, true);
        }

        #region Load / Unload

        public override void Activate(bool instancePreserved)
        {
            // Assets and player slots are rebuilt only for a fresh instance; a preserved instance
            // keeps its existing players and their team choices.
            if (!instancePreserved)
            {
                // The ContentManager is created once and reused if Activate runs again.
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");

                xboxGamepad = content.Load<Texture2D>("XboxGamepad");
                playerReady = content.Load<Texture2D>("PlayerReady");
                GraphicsDevice graphics = ScreenManager.GraphicsDevice;

                xboxGamepadBkgnd = new Texture2D[4];

                players = new PlayerInput[4];
                // p is a 1-based player number; only the slot equal to ControllingPlayer gets true
                // as its second argument. Example: ControllingPlayer Two gives players[1] = new
                // PlayerInput(2, true) and false for the other three.
                for (int p = 1; p <= 4; ++p)
                {
                    if (ControllingPlayer == PlayerIndex.One && p == 1)
                        players[p - 1] = new PlayerInput(p, true);
                    else if (ControllingPlayer == PlayerIndex.Two && p == 2)
                        players[p - 1] = new PlayerInput(p, true);
                    else if (ControllingPlayer == PlayerIndex.Three && p == 3)
                        players[p - 1] = new PlayerInput(p, true);
                    else if (ControllingPlayer == PlayerIndex.Four && p == 4)
                        players[p - 1] = new PlayerInput(p, true);
                    else
                        players[p - 1] = new PlayerInput(p, false);

                    // Each background takes the slot's player color; this needs xboxGamepad, which
                    // was loaded above.
                    xboxGamepadBkgnd[p - 1] = createSolidGamepad(graphics, players[p - 1].getPlayerColor());
                }
            }
        }

        #endregion

        #region Handle Input

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            // This check sits outside the chains below, so a menu-back press is handled even in a
            // frame where another action also fires.
            if (MenuBack.Evaluate(input, ControllingPlayer, out playerIndex))
                OnCancel(playerIndex);

            // Keyboard chain: only the first matching action in this if/else runs per frame.
            // Up/Down move the selection with clamping, so pressing Down while at 4 leaves it at
            // 4.
            if (Down.Evaluate(input, null, out playerIndex))
            {
                selectedPlayer++;
                if (selectedPlayer > 4)
                    selectedPlayer = 4;
            }
            else if (Up.Evaluate(input, null, out playerIndex))
            {
                selectedPlayer--;
                if (selectedPlayer < 1)
                    selectedPlayer = 1;
            }
            else if (LeftKeybrd.Evaluate(input, null, out playerIndex))
            {
                // The boolean returned by Left only chooses between the accept and the decline
                // sound here.
                bool gameCanStart = players[selectedPlayer - 1].Left();
                if (gameCanStart)
                    ScreenManager.PlayMenuAccept();
                else
                    ScreenManager.PlayMenuDeclined();
            }
            else if (RightKeybrd.Evaluate(input, null, out playerIndex))
            {
                bool gameCanStart = players[selectedPlayer - 1].Right();
                if (gameCanStart)
                    ScreenManager.PlayMenuAccept();
                else
                    ScreenManager.PlayMenuDeclined();
            }
            else if (Connect.Evaluate(input, null, out playerIndex))
            {
                // Update is called right after the toggle so the slot's state reflects the new
                // connection flag before the next frame.
                players[selectedPlayer - 1].isConnected = !players[selectedPlayer - 1].isConnected;
                players[selectedPlayer - 1].Update();
            }
            else if (AcceptKeybrd.Evaluate(input, null, out playerIndex))
            {
                // A true result only plays the accept sound. A false result starts the match when
                // allPlayersReady holds; otherwise the decline sound plays.
                bool gameCanStart = players[selectedPlayer - 1].Accept();

                if (gameCanStart)
                    ScreenManager.PlayMenuAccept();

                else if (!gameCanStart && allPlayersReady())
                {
                    // Each slot whose team is 1 or 2 becomes a human entry named "Player n" with
                    // its PlayerIndex; a slot with any other team value is left out of both lists.
                    List<BeerPongPlayer> team1 = new List<BeerPongPlayer>();
                    List<BeerPongPlayer> team2 = new List<BeerPongPlayer>();

                    for (int p = 0; p < 4; ++p)
                    {
                        PlayerInput player = players[p];
                        BeerPongPlayer bpplayer;
                        bpplayer.playerName = "Player " + player.getPlayerNbr();
                        bpplayer.playerType = BeerPongPlayerType.Human;
                        bpplayer.playerNbr = player.getPlayerIndex();

                        if (player.getPlayerTeam() == 1)
                            team1.Add(bpplayer);
                        else if (player.getPlayerTeam() == 2)
                            team2.Add(bpplayer);
                    }

                    // Shared CPU entry, given PlayerIndex.One, added to whichever team has no
                    // humans. Example: all humans on team 1 gives team2 = [CPU]; if no slot has a
                    // team, both teams get the CPU.
                    BeerPongPlayer cpuplayer;
                    cpuplayer.playerName = "CPU";
                    cpuplayer.playerType = BeerPongPlayerType.CPU;
                    cpuplayer.playerNbr = PlayerIndex.One;

                    if (team1.Count == 0)
                        team1.Add(cpuplayer);
                    if (team2.Count == 0)
                        team2.Add(cpuplayer);

                    ScreenManager.PlayMenuAccept();
                    // The keyboard path starts the match no matter which pad is ControllingPlayer,
                    // unlike the gamepad path below.
                    LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new BeerPong(team1, team2));
                }
                else
                    ScreenManager.PlayMenuDeclined();
            }
            else if (BackKeybrd.Evaluate(input, null, out playerIndex))
            {
                // Back receives ControllingPlayer. When it returns false and the selected slot is
                // the controlling one, the screen is left; otherwise the decline sound plays.
                bool goBack = players[selectedPlayer - 1].Back(ControllingPlayer);
                if (goBack)
                    ScreenManager.PlayMenuAccept();
                else if (!goBack && ControllingPlayer == players[selectedPlayer - 1].playerIndex)
                {
                    ScreenManager.PlayMenuAccept();
                    OnCancel(playerIndex);
                }
                else
                    ScreenManager.PlayMenuDeclined();
            }

            // Gamepad chain, separate from the keyboard chain, so a key and a button can both act
            // in the same frame. Evaluate with null accepts any pad and reports which one in
            // playerIndex, and that index is mapped to the matching slot.
            if (Left.Evaluate(input, null, out playerIndex))
            {
                bool gameCanStart = false;
                if (playerIndex == PlayerIndex.One)
                    gameCanStart = players[0].Left();
                else if (playerIndex == PlayerIndex.Two)
                    gameCanStart = players[1].Left();
                else if(playerIndex == PlayerIndex.Three)
                    gameCanStart = players[2].Left();
                else if(playerIndex == PlayerIndex.Four)
                    gameCanStart = players[3].Left();

                if (gameCanStart)
                    ScreenManager.PlayMenuAccept();
                else
                    ScreenManager.PlayMenuDeclined();
            }
            else if (Right.Evaluate(input, null, out playerIndex))
            {
                bool gameCanStart = false;
                if(playerIndex == PlayerIndex.One)
                    gameCanStart = players[0].Right();
                else if(playerIndex == PlayerIndex.Two)
                    gameCanStart = players[1].Right();
                else if(playerIndex == PlayerIndex.Three)
                    gameCanStart = players[2].Right();
                else if(playerIndex == PlayerIndex.Four)
                    gameCanStart = players[3].Right();

                if(gameCanStart)
                    ScreenManager.PlayMenuAccept();
                else
                    ScreenManager.PlayMenuDeclined();
            }
            else if (Accept.Evaluate(input, null, out playerIndex))
            {
                bool gameCanStart = false;

                if (playerIndex == PlayerIndex.One)
                    gameCanStart = players[0].Accept();
                else if (playerIndex == PlayerIndex.Two)
                    gameCanStart = players[1].Accept();
                else if (playerIndex == PlayerIndex.Three)
                    gameCanStart = players[2].Accept();
                else if (playerIndex == PlayerIndex.Four)
                    gameCanStart = players[3].Accept();

                if (gameCanStart)
                    ScreenManager.PlayMenuAccept();
                
                else if (!gameCanStart && ControllingPlayer == playerIndex && allPlayersReady())
                {
                    List<BeerPongPlayer> team1 = new List<BeerPongPlayer>();
                    List<BeerPongPlayer> team2 = new List<BeerPongPlayer>();
                    for (int p = 0; p < 4; ++p)
                    {
                        PlayerInput player = players[p];
                        BeerPongPlayer bpplayer;
                        bpplayer.playerName = "Player " + player.getPlayerNbr();
                        bpplayer.playerType = BeerPongPlayerType.Human;
                        bpplayer.playerNbr = player.getPlayerIndex();

                        if (player.getPlayerTeam() == 1)
                            team1.Add(bpplayer);
                        else if (player.getPlayerTeam() == 2)
                            team2.Add(bpplayer);
                    }

                    BeerPongPlayer cpuplayer;
                    cpuplayer.playerName = "CPU";
                    cpuplayer.playerType = BeerPongPlayerType.CPU;
                    cpuplayer.playerNbr = PlayerIndex.One;

                    if (team1.Count == 0)
                        team1.Add(cpuplayer);
                    if (team2.Count == 0)
                        team2.Add(cpuplayer);

                    ScreenManager.PlayMenuAccept();
                    LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new BeerPong(team1, team2));
                }
                else
                    ScreenManager.PlayMenuDeclined();
            }
            else if (Back.Evaluate(input, null, out playerIndex))
            {
                // Stays false if playerIndex matches none of the four branches, which leads to the
                // decline sound unless that pad is the controlling one.
                bool goBack = false;
                if (playerIndex == PlayerIndex.One)
                    goBack = players[0].Back(ControllingPlayer);
                else if (playerIndex == PlayerIndex.Two)
                    goBack = players[1].Back(ControllingPlayer);
                else if (playerIndex == PlayerIndex.Three)
                    goBack = players[2].Back(ControllingPlayer);
                else if (playerIndex == PlayerIndex.Four)
                    goBack = players[3].Back(ControllingPlayer);

                if (goBack)
                    ScreenManager.PlayMenuAccept();
                else if (!goBack && ControllingPlayer == playerIndex)
                {
                    ScreenManager.PlayMenuAccept();
                    OnCancel(playerIndex);
                }
                else
                    ScreenManager.PlayMenuDeclined();
            }
        }


        #endregion

        #region Update and Draw


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update runs first, so transition state is current before the slots refresh.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for(int p = 0; p < 4; ++p)
                players[p].Update();
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            string title = "Choose teams";

            // Scale factor relative to a 1280-pixel-wide layout; for example, a 1920-wide viewport
            // gives 1.5, and every size and text scale below is multiplied by it.
            float sizeScrng = (float)(graphics.Viewport.Width / 1280.0);

            spriteBatch.Begin();

            // Draw the menu title centered on the screen
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 titlePosition = new Vector2(graphics.Viewport.Width / 2, 0.085f * graphics.Viewport.Height);
            Vector2 titleOrigin = font.MeasureString(title) / 2;
            Color titleColor = new Color(192, 192, 192) * TransitionAlpha;
            float titleScale = 1.25f;

            // During a transition the title slides up by at most 12.5% of the viewport height.
            titlePosition.Y -= transitionOffset * 0.125f * graphics.Viewport.Height;
            // The DrawString helper runs before spriteBatch.DrawString, so the plain title text
            // ends up on top of it.
            DrawString(1, spriteBatch, font, title, titlePosition, titleOrigin, sizeScrng * titleScale);
            spriteBatch.DrawString(font, title, titlePosition, titleColor, 0, titleOrigin,
                                   sizeScrng * titleScale, SpriteEffects.None, 0);

            // Draw each menu entry in turn.

            SpriteFont buttonFont = ScreenManager.GetButtonFont;
            SpriteFont buttonBkgndFont = ScreenManager.GetButtonBkgndFont;
            double time = gameTime.TotalGameTime.TotalSeconds;

            // sin is in [-1, 1], so pulsate ranges from 1.0 to 1.1 and cycles about every 1.26
            // seconds (2π/5).
            float pulsate = 1.0f + 0.05f * ((float)Math.Sin(time * 5) + 1);

            for (int p = 0; p < 4; ++p)
            {
                string text = players[p].getPlayerName();
                float scale = 1.0f;
                float xPos = graphics.Viewport.Width / 2;

                // Team 1 is placed at 30% of the width and team 2 at 70%; any other team value
                // stays centered.
                if (players[p].getPlayerTeam() == 1)
                    xPos = graphics.Viewport.Width * 0.3f;
                else if (players[p].getPlayerTeam() == 2)
                    xPos = graphics.Viewport.Width * 0.7f; 

                float NCAlpha = 1.0f;
                Color outlineColor = Color.Black;
                Color textColor = Color.Orange * TransitionAlpha;

                // A disconnected slot is dimmed to 45% and shows a fixed label. A connected slot
                // that has not joined shows the join prompt in white instead of its name.
                if (!players[p].isPlayerConnected())
                {
                    text = "NOT CONNECTED";
                    NCAlpha = 0.45f;
                    outlineColor *= 0.45f;
                    textColor = Color.White * 0.45f;
                }
                else if (!players[p].hasPlayerJoined())
                {
                    text = "\u0080 Join";
                    textColor = Color.White * TransitionAlpha;
                }

                if (players[p].getPlayerNbr() == selectedPlayer)
                    scale = pulsate;

                // Rows start at 30% of the height and are 18.5% apart, so slot 4 (p = 3) sits at
                // 85.5%; the gamepad is drawn 8% higher.
                Vector2 textPos = new Vector2(xPos, (0.30f + 0.185f * p) * graphics.Viewport.Height);
                Vector2 textOrigin = buttonFont.MeasureString(text) / 2;

                // Labels slide in from the left by up to 256 pixels and slide out to the right by
                // up to 512 pixels.
                if (ScreenState == ScreenState.TransitionOn)
                    textPos.X -= transitionOffset * 256;
                else
                    textPos.X += transitionOffset * 512;

                DrawString(1, spriteBatch, buttonBkgndFont, text, textPos, textOrigin, sizeScrng * scale, outlineColor);
                spriteBatch.DrawString(buttonFont, text, textPos, textColor, 0, textOrigin,
                                   sizeScrng * scale, SpriteEffects.None, 0);

                Vector2 gamepadPos = new Vector2(xPos, (0.22f + 0.185f * p) * graphics.Viewport.Height);
                // Fourth-power fade for the outline, multiplied by NCAlpha squared. A disconnected
                // slot therefore gets 0.45² ≈ 0.2 at most.
                float transparency = (float)Math.Pow(1 - TransitionPosition, 4) * (float)Math.Pow(NCAlpha, 2);

                // Three outline passes from widest and faintest to narrowest and fully opaque
                // (widths 3, 2, 1 at 0.5, 0.8, 1.0) give a soft colored border before the pad
                // itself is drawn over them.
                DrawBkgndGamepad(spriteBatch, 3, xboxGamepadBkgnd[p], gamepadPos, Color.White * 0.5f * transparency, sizeScrng);
                DrawBkgndGamepad(spriteBatch, 2, xboxGamepadBkgnd[p], gamepadPos, Color.White * 0.80f * transparency, sizeScrng);
                DrawBkgndGamepad(spriteBatch, 1, xboxGamepadBkgnd[p], gamepadPos, Color.White * 1.0f * transparency, sizeScrng);

                spriteBatch.Draw(xboxGamepad, gamepadPos, null, Color.White * (1.0f - TransitionPosition) * NCAlpha, 0f,
                    new Vector2(xboxGamepad.Width / 2, xboxGamepad.Height / 2), sizeScrng, SpriteEffects.None, 0);

                // The ready overlay is drawn last so it sits on top of the gamepad.
                if(players[p].isReady)
                    spriteBatch.Draw(playerReady, gamepadPos, null, Color.White * (1.0f - TransitionPosition), 0,
                        new Vector2(playerReady.Width / 2, playerReady.Height / 2), sizeScrng, SpriteEffects.None, 0);
            }

            String confirm = "\u0080 Done  \u0081 Back";
            Vector2 confirmPos = new Vector2(0.945f * graphics.Viewport.Width, 0.95f * graphics.Viewport.Height);
            // Using the full string size as the origin makes confirmPos the bottom-right corner of
            // the text, which anchors it near the lower-right of the screen.
            Vector2 confirmOrigin = buttonFont.MeasureString(confirm);
            DrawString(1, spriteBatch, buttonBkgndFont, confirm, confirmPos,
                confirmOrigin, 0.9f * sizeScrng, Color.Black * TransitionAlpha);

            spriteBatch.DrawString(buttonFont, confirm, confirmPos, Color.White * TransitionAlpha, 0,
                confirmOrigin, 0.9f * sizeScrng, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        /// <summary>
        /// Returns true when every joined slot is ready; slots that have not joined are ignored, so
        /// with nobody joined the result is true.
        /// </summary>
        private Boolean allPlayersReady()
        {
            Boolean result = true;

            for (int p = 0; p < 4; ++p)
            {
                if (players[p].hasPlayerJoined() && !players[p].isReady)
                    result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns the position of the last slot whose playerIndex equals ControllingPlayer, or 0
        /// when none matches.
        /// </summary>
        private int getControllingPlayerIndex()
        {
            int result = 0;

            for (int p = 0; p < 4; ++p)
            {
                if (players[p].playerIndex == ControllingPlayer)
                    result = p;
            }

            return result;
        }

        /// <summary>
        /// Draws the texture eight times, offset by borderWidth in each compass and diagonal
        /// direction around gamepadPos. The overlapping copies form a ring around whatever is then
        /// drawn centered on that point. The offsets are in screen pixels and are not multiplied by
        /// scrScaling.
        /// </summary>
        void DrawBkgndGamepad(SpriteBatch spriteBatch, int borderWidth, Texture2D gamepadTexture, Vector2 gamepadPos, Color color, float scrScaling)
        {
            Vector2[] posibleBackgroundPos = { gamepadPos + new Vector2(-borderWidth, 00), gamepadPos + new Vector2(-borderWidth, borderWidth), gamepadPos + new Vector2(00, borderWidth),
                                            gamepadPos + new Vector2(borderWidth, borderWidth), gamepadPos + new Vector2(borderWidth, 00), gamepadPos + new Vector2(borderWidth, -borderWidth),
                                            gamepadPos + new Vector2(00, -borderWidth), gamepadPos + new Vector2(-borderWidth, -borderWidth)};

            for (int b = 0; b < posibleBackgroundPos.Length; ++b)
            {
                spriteBatch.Draw(gamepadTexture, posibleBackgroundPos[b], null, color, 0f,
                new Vector2(gamepadTexture.Width / 2, gamepadTexture.Height / 2), scrScaling, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Builds a same-size copy of xboxGamepad in which exactly transparent pixels stay
        /// transparent and every other pixel, including partly transparent edges, becomes
        /// bkgndColor. It reads the source one pixel at a time, so the cost grows with the image
        /// area.
        /// </summary>
        Texture2D createSolidGamepad(GraphicsDevice graphics, Color bkgndColor)
        {
            // The new texture has no mipmaps and the Color format, which matches the Color[]
            // passed to SetData below.
            Texture2D result = new Texture2D(graphics, xboxGamepad.Width, xboxGamepad.Height, false, SurfaceFormat.Color);

            Color[] colorData = new Color[xboxGamepad.Width * xboxGamepad.Height];
            Color[] dataHolder = new Color[1];
            Rectangle pixel = new Rectangle(0, 0, 1, 1);

            // The index x + y * Width is row-major, matching what SetData expects.
            for (int x = 0; x < xboxGamepad.Width; x++)
            {
                for (int y = 0; y < xboxGamepad.Height; y++)
                {
                    pixel.X = x;
                    pixel.Y = y;

                    xboxGamepad.GetData(0, pixel, dataHolder, 0, 1);
                    // This is an exact comparison against all-zero Color.Transparent, so a pixel
                    // with zero alpha but any nonzero color channel is still filled with
                    // bkgndColor.
                    if (dataHolder[0] == Color.Transparent)
                        colorData[x + y * xboxGamepad.Width] = Color.Transparent;
                    else
                        colorData[x + y * xboxGamepad.Width] = bkgndColor;
                }
            }

            result.SetData(colorData);

            return result;
        }
        #endregion
    }
}

/*
 * Runs the options screen: three rows (music volume, sound volume, CPU difficulty) are browsed
 * with up and down and changed with left and right. HandleInput reads the shared settings from
 * ScreenManager, changes the field for the selected row and writes the settings back. Update turns
 * the current settings into the display text and the numbers that choose the VU meter band. Draw
 * then renders each row with its label, meter strip and value, using the fade values that
 * UpdateFadeSpeed advances each frame for the selected row.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;

namespace ZenvoDor
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    internal class OptionsMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Created once, on the first non-preserved activation, and reused after that.
        /// </summary>
        ContentManager content;

        /// <summary>
        /// Sprite sheet cut into 11 equal horizontal bands; Draw picks one band per row from that
        /// row's numeric value.
        /// </summary>
        Texture2D VUmeter;

        /// <summary>
        /// These four lists are parallel and indexed by row (0 music, 1 sounds, 2 CPU difficulty).
        /// SetupMenu must add one entry to each list per option, or Draw and UpdateFadeSpeed will
        /// index out of range.
        /// </summary>
        List<string> options;
        private List<float> selectionFade;           //Used for highlighting the selected option
        private List<string> optionValueText;       //Current value of option
        private List<int> optionValueNumber;       //Number that holds the value of the option, used to draw the VUvalue

        /// <summary>
        /// Index of the highlighted row, kept within 0..options.Count-1 by the wrap-around in
        /// HandleInput.
        /// </summary>
        int selectedOption;
        bool CPUSkillBlocked;       //Some options might not be allowed to be modified in game, since they would confuse the player(i.e. change the cpudifficulty during the game)

        /// <summary>
        /// Indexed directly by cpuSkill in Update, so cpuSkill must stay within 0..10 or that
        /// lookup throws.
        /// </summary>
        String[] cpuLevels = { "Level 0 (N/A)", "Novisch", "Freshman", "Beginner", "Okay", "Standard", "Tricky", "Chief", "Ledge", "F*kn Ledge", "Billy F*kn C" };

        //Input
        InputAction MenuBack;
        /// <summary>
        /// All four directions are edge-triggered actions that fire on a fresh press.
        /// </summary>
        InputAction Left;
        InputAction Right;
        InputAction Up;
        InputAction Down;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen(bool blockCPUskill) : base("Options")
        {
            // When true, left and right on the CPU difficulty row only play the declined sound,
            // and Draw shows that row in gray.
            CPUSkillBlocked = blockCPUskill;
            SetupMenu();
        }

        /// <summary>
        /// Same as passing false to the other constructor.
        /// </summary>
        public OptionsMenuScreen() : base("Options")
        {
            CPUSkillBlocked = false;
            SetupMenu();
        }

        /// <summary>
        /// Both constructors rely on this to build the row lists and input actions before the
        /// screen is used.
        /// </summary>
        private void SetupMenu()
        {
            //Setup the options
            options = new List<string>();
            options.Add("Music");
            options.Add("Sounds");
            options.Add("CPU Difficulty");

            // Placeholder texts; Update replaces all three from the live settings before Draw uses
            // them.
            optionValueText = new List<string>();
            optionValueText.Add("On");
            optionValueText.Add("On");
            optionValueText.Add("Normal");

            selectionFade = new List<float>();
            selectionFade.Add(0f);
            selectionFade.Add(0f);
            selectionFade.Add(0f);

            optionValueNumber = new List<int>();
            optionValueNumber.Add(0);
            optionValueNumber.Add(0);
            optionValueNumber.Add(0);

            selectedOption = 0;

            // Back, B, Escape and Backspace all close the screen.
            MenuBack = new InputAction(new Buttons[] { Buttons.Back, Buttons.B }, new Keys[] { Keys.Back, Keys.Escape, Keys.B }, true);
            Left = new InputAction(new Buttons[] { Buttons.DPadLeft, Buttons.LeftThumbstickLeft }, new Keys[] { Keys.Left }, true);
            // A and Enter are mapped here too, so confirming on a row raises its value rather than
            // selecting it.
            Right = new InputAction(new Buttons[] { Buttons.DPadRight, Buttons.LeftThumbstickRight, Buttons.A }, new Keys[] { Keys.Right, Keys.A, Keys.Enter }, true);
            Up = new InputAction(new Buttons[] { Buttons.DPadUp, Buttons.LeftThumbstickUp }, new Keys[] { Keys.Up }, true);
            Down = new InputAction(new Buttons[] { Buttons.DPadDown, Buttons.LeftThumbstickDown }, new Keys[] { Keys.Down }, true);

        }


        /// <summary>
        /// Load graphics content for the options screen
        /// </summary>
        public override void Activate(bool instancePreserved)
        {
            // A preserved instance keeps the texture it already loaded, so loading runs only on a
            // fresh activation.
            if (!instancePreserved)
            {
                if (content == null)
                {
                    content = new ContentManager(ScreenManager.Game.Services, "Content");
                }

                // Loads the "Settings" asset from the "Content" root.
                VUmeter = content.Load<Texture2D>("Settings");
            }
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Handle input for menu
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            //Apply changes and close menu
            if (MenuBack.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                // The method does not return here, so the other directions are still checked in
                // the same frame.
                OnCancel(playerIndex);
            }

            // Highlight next option
            if (Up.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                // Moves toward row 0. With 3 options, pressing up on row 0 gives -1, which wraps
                // to row 2.
                selectedOption--;

                if(selectedOption < 0)

                    selectedOption = options.Count-1;
            }

            // Highlight previous option
            if (Down.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                selectedOption ++;

                // Pressing down on the last row (index 2) wraps back to row 0.
                if(selectedOption > options.Count-1)
                    selectedOption = 0;
            }


            // Increase value
            if (Right.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                // Reads the settings, edits one field, and hands them back through SetSettings
                // below so the change takes effect.
                BeerPongSettings curSetting = ScreenManager.GetSettings();

                switch (selectedOption)
                {
                    case 0://music
                        curSetting.SetMusicVol(curSetting.musicVolume + 1);
                        break;
                    case 1://sound
                        curSetting.SetSoundVol(curSetting.soundVolume + 1);
                        break;
                    case 2://cpu skill
                        // A blocked CPU skill is left as it is, and the declined sound is played
                        // instead.
                        if (!CPUSkillBlocked)
                            curSetting.SetCPUSkill(curSetting.cpuSkill + 1);
                        else
                            ScreenManager.PlayMenuDeclined();
                        break;
                    default:
                        break;
                }

                // Written back even when nothing changed, for example when the row is blocked.
                ScreenManager.SetSettings(curSetting);

            }

            // Decrease value
            if (Left.Evaluate(input, ControllingPlayer, out playerIndex))
            {
                BeerPongSettings curSetting = ScreenManager.GetSettings();

                switch (selectedOption)
                {
                    case 0://music
                        curSetting.SetMusicVol(curSetting.musicVolume - 1);
                        break;
                    case 1://sound
                        curSetting.SetSoundVol(curSetting.soundVolume - 1);
                        break;
                    case 2://cpu skill
                        if (!CPUSkillBlocked)
                            curSetting.SetCPUSkill(curSetting.cpuSkill - 1);
                        else
                            ScreenManager.PlayMenuDeclined();
                        break;
                    default:
                        break;
                }

                ScreenManager.SetSettings(curSetting);

            }


        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Fades are advanced before the text is refreshed; both are ready before Draw runs.
            UpdateFadeSpeed(gameTime);

            BeerPongSettings curSetting = ScreenManager.GetSettings();

            // A volume of 0 reads "Mute"; any other value shows as "Vol: n", for example 7 becomes
            // "Vol: 7".
            if (curSetting.musicVolume == 0)
                optionValueText[0] = "Mute";
            else
                optionValueText[0] = "Vol: " + curSetting.musicVolume.ToString();

            if (curSetting.soundVolume == 0)
                optionValueText[1] = "Mute";
            else
                optionValueText[1] = "Vol: " + curSetting.soundVolume.ToString();

            // Text and meter band are rebuilt every frame from the settings, so changes made in
            // HandleInput show up on the next Update.
            optionValueText[2] = cpuLevels[curSetting.cpuSkill];

            optionValueNumber[0] = curSetting.musicVolume;
            optionValueNumber[1] = curSetting.soundVolume;
            optionValueNumber[2] = curSetting.cpuSkill;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        //For making the selected option glow
        public void UpdateFadeSpeed(GameTime gameTime)
        {
            // Fade rate is 5 units per second, so a row goes from 0 to fully lit in 0.2 s; at 60
            // fps that is about 0.083 per frame, or roughly 12 frames.
            float fadespeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 5f;

            for (int x = 0; x < options.Count; x++)
            {
                // Only the selected row rises toward 1; every other row falls toward 0, so moving
                // the highlight cross-fades the two rows. Both ends are clamped.
                if (x == selectedOption)
                    selectionFade[x] = Math.Min(selectionFade[x] + fadespeed, 1.0f);
                else
                    selectionFade[x] = Math.Max(selectionFade[x] - fadespeed, 0);
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the options screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            spriteBatch.Begin();

            // Layout is written for a 1280-pixel-wide viewport; at 1920 wide this scalar is 1.5
            // and every text and meter size grows by that factor.
            float gameWidthScalar = graphics.Viewport.Width / 1280.0f;

            string menuTitle = "Options";
            // Squaring the transition position makes the slide ease in, e.g. a position of 0.5
            // gives an offset of 0.25.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);


            Vector2 menuTitlePos = new Vector2(graphics.Viewport.Width/2,0.175f*graphics.Viewport.Height);
            Vector2 menuTitleOrigin = font.MeasureString(menuTitle)/2;
            Color titleColor = new Color(192, 192, 192) * TransitionAlpha;
            float menuTitleScale = 1.25f;

            // While transitioning, the title rises by up to 12.5% of the viewport height.
            menuTitlePos.Y -= transitionOffset * 0.125f * graphics.Viewport.Height;

            DrawString(1, spriteBatch, font, menuTitle, menuTitlePos, menuTitleOrigin, gameWidthScalar*menuTitleScale);
            spriteBatch.DrawString(font, menuTitle, menuTitlePos, titleColor, 0, menuTitleOrigin, gameWidthScalar*menuTitleScale, SpriteEffects.None, 0);

            // Draw each menu entry in turn.
            double time = gameTime.TotalGameTime.TotalSeconds;

            // Ranges from 0 to 2, so the selected value text swells by at most 1 + 0.05 × 2 = 10%.
            float pulsate = (float)Math.Sin(time * 5) + 1;

            // Integer division; any leftover pixel rows at the bottom of the texture are never
            // drawn.
            int VUmeterLevelHeight = VUmeter.Bounds.Height / 11;

            for (int i = 0; i < options.Count; i++)
            {
                float optionFontSize = 0.9f * gameWidthScalar;
                float valueFontSize = 0.75f * optionFontSize;

                string optionText = options[i];

                // Rows sit at 35%, 47.5% and 60% of the viewport height.
                Vector2 optionPosition = new Vector2(0.45f * graphics.Viewport.Width, (0.35f + 0.125f * i) * graphics.Viewport.Height);
                // Origin is the full width but half the height, so labels end at 45% of the width
                // and are centered vertically on the row.
                Vector2 optionTextOrigin = font.MeasureString(optionText);
                optionTextOrigin.Y = optionTextOrigin.Y/2;

                //Draw VUmeter

                Rectangle VUpartOfSprite = new Rectangle(0, optionValueNumber[i] * VUmeterLevelHeight, VUmeter.Bounds.Width, VUmeterLevelHeight);

                // The meter strip is scaled by the width scalar and centered horizontally at 55%
                // of the viewport width; the +2 nudges it slightly down on the row.
                Rectangle VUdrawBox = new Rectangle(0,0,VUmeter.Bounds.Width,VUmeterLevelHeight);
                VUdrawBox.Width = (int)(gameWidthScalar * VUdrawBox.Width);
                VUdrawBox.Height = (int)(gameWidthScalar * VUdrawBox.Height);

                VUdrawBox.X = (int)(0.55f * graphics.Viewport.Width - 0.5f * VUdrawBox.Width);
                VUdrawBox.Y = (int)((0.35f + 0.125f * i) * graphics.Viewport.Height - 0.5f * VUdrawBox.Height+2);

                // Fades with 1 - TransitionPosition rather than TransitionAlpha, and is not
                // shifted sideways with the text.
                spriteBatch.Draw(VUmeter, VUdrawBox, VUpartOfSprite, Color.White * (1 - TransitionPosition));

                //Draw setting text
                string curSetting = optionValueText[i];

                // Yellow marks the selected row, but a blocked CPU difficulty row is always gray,
                // even when selected.
                Color optionColor;

                //Highlight selected option
                if (i == selectedOption)
                {
                    optionColor = Color.Yellow* TransitionAlpha;
                    curSetting = "< " + curSetting + " >";
                }
                else
                {
                    optionColor = Color.White * TransitionAlpha;

                }
                //block cpu skill for hosting player in online game
                if (i == 2 && CPUSkillBlocked)
                    optionColor = Color.Gray * TransitionAlpha;
                

                // Only a row with a nonzero fade pulses, since the growth is multiplied by its
                // selectionFade value.
                valueFontSize *= 1 + 0.05f * pulsate * selectionFade[i];

                Vector2 valuePosition = new Vector2(0.8f * graphics.Viewport.Width, (0.35f + 0.125f * i) * graphics.Viewport.Height);
                Vector2 valueOrigin = font.MeasureString(curSetting)/2;

                // Add transition
                if (ScreenState == ScreenState.TransitionOn)
                {
                    // Sliding in moves text left by up to 256 pixels; any other state, including
                    // transition off, moves it right by up to 512. These offsets are not scaled by
                    // the viewport.
                    optionPosition.X -= transitionOffset * 256;
                    valuePosition.X -= transitionOffset * 256;
                }
                else
                {
                    optionPosition.X += transitionOffset * 512;
                    valuePosition.X += transitionOffset * 512;
                }

                
                // The black pass is drawn first so that the colored text drawn next lands on top
                // of it.
                DrawString(2, spriteBatch, font, optionText, optionPosition, optionTextOrigin, optionFontSize, Color.Black);
                spriteBatch.DrawString(font, optionText, optionPosition, optionColor, 0, optionTextOrigin, optionFontSize, SpriteEffects.None, 0);

                DrawString(2, spriteBatch, font, curSetting, valuePosition, valueOrigin, valueFontSize, Color.Black);
                spriteBatch.DrawString(font, curSetting, valuePosition, optionColor, 0, valueOrigin, valueFontSize, SpriteEffects.None, 0);
            }

            SpriteFont buttonFont = ScreenManager.GetButtonFont;
            SpriteFont buttonShadowFont = ScreenManager.GetButtonBkgndFont;

            // The leading characters are glyph codes in the button font that are rendered as
            // controller button icons.
            String s = "\u0080 Change  \u0081 Back";


            // The origin is the full measured size, so the prompt's bottom-right corner is
            // anchored at 94.5% of the width and 95% of the height.
            Vector2 buttonPos = new Vector2(graphics.Viewport.Width * 0.945f, graphics.Viewport.Height * 0.95f);
            Vector2 buttonOrigin = buttonFont.MeasureString(s);

            DrawString(1, spriteBatch, buttonShadowFont, s, buttonPos, buttonOrigin, 0.9f * gameWidthScalar, Color.Black * TransitionAlpha);

            spriteBatch.DrawString(buttonFont, s, buttonPos, Color.White * TransitionAlpha, 0, buttonOrigin, 0.9f * gameWidthScalar, SpriteEffects.None, 0);

            spriteBatch.End();


        }


        #endregion
    }
}

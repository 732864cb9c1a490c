/*
 * Drives the running game with key presses through the harness that GameThread.Run passes in, and
 * checks which screen ends on top, the menu texts, the settings and the message boxes that result.
 * Press, Frames and Until advance the game between checks, and h.Top, h.Find and h.Screens read
 * the screen stack. Private screen state is read through GameHarness.Field by field name.
 */
using System.Collections.Generic;
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ZenvoDor.Tests
{
    /// <summary>
    /// The start screen, the main menu and the screens it opens, in the running game.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Projects the menu's private entry list to its visible texts, in order, so a test can
        /// compare the whole menu with one array.
        /// </summary>
        static string[] EntryTexts(MenuScreen menu)
        {
            return GameHarness.Field<List<MenuEntry>>(menu, "menuEntries").Select(e => e.Text).ToArray();
        }

        /// <summary>
        /// Takes a GameScreen rather than a message box type, so h.Top can be passed in without a
        /// cast.
        /// </summary>
        static string Message(GameScreen box)
        {
            return GameHarness.Field<string>(box, "message");
        }

        [Fact]
        public void APressOnTheStartScreenOpensTheMainMenu()
        {
            GameThread.Run(h =>
            {
                h.Press(Keys.Enter);

                // IsType both checks the top screen and casts it.
                MainMenuScreen menu = Assert.IsType<MainMenuScreen>(h.Top);
                Assert.Equal(PlayerIndex.One, menu.ControllingPlayer);
                Assert.Equal(new[] { "Quick Game", "Local Game", "Options", "Exit" }, EntryTexts(menu));
                // After 40 frames the start screen has finished leaving but is still on the stack,
                // since Find still returns it.
                h.Frames(40);
                Assert.Equal(ScreenState.Hidden, h.Find<StartScreen>().ScreenState);
            });
        }

        [Fact]
        public void OptionsChangeWithinTheirStepsAndTheNextMatchUsesTheCpuDifficulty()
        {
            GameThread.Run(h =>
            {
                // Enter opens the main menu, two Downs move from Quick Game to Options, and Enter
                // opens it.
                h.Press(Keys.Enter, Keys.Down, Keys.Down, Keys.Enter);
                OptionsMenuScreen options = Assert.IsType<OptionsMenuScreen>(h.Top);
                // The test keeps this reference and reads it after each press, so the options
                // screen has to change this instance in place.
                BeerPongSettings settings = h.Screens.GetSettings();

                // Twelve steps right is more than the range, so the volume stops at 10.
                for (int i = 0; i < 12; i++)
                    h.Press(Keys.Right);
                Assert.Equal(10, settings.musicVolume);
                for (int i = 0; i < 12; i++)
                    h.Press(Keys.Left);
                Assert.Equal(0, settings.musicVolume);
                // A volume of 0 shows as Mute in the text list, while the number list keeps 0.
                Assert.Equal("Mute", GameHarness.Field<List<string>>(options, "optionValueText")[0]);
                Assert.Equal(0, GameHarness.Field<List<int>>(options, "optionValueNumber")[0]);

                // Down to sound volume, one step left, then Down to CPU skill.
                h.Press(Keys.Down, Keys.Left, Keys.Down);
                Assert.Equal(7, settings.soundVolume);
                // Six steps right reach 10 and stop there.
                for (int i = 0; i < 6; i++)
                    h.Press(Keys.Right);
                Assert.Equal(10, settings.cpuSkill);

                // The next match's CPU plays at skill 10.
                h.Press(Keys.Escape);
                h.Until(() => h.Top is MainMenuScreen);

                // Two Ups from Options reach Quick Game.
                h.Press(Keys.Up, Keys.Up, Keys.Enter);
                h.Until(() => h.Top is BeerPong, 900);
                PlayerCPU cpu = GameHarness.Field<PlayerCPU>(h.Top, "playerCPU");
                // The CPU's stdDev matches the skill of 10 to three decimals.
                Assert.Equal(10.0, GameHarness.Field<double>(cpu, "stdDev"), 3);

                // From the pause menu the CPU difficulty can't change.
                h.Press(Keys.Escape);
                // Escape opens the pause menu; Down and Enter open its options.
                h.Press(Keys.Down, Keys.Enter);
                Assert.IsType<OptionsMenuScreen>(h.Top);
                // Two Downs reach the CPU row, where two Lefts would otherwise lower the skill.
                h.Press(Keys.Down, Keys.Down, Keys.Left, Keys.Left);
                Assert.Equal(10, settings.cpuSkill);
            });
        }

        [Fact]
        public void BackReturnsToTheStartScreenAndExitEndsTheGameAfterItsConfirmBox()
        {
            GameThread.Run(h =>
            {
                // Escape on the main menu goes back to the start screen.
                h.Press(Keys.Enter, Keys.Escape);
                h.Until(() => h.Top is StartScreen);

                h.Press(Keys.Enter);
                h.Until(() => h.Top is MainMenuScreen);
                bool exited = false;
                h.Game.Exiting += (sender, e) => exited = true;

                // Up from the first entry wraps to Exit.
                h.Press(Keys.Up, Keys.Enter);
                Assert.Equal("Are you sure you want to exit the game?", Message(h.Top));
                h.Press(Keys.Enter);
                // The flag is checked only after one more frame has run past the accepted box.
                h.Game.RunOneFrame();
                Assert.True(exited);
            });
        }

        [Fact]
        public void BuyingInTrialEndsInTheSignInBox()
        {
            GameThread.Run(h =>
            {
                const string signIn = "You need to be signed in to an Xbox Live\n profile in order to make purchases.";
                // Y on the main menu starts a purchase, which leads straight to the sign-in box.
                h.Press(Keys.Enter, Keys.Y);
                Assert.Equal(signIn, Message(h.Top));

                h.Press(Keys.Enter);
                h.Until(() => h.Top is MainMenuScreen);
                // Down and Enter choose Local Game, which in trial asks to buy first.
                h.Press(Keys.Down, Keys.Enter);
                Assert.Equal("Multiplayer is not available in Trial mode.\nPurchase game now?", Message(h.Top));
                h.Press(Keys.Enter);
                Assert.Equal(signIn, Message(h.Top));
                // Accepting ends in the same sign-in box, and no local game screen is ever opened.
                Assert.Null(h.Find<LocalGameScreen>());
            });
        }

        [Fact]
        public void LoadingShowsWhileTheMenusLeaveAndTheMatchLoads()
        {
            GameThread.Run(h =>
            {
                // The second Enter picks Quick Game.
                h.Press(Keys.Enter, Keys.Enter);
                LoadingScreen loading = Assert.IsType<LoadingScreen>(h.Top);
                Assert.True(GameHarness.Field<bool>(loading, "loadingIsSlow"));
                Assert.All(h.Screens.GetScreens().Where(s => s != loading), s => Assert.True(s.IsExiting));

                h.Until(() => h.Top is BeerPong, 900);
                // Once the match is loaded it is the only screen left.
                Assert.Single(h.Screens.GetScreens());
            });
        }
    }
}

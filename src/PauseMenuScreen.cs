/*
 * Pause menu opened over the match. Resume closes it, Options opens the options screen on top of
 * it, and Quit asks for confirmation before sending every screen off and reloading the menus.
 */
using Microsoft.Xna.Framework;
using GameStateManagement;

namespace ZenvoDor
{
    class PauseMenuScreen : MenuScreen
    {
        public PauseMenuScreen()
            : base("Paused")
        {
            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.PlayMenuAccept();

            // The options screen goes to the player who picked the entry, not necessarily the
            // controlling player.
            ScreenManager.AddScreen(new OptionsMenuScreen(true), e.PlayerIndex);
        }

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(
                "Are you sure you want to quit this game?");

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            // Only the prompt's Accepted event is handled, so cancelling just closes the prompt
            // and leaves the pause menu.
            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // With loadingIsSlow false no loading text is drawn. Load exits every current screen,
            // including the match under this menu, and adds the three menu screens once those
            // screens are gone.
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer,
                               new BackgroundScreen(),
                               new StartScreen(),
                               new MainMenuScreen());
        }
    }
}

/*
 * Shows a popup "You Failed" menu with Retry and quit entries. Retry sets ScreenManager.restart
 * and closes the popup. Quit opens a confirmation box, and accepting it loads the background and
 * main menu screens through the loading screen.
 */
using Microsoft.Xna.Framework;
using SYBETRO.MenuStrings;

namespace SYBETRO
{
    class RetryMenuScreen : MenuScreen
    {
        public RetryMenuScreen()
            : base("You Failed")
        {
            IsPopup = true;

            MenuEntry retryGameMenuEntry = new MenuEntry("Retry");
            MenuEntry quitGameMenuEntry = new MenuEntry(Menu.QuitGame);

            retryGameMenuEntry.Selected += RetryGameMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(retryGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);

        }

        public override void Draw(GameTime gameTime)
        {

            // Darkens the screens beneath to two thirds of the transition alpha as the popup fades
            // in.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitScreen = new MessageBoxScreen(Menu.ConfirmQuitGame);

            confirmQuitScreen.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitScreen, CurrentPlayer.getPIndex());

        }

        void RetryGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Raises the restart flag and removes this popup.
            ScreenManager.restart = true;
            ExitScreen();
        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new MainMenuScreen());
        }



    }
}

using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace SYBETRO
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume, retry or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen()
            : base(MenuStrings.Menu.Paused)
        {
            // As a popup it leaves the gameplay screen beneath it in place, so the game stays
            // visible behind the darkening.
            IsPopup = true;

            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry(MenuStrings.Menu.ResumeGame);
            MenuEntry retryGameMenuEntry = new MenuEntry("Retry");
            MenuEntry quitGameMenuEntry = new MenuEntry(MenuStrings.Menu.QuitGame);

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            retryGameMenuEntry.Selected += RetryGameMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            // Entries appear in the order they are added: resume, retry, quit.
            MenuEntries.Add(retryGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
        }


        #endregion

        #region Drawing


        /// <summary>
        /// Draws the pause menu screen. This darkens down the gameplay screen
        /// that is underneath us, and then chains to the base MenuScreen.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the pause menu.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // The fade uses TransitionAlpha * 2 / 3, which is 510 / 3 = 170 at full alpha. The
            // menu is drawn after it, so the text stays undimmed.
            base.Draw(gameTime);
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            string message = MenuStrings.Menu.ConfirmQuitGame;
              
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(message);

            // Only Accepted has a handler, so declining leaves the pause menu in place.
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, CurrentPlayer.getPIndex());
        }

        /// <summary>
        /// Event handler for when the Retry menu entry is selected
        /// </summary>
        void RetryGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The flag is set before ExitScreen, so it is already set when the pause menu starts
            // closing.
            ScreenManager.restart = true;
            ExitScreen();
        }
        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Passes true where the challenges screen passes false.
            LoadingScreen.Load(ScreenManager, true, null, new BackgroundScreen(), new MainMenuScreen());
        }


        #endregion
        
    }
}

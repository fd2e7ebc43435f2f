/*
 * Options menu with entries for the tutorial toggle, the controller screen, credits and back, in
 * that order. Choices are kept in public static fields, so they outlive this screen instance. The
 * tutorial entry's label is rebuilt from viewtutorial after each toggle.
 */
using System;

using Microsoft.Xna.Framework;

namespace SYBETRO
{
    class OptionsMenuScreen : MenuScreen
    {
        MenuEntry tutorialMenuEntry;
        MenuEntry viewControllerMenuEntry;
        MenuEntry creditsMenuEntry;

        MenuEntry levelMenuEntry;
        public static bool viewtutorial = true;
        public static bool viewcontrols = true;
        public static int level = 0;
        public static int levelIndex = -1;

        public OptionsMenuScreen()
            : base(MenuStrings.Menu.Options)
        {
            tutorialMenuEntry = new MenuEntry(MenuStrings.Menu.TutorialOption);
            viewControllerMenuEntry = new MenuEntry(Controller.ViewController);
            creditsMenuEntry = new MenuEntry(MenuStrings.Menu.Credits);

            SetMenuEntryText();

            MenuEntry backMenuEntry = new MenuEntry(MenuStrings.Menu.Back);

            tutorialMenuEntry.Selected += TutorialMenuEntrySelected;
            viewControllerMenuEntry.Selected += ViewControllerMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            // Back reuses the base OnCancel handler.
            backMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(tutorialMenuEntry);
            MenuEntries.Add(viewControllerMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(backMenuEntry);
        }

        

        void SetMenuEntryText()
        {
            // Only the tutorial label depends on state; for example, viewtutorial true shows "View
            // Tutorial: View" and false shows "View Tutorial: Off".
            tutorialMenuEntry.Text = "View Tutorial: " + (viewtutorial ? "View" : "Off");
        }


        void TutorialMenuEntrySelected(object sender, EventArgs e)
        {
            viewtutorial = !viewtutorial;
            SetMenuEntryText();
        }

        void ViewControlsMenuEntrySelected(object sender, EventArgs e)
        {
            viewcontrols = !viewcontrols;
            SetMenuEntryText();
        }

        /// <summary>
        /// Passes the selecting player's index to the loading screen along with a new
        /// CreditsScreen.
        /// </summary>
        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new CreditsScreen());
        }

        void ViewControllerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Same pattern as credits, opening a new ControllerMenuScreen for the selecting
            // player.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new ControllerMenuScreen());
        }

        void LevelMenuEntrySelected(object sender, EventArgs e)
        {
            // Cycles through 0, 1, 2, 3 and then wraps: 3 becomes 4 and is reset to 0.
            level++;
            if (level > 3)
                level = 0;
            SetMenuEntryText();
        }
    }
}

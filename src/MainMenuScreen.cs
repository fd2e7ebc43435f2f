/*
 * Builds the main menu with five entries in the order they are added: Play, Challenges, Tutorial,
 * Options and Exit. Each entry's Selected event is wired to a handler. Play, Challenges and
 * Tutorial open their screens through LoadingScreen with the selecting player's index. Options
 * adds its screen through AddOptionScreen. Exit and cancelling both go to OnCancel, which asks for
 * confirmation before closing the game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace SYBETRO
{
    class MainMenuScreen : MenuScreen
    {
        public MainMenuScreen()
            : base(SYBETRO.MenuStrings.Menu.MenuHeader)
        {
            MenuEntry PlayMenuEntry = new MenuEntry(SYBETRO.MenuStrings.Menu.Play);
            MenuEntry ChallengesMenuEntry = new MenuEntry(SYBETRO.MenuStrings.Menu.Challenges);
            MenuEntry instructionsMenuEntry = new MenuEntry(SYBETRO.MenuStrings.Menu.Tutorial);
            MenuEntry optionsMenuEntry = new MenuEntry(SYBETRO.MenuStrings.Menu.Options);
            MenuEntry exitMenuEntry = new MenuEntry(SYBETRO.MenuStrings.Menu.Exit);
            PlayMenuEntry.Selected += SinglePlayerMenuEntrySelected;
            ChallengesMenuEntry.Selected += ChallengesMenuEntrySelected;
            instructionsMenuEntry.Selected += InstructionsMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            // Exit shares the cancel handler, so choosing it and pressing back both show the same
            // confirmation.
            exitMenuEntry.Selected += OnCancel;
            // The order of these calls sets the order of the entries on screen.
            MenuEntries.Add(PlayMenuEntry);
            MenuEntries.Add(ChallengesMenuEntry);
            MenuEntries.Add(instructionsMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }
        void SinglePlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new ChooseLevel());
        }
        void ChallengesMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new DisplayChallenges());
        }

        void InstructionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Unlike the other two loads, this one passes true as the second argument.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new TutorialMenuScreen());
        }

        void OptionsMenuEntrySelected(object sender, EventArgs e)
        {
            ScreenManager.AddOptionScreen(new OptionsMenuScreen());
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            string message = SYBETRO.MenuStrings.Menu.ConfirmExitSample;

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            // The box is added for CurrentPlayer's index, not for the playerIndex passed in.
            ScreenManager.AddScreen(confirmExitMessageBox, CurrentPlayer.getPIndex());
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Runs only when the confirmation box raises Accepted.
            ScreenManager.Game.Exit();
        }
    }
}

/*
 * Checks the menus through the same scripted GameRun steps, reading each menu's private entries
 * and selected index by reflection. Entries turns a MenuScreen's menuEntries into their texts, so
 * whole lists can be compared. The tests walk through the main menu, the exit confirmation, the
 * options screen with its controller view, and the tutorial pages. After each press they assert
 * which screen is on top.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace SYBETRO.Tests
{
    /// <summary>
    /// The main menu, the exit box, options, the controller view and the tutorial pages.
    /// </summary>
    public class MenuTests
    {
        static List<string> Entries(MenuScreen menu)
        {
            // Reads the private menuEntries list and maps each entry to its Text, in display
            // order.
            return GameRun.Field<List<MenuEntry>>(menu, "menuEntries").ConvertAll(e => e.Text);
        }

        [Fact]
        public void MainMenuOpensOnTheBackgroundAndTheStickMovesTheHighlight()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.Shown<MainMenuScreen>();
                // The background screen sits at index 0, underneath the main menu.
                Assert.IsType<BackgroundScreen>(run.Screens[0]);
                MainMenuScreen menu = run.Screen<MainMenuScreen>();
                Assert.Equal(new[] { "Play", "Challenges", "Tutorial", "Options", "Exit" }, Entries(menu));

                yield return run.Press("Down");
                yield return run.Press("Down");
                // Two Downs from Play land on index 2, Tutorial. Holding LY=1 for four frames then
                // moves the highlight up one, to Challenges at 1.
                Assert.Equal(2, GameRun.Field<int>(menu, "selectedEntry"));
                run.Pad("pad 1 LY=1");
                yield return 4;
                run.Pad("pad 1 LY=0");
                yield return 4;
                Assert.Equal(1, GameRun.Field<int>(menu, "selectedEntry"));
                // Up from the top wraps to Exit.
                yield return run.Press("Up");
                yield return run.Press("Up");
                // From index 1, the first Up reaches 0 and the second wraps to 4.
                Assert.Equal(4, GameRun.Field<int>(menu, "selectedEntry"));
            }
        }

        [Fact]
        public void BackAsksToConfirmAndCancelReturnsToTheMenu()
        {
            GameRun run = GameRun.Play(Steps);
            // ScriptDone shows that every step ran to its end without the game closing.
            Assert.True(run.ScriptDone);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.Shown<MainMenuScreen>();
                yield return run.Press("B");
                yield return run.Shown<MessageBoxScreen>();
                Assert.Contains("exit the game", GameRun.Field<string>(run.Top, "message"));

                // B on the message box cancels it instead of confirming.
                yield return run.Press("B");
                // Only BackgroundScreen and MainMenuScreen remain once the box has closed.
                yield return (System.Func<bool>)(() => run.Screens.Length == 2);
                Assert.IsType<MainMenuScreen>(run.Top);
            }
        }

        [Fact]
        public void ExitEntryAcceptedQuitsTheGame()
        {
            GameRun run = GameRun.Play(Steps);
            // The game exits before the final 120-frame wait completes, so the script never
            // finishes.
            Assert.True(run.ExitedByGame);
            Assert.False(run.ScriptDone);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.Shown<MainMenuScreen>();
                // Up from Play wraps the highlight to Exit.
                yield return run.Press("Up");
                yield return run.Press("A");
                yield return run.Shown<MessageBoxScreen>();
                yield return run.Press("A");
                yield return 120;
            }
        }

        [Fact]
        public void OptionsTogglesTheTutorialAndOpensTheControllerView()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.Shown<MainMenuScreen>();
                // Three Downs from Play select Options, at index 3.
                for (int i = 0; i < 3; i++)
                    yield return run.Press("Down");
                yield return run.Press("A");
                yield return run.Shown<OptionsMenuScreen>();
                OptionsMenuScreen options = run.Screen<OptionsMenuScreen>();
                Assert.Equal("View Tutorial: View", Entries(options)[0]);

                // A toggles the first entry's text and the static viewtutorial flag together.
                yield return run.Press("A");
                Assert.Equal("View Tutorial: Off", Entries(options)[0]);
                Assert.False(OptionsMenuScreen.viewtutorial);

                // Back returns to the main menu.
                for (int i = 0; i < 3; i++)
                    yield return run.Press("Down");
                // A on the entry three below View Tutorial returns to the main menu.
                yield return run.Press("A");
                yield return run.Shown<MainMenuScreen>();

                // The highlight is still on Options. View Controller opens the controller screen,
                // and B leaves it for the main menu.
                yield return run.Press("A");
                yield return run.Shown<OptionsMenuScreen>();
                // Down selects the second entry, View Controller.
                yield return run.Press("Down");
                yield return run.Press("A");
                yield return run.Shown<ControllerMenuScreen>();
                yield return run.Press("B");
                yield return run.Shown<MainMenuScreen>();
            }
        }

        [Fact]
        public void TutorialPagesFlipWithTheShouldersAndStopAtBothEnds()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.Shown<MainMenuScreen>();
                yield return run.Press("Down");
                yield return run.Press("Down");
                yield return run.Press("A");
                // Choosing Tutorial shows a LoadingScreen before the tutorial screen appears.
                yield return (System.Func<bool>)(() => run.Top is LoadingScreen);
                yield return run.Shown<TutorialMenuScreen>();
                TutorialMenuScreen tutorial = run.Screen<TutorialMenuScreen>();
                Texture2D first = GameRun.Field<Texture2D>(tutorial, "tutorial");
                // Backslashes are turned into slashes, so the check holds whichever separator the
                // texture name uses.
                Assert.EndsWith("instruction1", first.Name.Replace('\\', '/'));

                // LB on the first slide leaves slideNumber at 1. Nine RB presses then stop at 8,
                // the last slide.
                yield return run.Press("LB");
                Assert.Equal(1, GameRun.Field<int>(tutorial, "slideNumber"));
                for (int i = 0; i < 9; i++)
                    yield return run.Press("RB");
                Assert.Equal(8, GameRun.Field<int>(tutorial, "slideNumber"));
                Assert.EndsWith("instruction8", GameRun.Field<Texture2D>(tutorial, "tutorial").Name);
                yield return run.Press("LB");
                Assert.Equal(7, GameRun.Field<int>(tutorial, "slideNumber"));

                yield return run.Press("B");
                yield return run.Shown<MainMenuScreen>();
            }
        }
    }
}

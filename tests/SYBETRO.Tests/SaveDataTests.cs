/*
 * Drives the running game through GameRun to test the level select grid, finishing a level, the
 * challenge unlocks and notices, the challenges screen and the credits. Each test hands
 * GameRun.Play an iterator of steps that yields nested step lists, counts to wait on, or
 * conditions to wait for, and checks private fields read with GameRun.Field between steps. Push is
 * the shared step for moving a grid cursor, and QuitToLevelSelect and OpenCredits are fixed menu
 * routes. SaveLoad.gameData is static, so a test that shares a save folder sees what an earlier
 * Play wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace SYBETRO.Tests
{
    /// <summary>
    /// The level select, finishing levels, challenges, the challenges screen and the credits.
    /// </summary>
    public class SaveDataTests
    {
        /// <summary>
        /// Pushes the left stick one way until the grid's cursor has moved, then lets go.
        /// </summary>
        static IEnumerable<object> Push(GameRun run, GameScreen grid, string stick)
        {
            // The index is read before pushing so the wait below ends on any change, including a
            // wrap to the other end of the grid.
            int before = GameRun.Field<int>(grid, "currentIndex");
            run.Pad("pad 1 " + stick);
            yield return (Func<bool>)(() => GameRun.Field<int>(grid, "currentIndex") != before);
            // The stick is released once the cursor has moved, so one push moves the cursor by one
            // step however long the change took to appear.
            run.Pad("pad 1 LX=0 LY=0");
            yield return run.Drawn(2);
            // The next Push starts only once canMove is true again, after the release and two
            // drawn frames.
            yield return (Func<bool>)(() => GameRun.Field<bool>(grid, "canMove"));
        }

        [Fact]
        public void LevelSelectShowsEightyWindowsTheStickMovesAndWrapsAndBReturns()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.OpenLevelSelect();
                ChooseLevel select = run.Screen<ChooseLevel>();
                LevelWindows[] windows = GameRun.Field<LevelWindows[]>(select, "levelWindows");
                Assert.Equal(80, windows.Length);
                // A fresh save has only the first window unlocked.
                Assert.Equal(new[] { 0 }, Enumerable.Range(0, 80).Where(i => windows[i].unlocked));
                Assert.True(windows[0].Selected);

                yield return Push(run, select, "LX=1");
                Assert.Equal(1, GameRun.Field<int>(select, "currentIndex"));
                Assert.True(windows[1].Selected && !windows[0].Selected);

                // A on a locked window does nothing.
                yield return run.Press("A");
                yield return 10;
                Assert.Same(select, run.Top);

                // Left from the first window wraps to the last, and the view scrolls down to it.
                yield return Push(run, select, "LX=-1");
                // Starting from index 1, the first push left goes to 0 and the second wraps to 79.
                yield return Push(run, select, "LX=-1");
                Assert.Equal(79, GameRun.Field<int>(select, "currentIndex"));
                yield return 2;
                Vector2 camera = GameRun.Field<Vector2>(select, "cameraPositionAxis");
                Assert.True(camera.Y > 0);
                // Window 79 must lie within the visible band measured from the camera's Y.
                Assert.InRange(windows[79].Position.Y - camera.Y, 0, 720 - 150);

                // Down from the bottom row goes to the top row's column, up goes back.
                yield return Push(run, select, "LY=-1");
                // Down from index 79 keeps the column and lands on index 4, and up returns to 79.
                Assert.Equal(4, GameRun.Field<int>(select, "currentIndex"));
                yield return Push(run, select, "LY=1");
                Assert.Equal(79, GameRun.Field<int>(select, "currentIndex"));
                yield return Push(run, select, "LX=1");
                // Right from the last window wraps back to 0, and the camera returns to the top.
                Assert.Equal(0, GameRun.Field<int>(select, "currentIndex"));
                yield return 2;
                Assert.Equal(0, GameRun.Field<Vector2>(select, "cameraPositionAxis").Y);

                yield return run.Press("B");
                yield return run.Shown<MainMenuScreen>();
            }
        }

        [Fact]
        public void FinishingALevelOpensTheNextWindowAndKeepsItsTimeAfterARestart()
        {
            string saveFolder = GameRun.NewSaveFolder();
            // time is set in Finish and read in Restarted, so the two Play calls must run in this
            // order, and both use saveFolder so the second run loads what the first one saved.
            TimeSpan time = TimeSpan.Zero;
            GameRun.Play(Finish, saveFolder);
            GameRun.Play(Restarted, saveFolder);

            IEnumerable<object> Finish(GameRun run)
            {
                yield return run.OpenLevel(0);
                Puzzle puzzle = run.Puzzle;
                // The stick is held right until levelIndex reaches 1, which is how the level
                // counts as finished here.
                run.Pad("pad 1 LX=1");
                yield return (Func<bool>)(() => GameRun.Field<int>(puzzle, "levelIndex") == 1);
                run.Pad("pad 1 LX=0");

                // No sonar was used, which unlocks Alone in the Dark with its notice.
                Challenges challenges = GameRun.Field<Challenges>(puzzle, "challenges");
                Assert.Equal("Alone in the Dark", GameRun.Field<string>(challenges, "noticeName"));
                // A positive noticeTimer means the notice is still showing.
                Assert.True(GameRun.Field<float>(challenges, "noticeTimer") > 0);

                yield return QuitToLevelSelect(run);
                LevelWindows[] windows = GameRun.Field<LevelWindows[]>(run.Screen<ChooseLevel>(), "levelWindows");
                Assert.True(windows[1].unlocked && !windows[2].unlocked);
                // The completion time is kept for the restarted run to compare against.
                time = windows[0].timeComplete;
                Assert.True(time > TimeSpan.FromSeconds(3));
            }

            IEnumerable<object> Restarted(GameRun run)
            {
                yield return run.OpenLevelSelect();
                LevelWindows[] windows = GameRun.Field<LevelWindows[]>(run.Screen<ChooseLevel>(), "levelWindows");
                Assert.True(windows[1].unlocked && !windows[2].unlocked);
                Assert.Equal(time, windows[0].timeComplete);
                // The flag is read straight from the loaded save data, not only from the windows.
                Assert.True(SaveLoad.gameData.unlocked[0]);
            }
        }

        static IEnumerable<object> QuitToLevelSelect(GameRun run)
        {
            // Start opens the pause menu and Up moves its cursor before run.Quit.
            yield return run.Press("Start");
            yield return run.Shown<PauseMenuScreen>();
            yield return run.Press("Up");
            yield return run.Quit();
            yield return run.OpenLevelSelect();
        }

        [Fact]
        public void TheHundredthSonarShotUnlocksLightUpLifeWithItsNoticeOnce()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.OpenLevel(1);
                Puzzle puzzle = run.Puzzle;
                Challenges challenges = GameRun.Field<Challenges>(puzzle, "challenges");
                // Setting the counter to 99 lets a single RT shot reach 100 without firing a
                // hundred times.
                challenges.sonarCounter = 99;

                yield return run.Press("RT");
                Assert.Equal(100, challenges.sonarCounter);
                Assert.True(SaveLoad.gameData.unlocked[1]);
                Assert.Equal("Light Up Life", GameRun.Field<string>(challenges, "noticeName"));

                // The notice is drawn near the bottom of the screen, then goes.
                yield return run.CaptureFrame();
                // The region is counted for bright pixels after the frame is captured.
                Assert.True(run.BrightPixels(new Rectangle(400, 520, 480, 80)) > 100);
                yield return (Func<bool>)(() => GameRun.Field<float>(challenges, "noticeTimer") <= 0);

                // Passing 100 again shows nothing new.
                yield return (Func<bool>)(() => !puzzle.player.sonar.alive);
                challenges.sonarCounter = 99;
                yield return run.Press("RT");
                // noticeTimer stays at or below zero, so passing 100 a second time starts no new
                // notice.
                Assert.True(GameRun.Field<float>(challenges, "noticeTimer") <= 0);
            }
        }

        [Fact]
        public void ChallengesScreenListsAllTwelveLightsTheUnlockedAndBReturns()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                // Challenge 3 is written to the save before the menu is used, so the challenges
                // screen reads it as the only unlocked light.
                SaveLoad save = new SaveLoad();
                save.LoadRequest();
                SaveLoad.gameData.unlocked[3] = true;
                save.Save();

                yield return run.Shown<MainMenuScreen>();
                // One Down and A on the main menu opens the challenges screen.
                yield return run.Press("Down");
                yield return run.Press("A");
                yield return run.Shown<DisplayChallenges>();
                DisplayChallenges screen = run.Screen<DisplayChallenges>();
                ChallengeWin[] wins = GameRun.Field<ChallengeWin[]>(screen, "challengeWins");
                Assert.Equal(12, wins.Length);
                Assert.Equal("Alone in the Dark", wins[0].achievementName);
                Assert.Equal("Complete game with only 2 players", wins[8].achievementDiscription);
                // Only index 3 is unlocked; the other eleven stay locked.
                Assert.Equal(new[] { 3 }, Enumerable.Range(0, 12).Where(i => wins[i].unlocked));

                yield return Push(run, screen, "LX=1");
                Assert.True(wins[1].Selected && !wins[0].Selected);
                yield return Push(run, screen, "LY=-1");
                // Down on this grid moves one row forward, so index 1 lands on 6.
                Assert.True(wins[6].Selected);

                yield return run.Press("B");
                yield return run.Shown<MainMenuScreen>();
            }
        }

        [Fact]
        public void CreditsScrollTheLastUnlocksItsChallengeAndTheyEndInTheMenuOrOnB()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return OpenCredits(run);
                CreditsScreen credits = run.Screen<CreditsScreen>();
                // The array is read once; later checks see the Y values that the credits screen
                // writes into it while it scrolls.
                Vector2[] positions = GameRun.Field<Vector2[]>(credits, "creditPos");
                float first = positions[0].Y;
                yield return 60;
                Assert.True(positions[0].Y < first);
                // fade is a byte, so above zero means the first avatar has begun to fade in.
                Assert.True(GameRun.Field<byte>(credits, "fade") > 0);

                // Each avatar fades in and out in turn; the last one unlocks the Xterns challenge.
                yield return (Func<bool>)(() => GameRun.Field<int>(credits, "currentAvatar") == 1);
                yield return 60 * 20;
                yield return (Func<bool>)(() => SaveLoad.gameData.unlocked[8]);
                // currentAvatar is 4 by the time challenge 8 is unlocked, and the credits then end
                // in the main menu without any input.
                Assert.Equal(4, GameRun.Field<int>(credits, "currentAvatar"));
                yield return run.Shown<MainMenuScreen>();

                // B leaves at once.
                yield return OpenCredits(run);
                yield return run.Press("B");
                yield return run.Shown<MainMenuScreen>();
            }
        }

        /// <summary>
        /// From the main menu, three Downs and A open the options menu, then two Downs and A open
        /// the credits.
        /// </summary>
        static IEnumerable<object> OpenCredits(GameRun run)
        {
            yield return run.Shown<MainMenuScreen>();
            for (int i = 0; i < 3; i++)
                yield return run.Press("Down");
            yield return run.Press("A");
            yield return run.Shown<OptionsMenuScreen>();
            yield return run.Press("Down");
            yield return run.Press("Down");
            yield return run.Press("A");
            yield return run.Shown<CreditsScreen>();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace SYBETRO.Tests
{
    /// <summary>
    /// Playing a level: moving, the sonar, the HUD, hints, the exit, traps, enemies, power-ups,
    /// pausing and the helper.
    /// </summary>
    public class LevelPlayTests
    {
        [Fact]
        public void LevelZeroFromTheLevelSelectTheShipMovesAndStopsAtWalls()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.Shown<MainMenuScreen>();
                foreach (object step in run.Press("A")) yield return step;
                yield return run.Shown<ChooseLevel>();
                foreach (object step in run.Press("A")) yield return step;
                yield return run.Shown<Puzzle>();
                Assert.Equal(0, GameRun.Field<int>(run.Puzzle, "levelIndex"));
                yield return run.PlayerCanMove();

                Player player = run.Puzzle.player;
                Vector2 start = player.position;
                run.Pad("pad 1 LX=-1");
                yield return 90;
                run.Pad("pad 1 LX=0 LY=1");
                yield return 150;
                run.Pad("pad 1 LY=0");
                yield return run.Drawn(2);

                // The room's left and top walls end at 64 px; the ship stops against them.
                Assert.InRange(player.position.X, 64, 96);
                Assert.InRange(player.position.Y, 64, 96);
                Assert.True(player.position.X < start.X && player.position.Y < start.Y);
            }
        }

        [Fact]
        public void RightTriggerSendsAPulseThatLightsTheWallsAndTheExit()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                foreach (object step in run.OpenLevel(1)) yield return step;
                foreach (object step in run.LoadLevel(1,
                    "#######",
                    "#.....#",
                    "#..PX.#",
                    "#.....#",
                    "#######")) yield return step;
                Puzzle puzzle = run.Puzzle;
                Assert.Equal(0, puzzle.exit.fade);

                foreach (object step in run.Press("RT")) yield return step;
                Assert.True(puzzle.player.sonar.alive);
                Assert.Equal("player", puzzle.player.sonar.Owner);
                yield return 35;

                Assert.True(puzzle.exit.fade > 0);
                Assert.Contains(puzzle.walls, w => w.fade > 0);
                Assert.Contains(puzzle.particleSystem, p => p.IsActive);
                BloomComponent bloom = GameRun.Field<BloomComponent>(puzzle, "bloomComponent");
                Assert.True(bloom.Visible);
                Assert.Contains(bloom, run.Game1.Components);

                // The lit walls around the ship are on screen.
                foreach (object step in run.CaptureFrame()) yield return step;
                Vector2 ship = puzzle.player.position - puzzle.cameraPositionAxis;
                Assert.True(run.BrightPixels(new Rectangle((int)ship.X - 160, (int)ship.Y - 160, 320, 320)) > 1000);
            }
        }

        [Fact]
        public void HudShowsTheTimeTheLevelThePowerUpAndTheFrameRate()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                foreach (object step in run.OpenLevel(2)) yield return step;
                yield return 90;
                HUD hud = GameRun.Field<HUD>(run.Puzzle, "Hud");
                Assert.True(hud.TimeTaken.TotalSeconds > 2);
                Assert.Equal(3, GameRun.Field<int>(hud, "currentLevel"));
                Assert.Equal(Color.Gray, GameRun.Field<Color>(hud, "powerUpType"));
                Assert.InRange(GameRun.Field<float>(hud, "_DisplayFPS"), 1, 61);

                // Time, level, power-up and frame rate stand in the bar at the top.
                foreach (object step in run.CaptureFrame()) yield return step;
                foreach (int x in new[] { 100, 250, 400, 600 })
                    Assert.True(run.BrightPixels(new Rectangle(x, 30, 100, 24)) > 20, "nothing drawn at " + x);
            }
        }

        [Fact]
        public void TheTwoMusicTracksTakeTurns()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                foreach (object step in run.OpenLevel(3)) yield return step;

                // The placeholder tracks last two seconds each.
                List<string> played = new List<string>();
                for (int frame = 0; frame < 60 * 5; frame++)
                {
                    string name = GameRun.Field<Microsoft.Xna.Framework.Audio.Cue>(run.Puzzle, "puzzlecue").Name;
                    if (played.Count == 0 || played[played.Count - 1] != name)
                        played.Add(name);
                    yield return 1;
                }
                Assert.True(played.Count >= 2, string.Join(", ", played));
                Assert.NotEqual(played[0], played[1]);
            }
        }

        [Fact]
        public void HintsShowOnTutorialLevelsOnlyWhileTheOptionIsOn()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                foreach (object step in run.OpenLevel(0)) yield return step;
                Puzzle puzzle = run.Puzzle;
                Assert.Equal(Tutorial(puzzle)[0], SYBETRO.TutorialStrings.Tutorial.L01Welcome);
                Vector2 hint = puzzle.textposition[0] - puzzle.cameraPositionAxis;
                Rectangle area = new Rectangle((int)hint.X - 300, (int)hint.Y - 10, 600, 40);

                foreach (object step in run.CaptureFrame()) yield return step;
                Assert.True(run.BrightPixels(area) > 100);

                OptionsMenuScreen.viewtutorial = false;
                foreach (object step in run.CaptureFrame()) yield return step;
                Assert.True(run.BrightPixels(area) < 10);
            }

            List<string> Tutorial(Puzzle puzzle) => puzzle.tutorialtext;
        }
    }
}

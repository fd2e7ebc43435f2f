/*
 * Drives the running game through scripted steps, with one test for each part of level play, and
 * each test hands a local iterator to GameRun.Play. A step yields what to wait for next: a frame
 * count, a Func<bool> condition, or whatever a run helper such as Press, Shown, OpenLevel or Drawn
 * returns. Between yields the script sets pad state with run.Pad strings, moves the ship directly,
 * or reads private fields through GameRun.Field. It then asserts on the Puzzle screen, the HUD and
 * captured frames. LoadLevel swaps in small hand-drawn maps, so each rule is checked on a known
 * layout.
 */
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
                // Level zero is reached through the level select: A on its first entry opens a
                // Puzzle whose levelIndex is 0.
                yield return run.OpenLevelSelect();
                yield return run.Press("A");
                yield return run.Shown<Puzzle>();
                Assert.Equal(0, GameRun.Field<int>(run.Puzzle, "levelIndex"));
                yield return run.PlayerCanMove();

                Player player = run.Puzzle.player;
                Vector2 start = player.position;
                // Holds the stick left for 90 frames, then up for 150 frames. LY=1 lowers Y, as
                // the final check shows. Both runs are long enough to reach the walls.
                run.Pad("pad 1 LX=-1");
                yield return 90;
                run.Pad("pad 1 LX=0 LY=1");
                yield return 150;
                run.Pad("pad 1 LY=0");
                // Two drawn frames let the final position settle before it is read.
                yield return run.Drawn(2);

                // The room's left and top walls end at 64 px; the ship stops against them.
                Assert.InRange(player.position.X, 64, 96);
                // The 64 to 96 range allows up to half of a 64 px tile between the wall edge and
                // the ship's position.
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
                // OpenLevel(1) provides the Puzzle, and LoadLevel then replaces its map with a
                // small closed room.
                yield return run.OpenLevel(1);
                yield return run.LoadLevel(1,
                    "#######",
                    "#.....#",
                    "#..PX.#",
                    "#.....#",
                    "#######");
                Puzzle puzzle = run.Puzzle;
                // The exit starts unlit, with fade 0; only the pulse sent by RT raises it.
                Assert.Equal(0, puzzle.exit.fade);

                yield return run.Press("RT");
                Assert.True(puzzle.player.sonar.alive);
                Assert.Equal("player", puzzle.player.sonar.Owner);
                // Waits until at least one wall has started to fade in, meaning the pulse has
                // reached it.
                yield return (Func<bool>)(() => puzzle.walls.Any(w => w.fade > 0));

                Assert.True(puzzle.exit.fade > 0);
                Assert.Contains(puzzle.walls, w => w.fade > 0);
                Assert.Contains(puzzle.particleSystem, p => p.IsActive);
                // The bloom effect must be both visible and registered among the game's components
                // while the pulse is lit.
                BloomComponent bloom = GameRun.Field<BloomComponent>(puzzle, "bloomComponent");
                Assert.True(bloom.Visible);
                Assert.Contains(bloom, run.Game1.Components);

                // The lit walls around the ship are on screen.
                yield return run.CaptureFrame();
                // The screen position is the world position minus the camera offset. The 320 px
                // square centred on it must hold more than 1000 bright pixels.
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
                yield return run.OpenLevel(2);
                yield return 90;
                HUD hud = GameRun.Field<HUD>(run.Puzzle, "Hud");
                // This is 90 frames after opening level index 2. The HUD reports it as level 3,
                // one higher than the index.
                Assert.True(hud.TimeTaken.TotalSeconds > 2);
                Assert.Equal(3, GameRun.Field<int>(hud, "currentLevel"));
                // Gray is the HUD's power-up colour while no power-up is held.
                Assert.Equal(Color.Gray, GameRun.Field<Color>(hud, "powerUpType"));
                // The frame-rate reading may lie anywhere from 1 to 61.
                Assert.InRange(GameRun.Field<float>(hud, "_DisplayFPS"), 1, 61);

                // Time, level, power-up and frame rate stand in the bar at the top.
                yield return run.CaptureFrame();
                // Checks four 100 by 24 px strips at y 30, starting at x 100, 250, 400 and 600;
                // each needs more than 20 bright pixels.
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
                yield return run.OpenLevel(3);

                // The placeholder tracks last two seconds each.
                List<string> played = new List<string>();
                // 300 single-frame steps, five seconds at 60 frames a second, cover more than two
                // of the two-second tracks.
                for (int frame = 0; frame < 60 * 5; frame++)
                {
                    string name = GameRun.Field<Microsoft.Xna.Framework.Audio.Cue>(run.Puzzle, "puzzlecue").Name;
                    // A name is recorded only when it differs from the last one, so played lists
                    // each change of cue in order.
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
                yield return run.OpenLevel(0);
                Puzzle puzzle = run.Puzzle;
                Assert.Equal(puzzle.tutorialtext[0], SYBETRO.TutorialStrings.Tutorial.L01Welcome);
                // The hint area is 600 by 40 px, centred horizontally on the first hint's screen
                // position.
                Vector2 hint = puzzle.textposition[0] - puzzle.cameraPositionAxis;
                Rectangle area = new Rectangle((int)hint.X - 300, (int)hint.Y - 10, 600, 40);

                yield return run.CaptureFrame();
                Assert.True(run.BrightPixels(area) > 100);

                // Turning the static option off must hide the hint from the very next frame.
                OptionsMenuScreen.viewtutorial = false;
                yield return run.CaptureFrame();
                Assert.True(run.BrightPixels(area) < 10);
            }
        }

        [Fact]
        public void ReachingTheExitLoadsTheNextLevelAndLevel80EndsInTheCredits()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.OpenLevel(79);
                Puzzle puzzle = run.Puzzle;
                // Putting the ship on the exit finishes level 79. The wait ends when the same
                // Puzzle instance has loaded index 80.
                puzzle.player.position = puzzle.exit.position;
                yield return (Func<bool>)(() => GameRun.Field<int>(puzzle, "levelIndex") == 80);
                // Finishing saves a completion time for level 79 and moves the options' level
                // index to 80.
                Assert.True(SaveLoad.gameData.GetCompletionTime(79) > TimeSpan.Zero);
                Assert.Equal(80, OptionsMenuScreen.levelIndex);

                yield return run.PlayerCanMove();
                // Finishing level 80 opens the credits instead of another level, and its time is
                // saved as well.
                puzzle.player.position = puzzle.exit.position;
                yield return run.Shown<CreditsScreen>();
                Assert.True(SaveLoad.gameData.GetCompletionTime(80) > TimeSpan.Zero);
            }
        }

        [Fact]
        public void ADeathTrapOrAnEnemyKillsTheShipAndTheRetryMenuRetriesOrQuits()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                // Level 4 starts with a death trap on the ship's row.
                yield return run.OpenLevel(4);
                Puzzle puzzle = run.Puzzle;
                Vector2 start = puzzle.player.position;
                // Holding the stick right drives the ship into the trap; the stick is held until
                // the retry menu shows.
                run.Pad("pad 1 LX=1");
                yield return run.Shown<RetryMenuScreen>();
                run.Pad("pad 1 LX=0");
                Assert.False(puzzle.player.alive);
                Assert.Contains(puzzle.particleSystem, p => p.IsActive);
                Assert.Equal("explosion", GameRun.Field<Microsoft.Xna.Framework.Audio.Cue>(puzzle, "explosioncue").Name);

                // Retry reloads the level.
                yield return run.Press("A");
                yield return (Func<bool>)(() => run.Top is Puzzle && puzzle.player.alive);
                Assert.Equal(start, puzzle.player.position);
                Assert.Equal(4, GameRun.Field<int>(puzzle, "levelIndex"));

                // An enemy kills the ship the same way; Quit asks first, then goes to the menu.
                yield return run.LoadLevel(9,
                    "#####",
                    "#PD.#",
                    "#####");
                // Moving right runs the ship into D, the only other thing in this map.
                run.Pad("pad 1 LX=1");
                yield return run.Shown<RetryMenuScreen>();
                run.Pad("pad 1 LX=0");
                Assert.False(puzzle.player.alive);
                // Down moves to the retry menu's second entry, which run.Quit then handles.
                yield return run.Press("Down");
                yield return run.Quit();
            }
        }

        [Fact]
        public void SlowNoSonarInverseAndTeleportTrapsActOnTheShip()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                // Level 4 ends with a no-sonar trap; the teleport below must still pair up.
                yield return run.OpenLevel(4);
                yield return run.LoadLevel(9,
                    "###########",
                    "#5.......P#",
                    "#.2.3.4.6.#",
                    "###########");
                Puzzle puzzle = run.Puzzle;
                Player player = puzzle.player;
                // Maps a trap's digit to its position: "123456".IndexOf('2') + 1 is 2, which
                // matches Current_Trap 2. Single throws unless exactly one trap has that number.
                Func<char, Vector2> at = c => puzzle.traps.Single(t => t.Current_Trap == "123456".IndexOf(c) + 1).position;

                player.position = at('2');
                // After two frames on trap 2 the speed is (2, -2); one tile (64 px) above it the
                // speed is back to (4, -4).
                yield return 2;
                Assert.Equal(new Vector2(2, -2), player.speed);
                player.position = at('2') + new Vector2(0, -64);
                yield return 2;
                Assert.Equal(new Vector2(4, -4), player.speed);

                player.position = at('3');
                yield return 2;
                // Trap 3 clears canfire, so the RT press that follows sends no live pulse.
                Assert.False(player.canfire);
                yield return run.Press("RT");
                Assert.False(player.sonar.alive);

                player.position = at('4');
                yield return 2;
                Assert.True(player.inverse);
                // Trap 4 sets inverse. Moved one tile off it, the ship still has X lowered by 10
                // frames of the stick held right.
                player.position = at('4') + new Vector2(0, -64);
                float x = player.position.X;
                run.Pad("pad 1 LX=1");
                yield return 10;
                run.Pad("pad 1 LX=0");
                yield return run.Drawn(2);
                Assert.True(player.position.X < x);

                player.position = at('6');
                yield return 2;
                // Two frames on pad 6 move the ship to pad 5's position.
                Assert.Equal(at('5'), player.position);
            }
        }

        [Fact]
        public void APowerUpChangesTheHudColourAndTheNextLeftTriggerPulse()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.OpenLevel(9);
                yield return run.LoadLevel(9,
                    "#######",
                    "#P.^..#",
                    "#######");
                Puzzle puzzle = run.Puzzle;
                // The ^ in the map is a power-up whose colour is red.
                Assert.Equal(Color.Red, puzzle.powerUps[0].PowerUp_Colour);

                run.Pad("pad 1 LX=1");
                // The stick is held right until the power-up is taken. Then powerUp is 1, and
                // after a draw the HUD shows red.
                yield return (Func<bool>)(() => !puzzle.powerUps[0].alive);
                run.Pad("pad 1 LX=0");
                Assert.Equal(1, puzzle.player.powerUp);
                yield return run.Drawn(1);
                Assert.Equal(Color.Red, GameRun.Field<Color>(GameRun.Field<HUD>(puzzle, "Hud"), "powerUpType"));

                // LT spends the power-up on a red death pulse, which drops powerUp to 0 and turns
                // the HUD back to gray after a draw.
                yield return run.Press("LT");
                Assert.True(puzzle.player.sonar.deathSonar);
                Assert.Equal(Color.Red, puzzle.player.sonar.sonar_Colour);
                Assert.Equal(0, puzzle.player.powerUp);
                yield return run.Drawn(1);
                Assert.Equal(Color.Gray, GameRun.Field<Color>(GameRun.Field<HUD>(puzzle, "Hud"), "powerUpType"));

                // Set down right on a power-up, the ship takes it too. Its death pulse kills an
                // enemy whose own pulse is alive, and that pulse still runs out.
                yield return run.LoadLevel(9,
                    "#####",
                    "#P^E#",
                    "#####");
                BasicEnemy enemy = puzzle.enemies[0];
                // Waits until the enemy's own pulse is alive before the ship fires.
                yield return (Func<bool>)(() => enemy.sonar.alive);
                // Placed straight onto the power-up without moving, the ship still takes it within
                // two frames.
                puzzle.player.position = puzzle.powerUps[0].position;
                yield return 2;
                Assert.Equal(1, puzzle.player.powerUp);
                yield return run.Press("LT");
                // The enemy dies while its pulse is still alive, and the test then waits for that
                // pulse to run out.
                yield return (Func<bool>)(() => !GameRun.Field<bool>(enemy, "Alive"));
                Assert.True(enemy.sonar.alive);
                yield return (Func<bool>)(() => !enemy.sonar.alive);
            }
        }

        [Fact]
        public void StartPausesWithResumeRetryAndQuitAndLosingPadOnePauses()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.OpenLevel(1);
                Puzzle puzzle = run.Puzzle;

                // Start opens the pause menu and sets paused; A then picks Resume, whose effect is
                // read after two drawn frames.
                yield return run.Press("Start");
                yield return run.Shown<PauseMenuScreen>();
                Assert.True(GameRun.Field<bool>(puzzle, "paused"));
                yield return run.Press("A");
                yield return run.Shown<Puzzle>();
                yield return run.Drawn(2);
                Assert.False(GameRun.Field<bool>(puzzle, "paused"));

                // Retry starts the level again.
                yield return 30;
                // The time after 30 more frames is kept. Down then A picks Retry, and the reloaded
                // level's HUD time must be below it.
                TimeSpan played = GameRun.Field<HUD>(puzzle, "Hud").TimeTaken;
                yield return run.Press("Start");
                yield return run.Shown<PauseMenuScreen>();
                yield return run.Press("Down");
                yield return run.Press("A");
                yield return run.Shown<Puzzle>();
                Assert.True(GameRun.Field<HUD>(puzzle, "Hud").TimeTaken < played);

                // A pad that goes away opens the pause menu.
                yield return run.PlayerCanMove();
                // Losing pad 1 pauses the game. The pad is connected again while the pause menu is
                // still shown.
                run.Pad("disconnect 1");
                yield return run.Shown<PauseMenuScreen>();
                Assert.True(GameRun.Field<bool>(puzzle, "paused"));
                run.Pad("connect 1");
                yield return run.Connected(PlayerIndex.One);

                // Quit asks first, then goes to the main menu.
                yield return run.Press("Down");
                // The second Down reaches the pause menu's third entry, which run.Quit then
                // handles.
                yield return run.Press("Down");
                yield return run.Quit();
            }
        }

        [Fact]
        public void StartOnASecondPadBringsInTheHelperWhoLeavesWhenItsPadGoes()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.OpenLevel(1);
                Puzzle puzzle = run.Puzzle;
                run.Pad("connect 2");
                yield return run.Connected(PlayerIndex.Two);
                // Start on pad 2 brings in the helper; the wait ends once it reports connected.
                yield return run.Press("Start", 2);
                Helper helper = GameRun.Field<Helper>(puzzle, "helper");
                yield return (Func<bool>)(() => helper.connected);
                Assert.True(helper.alive);
                Assert.Equal("helper", GameRun.Field<Microsoft.Xna.Framework.Audio.Cue>(puzzle, "helpercue").Name);

                // Three super pulses, then no more.
                for (int shot = 0; shot < 4; shot++)
                {
                    // Each of the four RT presses is made on pad 2. The first three give a live
                    // powered pulse, and every loop waits for the pulse to end. After the fourth
                    // press sonar_Counter is 0 and canfire is false.
                    yield return run.Press("RT", 2);
                    if (shot < 3)
                        Assert.True(helper.sonar.alive && helper.sonar.powerUp);
                    yield return (Func<bool>)(() => !helper.sonar.alive);
                }
                Assert.Equal(0, helper.sonar_Counter);
                Assert.False(helper.canfire);

                run.Pad("disconnect 2");
                yield return (Func<bool>)(() => !helper.connected);
                // Disconnecting pad 2 removes the helper and switches its cue to the disconnect
                // sound.
                Assert.Equal("helperdisconnect", GameRun.Field<Microsoft.Xna.Framework.Audio.Cue>(puzzle, "helpercue").Name);
            }
        }
    }
}

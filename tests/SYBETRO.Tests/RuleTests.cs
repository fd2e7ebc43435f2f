/*
 * Checks the rules beneath play: completion times in GameData, saving and reloading through
 * SaveLoad, challenge unlocking and the level window, pad sharing, the camera clamp, particle
 * life, the level loader and sonar collisions. Most of these tests call the classes directly,
 * without the game running. Tests that touch save data first call FreshSaveFolder, so they start
 * with no save file and no cached data. The loader and sonar tests need the running game's Puzzle
 * or graphics device, so they run inside GameRun.Play like the play tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace SYBETRO.Tests
{
    /// <summary>
    /// The rules the jobs rest on: save data, challenges, the camera, particles, the level loader,
    /// teleport pairing and sonar collisions.
    /// </summary>
    public class RuleTests
    {
        static void FreshSaveFolder()
        {
            // Points XDG_DATA_HOME at a new folder and clears the static gameData, so the next
            // load cannot reuse an earlier test's data.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", GameRun.NewSaveFolder());
            SaveLoad.gameData = null;
        }

        [Fact]
        public void GameDataKeepsTheBetterTimeAndRejectsBadEntries()
        {
            GameData data = new GameData();
            // Index 0 holds a zero time (untouched), index 1 holds 90 s, index 2 cannot be parsed,
            // and there is no index 3.
            data.XmlTimeComplete.AddRange(new[] { "00:00:00", "00:01:30", "not a time" });

            // An untouched level takes any time; a better one replaces, a worse one does not.
            Assert.True(data.SetCompletionTime(0, TimeSpan.FromSeconds(50)));
            Assert.True(data.SetCompletionTime(1, TimeSpan.FromSeconds(60)));
            // 70 s is worse than the 60 s already stored, so the call returns false and 60 s
            // stays.
            Assert.False(data.SetCompletionTime(1, TimeSpan.FromSeconds(70)));
            Assert.Equal(TimeSpan.FromSeconds(60), data.GetCompletionTime(1));
            Assert.Equal(TimeSpan.FromSeconds(50), data.GetCompletionTime(0));

            Assert.Throws<ArgumentOutOfRangeException>(() => data.GetCompletionTime(3));
            Assert.Throws<FormatException>(() => data.GetCompletionTime(2));
            // ToList forces the enumeration, which throws when it reaches the entry at index 2.
            Assert.Throws<FormatException>(() => data.GetCompletionTimes().ToList());
        }

        [Fact]
        public void AFreshSaveHasEveryLevelUntouchedAndTheFirstOpenAndSurvivesARoundTrip()
        {
            FreshSaveFolder();
            SaveLoad save = new SaveLoad();
            save.LoadRequest();
            GameData data = SaveLoad.gameData;

            // 81 entries cover levels 0 through 80. All 12 challenges start locked, and levelIndex
            // starts at 1.
            Assert.Equal(81, data.XmlTimeComplete.Count);
            Assert.All(data.GetCompletionTimes(), time => Assert.Equal(TimeSpan.Zero, time));
            Assert.Equal(new bool[12], data.unlocked);
            Assert.Equal(1, data.levelIndex);
            Assert.Equal(0, data.sonarCounter);
            // Loading from an empty folder builds the data in memory but writes no file until
            // Save.
            Assert.False(File.Exists(SaveLoad.SavePath));

            data.SetCompletionTime(5, TimeSpan.FromSeconds(42));
            data.unlocked[7] = true;
            data.sonarCounter = 12;
            save.Save();
            save.LoadRequest();
            // Reloading replaces the static instance with a new object read back from disk.
            Assert.NotSame(data, SaveLoad.gameData);
            Assert.Equal(TimeSpan.FromSeconds(42), SaveLoad.gameData.GetCompletionTime(5));
            Assert.True(SaveLoad.gameData.unlocked[7]);
            Assert.Equal(12, SaveLoad.gameData.sonarCounter);
        }

        [Fact]
        public void AChallengeUnlocksOnceAndShowsItsNoticeOnce()
        {
            FreshSaveFolder();
            Challenges challenges = new Challenges();
            // Unlock sets the challenge's flag and starts a notice named KungFoo.
            challenges.Unlock(2);
            Assert.True(SaveLoad.gameData.unlocked[2]);
            Assert.Equal("KungFoo", GameRun.Field<string>(challenges, "noticeName"));

            // Update runs until the notice timer is spent. A second Unlock of the same challenge
            // must not start it again.
            while (GameRun.Field<float>(challenges, "noticeTimer") > 0)
                challenges.Update();
            challenges.Unlock(2);
            Assert.True(GameRun.Field<float>(challenges, "noticeTimer") <= 0);

            // It was saved at once.
            new SaveLoad().LoadRequest();
            Assert.True(SaveLoad.gameData.unlocked[2]);
        }

        [Fact]
        public void FinishingALevelOpensOnlyUpToTheLastWindowAndNeverCloseOne()
        {
            FreshSaveFolder();
            Challenges challenges = new Challenges();
            // levelIndex becomes the finished index plus 2, capped at 80: 0 gives 2, and 79 gives
            // 81, which is capped to 80. Index 3 would give 5, which is lower than the stored 80,
            // so 80 is kept.
            challenges.LevelUnlocked(0);
            Assert.Equal(2, SaveLoad.gameData.levelIndex);
            challenges.LevelUnlocked(79);
            Assert.Equal(80, SaveLoad.gameData.levelIndex);
            challenges.LevelUnlocked(80);
            Assert.Equal(80, SaveLoad.gameData.levelIndex);
            challenges.LevelUnlocked(3);
            Assert.Equal(80, SaveLoad.gameData.levelIndex);
        }

        [Fact]
        public void ThePlayerAndTheHelperNeverShareAPad()
        {
            // Whichever pad the player takes, the helper gets the other one.
            CurrentPlayer.setPIndex(PlayerIndex.Two);
            Assert.Equal(PlayerIndex.One, CurrentPlayer.getHIndex());
            CurrentPlayer.setPIndex(PlayerIndex.One);
            Assert.Equal(PlayerIndex.Two, CurrentPlayer.getHIndex());
        }

        [Fact]
        public void CameraFollowsThePlayerButStaysInsideTheLevelAndTheGrid()
        {
            Camera camera = new Camera();
            Viewport viewport = new Viewport(0, 0, 1280, 720);
            Level level = new Level(null, null, null);
            level.Tiles = new Tile[40, 20];
            Vector2 view = Vector2.Zero;

            Vector2 player = new Vector2(1200, 700);
            // 40 by 20 tiles of 64 px make a 2560 by 1280 level. The player at (1200, 700) minus
            // half the viewport, (640, 360), gives (560, 340), which is inside the bounds.
            Assert.Equal(new Vector2(560, 340), camera.Update(viewport, ref view, ref level, ref player));
            player = new Vector2(10, 10);
            // (10, 10) minus (640, 360) is negative, so both axes clamp to 0.
            Assert.Equal(Vector2.Zero, camera.Update(viewport, ref view, ref level, ref player));
            player = new Vector2(2550, 1270);
            // (2550, 1270) minus (640, 360) is (1910, 910), which clamps to the level size minus
            // the viewport, (1280, 560).
            Assert.Equal(new Vector2(40 * 64 - 1280, 20 * 64 - 720), camera.Update(viewport, ref view, ref level, ref player));

            // A level smaller than the screen stays at the top left.
            level.Tiles = new Tile[10, 5];
            // 10 by 5 tiles make 640 by 320 px, smaller than the 1280 by 720 view, so the camera
            // stays at zero.
            Assert.Equal(Vector2.Zero, camera.Update(viewport, ref view, ref level, ref player));

            // A grid scrolls to keep the cursor on screen, no further than its last row.
            view = Vector2.Zero;
            Vector2 cursor = new Vector2(200, 900);
            // For a cursor at y 900 in a 2400 px grid, the returned Y must keep it at least 150 px
            // from the top and the bottom of the 720 px view.
            float y = camera.MenuUpdate(viewport, ref view, 2400, ref cursor).Y;
            Assert.InRange(cursor.Y - y, 150, 720 - 150);
            cursor = new Vector2(200, 2400);
            // At the last row the scroll is 2400 + 200 - 720 = 1880, and no further.
            Assert.Equal(2400 + 200 - 720, camera.MenuUpdate(viewport, ref view, 2400, ref cursor).Y);
            cursor = new Vector2(200, 150);
            Assert.Equal(0, camera.MenuUpdate(viewport, ref view, 2400, ref cursor).Y);
        }

        [Fact]
        public void ParticlesFlyOutAndStopWhenTheirLifeRunsOut()
        {
            Vector2 start = new Vector2(100, 100);
            // By the checks below, the particles move between 32 and 64 units per second and the
            // burst lives for 2 s.
            ParticleSystem burst = new ParticleSystem(start, Vector2.Zero, 10, 32, 64, 2, 0.3f, Color.White, Color.Gray);
            Assert.True(burst.IsActive);

            burst.Update(1.5f);
            Assert.True(burst.IsActive);
            Particle[] particles = GameRun.Field<Particle[]>(burst, "particles");
            // After 1.5 s each particle lies between 48 and 96 units from the start, with 0.01 of
            // slack.
            Assert.All(particles, p => Assert.InRange(Vector2.Distance(start, p.Position), 32 * 1.5f - 0.01f, 64 * 1.5f + 0.01f));

            burst.Update(1);
            // A total of 2.5 s exceeds the 2 s life; lifeRemaining stops at 0 instead of going
            // negative.
            Assert.False(burst.IsActive);
            Assert.Equal(0, burst.lifeRemaining);

            // A pooled system made with no life is free from the start.
            Assert.False(new ParticleSystem(start, Vector2.Zero, 0, 0, 0, 0, 0, Color.White).IsActive);
        }

        [Fact]
        public void TheLevelLoaderRejectsUnknownCharactersAndRaggedLinesAndPairsTeleports()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return run.OpenLevel(9);
                // The error for a bad character gives its column and row, here 2 and 1.
                NotSupportedException badCharacter = Assert.Throws<NotSupportedException>(() => Load(run, "####", "#PZ#", "####"));
                Assert.Contains("'Z' at position 2, 1", badCharacter.Message);
                Exception ragged = Assert.Throws<Exception>(() => Load(run, "#####", "#PX#", "#####"));
                Assert.Contains("line 2", ragged.Message);

                // A pad read before its landing still sends the ship to that landing.
                yield return run.LoadLevel(9,
                    "########",
                    "#6...P.#",
                    "#....5X#",
                    "########");
                Puzzle puzzle = run.Puzzle;
                // The asserted order puts pad 5 first, although 6 comes first in the text.
                Assert.Equal(new[] { 5, 6 }, puzzle.traps.Select(t => t.Current_Trap));
                // Standing on traps[1], pad 6, sends the ship to traps[0], pad 5.
                puzzle.player.position = puzzle.traps[1].position;
                yield return 2;
                Assert.Equal(puzzle.traps[0].position, puzzle.player.position);
            }
        }

        static void Load(GameRun run, params string[] rows)
        {
            // Writes the rows to a file under the run's save folder and calls the private
            // LoadTiles on it by reflection.
            string path = Path.Combine(run.SaveFolder, "bad.txt");
            Directory.CreateDirectory(run.SaveFolder);
            File.WriteAllLines(path, rows);
            GameRun.Call(run.Puzzle, "LoadTiles", path);
        }

        [Fact]
        public void SonarPulsesOfOtherColoursCancelButSpecialPulsesDoNot()
        {
            GameRun.Play(Steps);

            IEnumerable<object> Steps(GameRun run)
            {
                yield return 1;
                Texture2D texture = new Texture2D(run.Game1.GraphicsDevice, 64, 64);

                Sonar Pulse(string owner, Color colour)
                {
                    Sonar sonar = new Sonar();
                    // Each pulse sits at the origin with radius 40, so any two of them overlap.
                    sonar.Initialize(texture, Vector2.Zero, false, owner, 1);
                    sonar.sonar_Colour = colour;
                    sonar.radius = 40;
                    return sonar;
                }

                // A green enemy's pulse kills a white player pulse it meets.
                Sonar enemy = Pulse("enemy", Color.LawnGreen);
                Sonar player = Pulse("player", Color.White);
                // With different colours, the enemy pulse kills the player's pulse and does not
                // light up.
                enemy.CheckCollisionSonar(player);
                Assert.False(player.alive);
                Assert.False(enemy.isLit);

                // A pulse of its own colour only lights it; so does a super pulse.
                player = Pulse("player", Color.LawnGreen);
                enemy.CheckCollisionSonar(player);
                Assert.True(player.alive && enemy.isLit && enemy.alive);
                enemy = Pulse("enemy", Color.LawnGreen);
                Sonar super = Pulse("super", Color.White);
                enemy.CheckCollisionSonar(super);
                Assert.True(super.alive && enemy.isLit);

                // A death pulse lights it and puts it out.
                enemy = Pulse("enemy", Color.LawnGreen);
                enemy.CheckCollisionSonar(Pulse("death", Color.Red));
                Assert.True(enemy.isLit);
                Assert.False(enemy.alive);

                // Pulses that do not meet leave each other alone.
                enemy = Pulse("enemy", Color.LawnGreen);
                player = Pulse("player", Color.White);
                // 100 px apart, with radii adding up to only 80, the two pulses do not meet.
                player.position = new Vector2(100, 0);
                enemy.CheckCollisionSonar(player);
                Assert.True(player.alive);
                texture.Dispose();
            }
        }
    }
}

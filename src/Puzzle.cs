/*
 * Runs the puzzle gameplay screen. It reads level layouts from text files into a tile grid and
 * entity lists, then updates the player, helper, walls, traps, enemies, power-ups and pooled
 * particle systems on each frame that is not paused, and draws them through a camera translation.
 * LoadContent builds fonts, audio, bloom and the line batch, then loads the first level. Update
 * drives play, challenge unlocks and music, and on reaching the exit it saves progress and loads
 * the next level or moves to the credits. Death and pause requests set the paused flag.
 * RetryWaitingScreen and HandleInput later clear it, and per-level routines add tutorial text that
 * Draw shows when the tutorial option is on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Net;
using SYBETRO.TutorialStrings;
using SYBETRO.CreditsStrings;


namespace SYBETRO
{
    /// <summary>
    /// Owns all objects of the current level. The public lists and entity fields are passed by ref
    /// to Level's tile loaders, which fill them, and to the entities' own Update calls, which read
    /// and change them.
    /// </summary>
    class Puzzle : GameScreen
    {
        ContentManager content;
        SpriteBatch spriteBatch;
        BloomComponent bloomComponent;
        

        /// <summary>
        /// Snapshot of the main pad, handed to player.Update next to the live state. It is retaken
        /// at load, on unpause, and on every frame where the snapshot still shows A or B held, so
        /// it settles only after those buttons are released.
        /// </summary>
        GamePadState initalState;
        GamePadState previousPadState;
        /// <summary>
        /// Live pad states for the main player (CurrentPlayer.getPIndex) and the helper
        /// (getHIndex). HandleInput refreshes them; gamePadState_p2 is also re-read in Update while
        /// the helper is not alive.
        /// </summary>
        GamePadState gamePadState_p1;
        GamePadState gamePadState_p2;

        /// <summary>
        /// While true, Update skips all game logic and only checks for a restart, although the
        /// particle pools keep animating.
        /// </summary>
        bool paused;

        /// <summary>
        /// Fixed pool sizes. Both arrays are allocated once in the constructor and reused for every
        /// level by zeroing each slot's remaining life.
        /// </summary>
        const int MAX_SYSTEMS = 50;
        const int MAX_TRAILS = 200;
        /// <summary>
        /// Set to true just before it is passed to helper.Initialize when a second pad joins.
        /// </summary>
        private bool connected;

        private Vector2 screensize; //Vector for screen information.
        /// <summary>
        /// World offset of the view. Draw translates sprites by its negative, and the HUD, particle
        /// pools and challenge text receive it to position themselves.
        /// </summary>
        public Vector2 cameraPositionAxis;

        // Entities in the level.
        private int levelIndex;
        /// <summary>
        /// Replaced on every load; LoadNextLevel disposes the previous instance first.
        /// </summary>
        private Level level;
        private HUD Hud;
        private Background background;
        private Camera camera;
        /// <summary>
        /// Entity fields and lists are filled while tiles load and cleared in LoadTiles, so nothing
        /// carries over from one level to the next.
        /// </summary>
        public Exit exit;
        public Player player;
        public List<Wall> walls = new List<Wall>();
        public List<HiddenWall> hiddenwalls = new List<HiddenWall>();
        public List<Traps> traps = new List<Traps>();
        /// <summary>
        /// Passed together with traps to every trap loader and cleared with the other lists.
        /// </summary>
        public List<Traps> tempTraps = new List<Traps>();
        public List<BasicEnemy> enemies = new List<BasicEnemy>();
        public List<AdvancedEnemy> AdvEnemy = new List<AdvancedEnemy>();
        public List<PowerUp> powerUps = new List<PowerUp>();
        /// <summary>
        /// Sonar particle pool; Update and Draw only touch slots whose IsActive is true.
        /// </summary>
        public ParticleSystem[] particleSystem;
        public ParticleSystem[] PlayerTrail;
        public LineBatch lineBatch;
        private Helper helper;
        private Challenges challenges;


        /// <summary>
        /// Used once per screen to choose which of the two music tracks plays first.
        /// </summary>
        private Random random = new Random();

        // Audio objects.
        AudioEngine audio;
        WaveBank wave;
        SoundBank sound;

        // Audio categories.
        Cue puzzlecue;
        Cue sonarcue;
        Cue explosioncue;
        Cue trapcue;
        Cue helpercue;
        Cue powerupcue;
        AudioCategory PuzzleMusic;
        AudioCategory SonarEffect;
        /// <summary>
        /// Volume of the Puzzle music category. It drops to 0.2 when a sonar fires and climbs 0.05
        /// per update while no sonar is alive, so it takes about 16 frames to get back to full.
        /// </summary>
        float audio_Volume = 1.0f;
        private int track;

        //Used to show text for each level.
        SpriteFont tutorialFont;
        /// <summary>
        /// Parallel to textposition: entry i of each list is one label, and Draw indexes both with
        /// the same i, so the two must grow together.
        /// </summary>
        public List<string> tutorialtext = new List<string>();
        /// <summary>
        /// Advanced by 1/60 per update in some tutorial routines, so it counts seconds only at 60
        /// updates per second. LoadTiles resets it.
        /// </summary>
        private float timer;
        public List<Vector2> textposition = new List<Vector2>();
        /// <summary>
        /// Latch for the tutorial routines. Once a label is clamped to an edge it stops following
        /// the player until the player moves back past that edge.
        /// </summary>
        private bool textoffscreen;

        //Challenges
        private SpriteFont challengeFont;

        /// <summary>
        /// Copies the menu's level index. LoadNextLevel pre-increments it, so the first level
        /// loaded is the next one after this stored index.
        /// </summary>
        public Puzzle()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            levelIndex = OptionsMenuScreen.levelIndex;
            Hud = new HUD(levelIndex);

            background = new Background();
            camera = new Camera();
            exit = new Exit();
            player = new Player();
            player.multiple = 12;
            particleSystem = new ParticleSystem[MAX_SYSTEMS];
            for (int i = 0; i < MAX_SYSTEMS; i++)
            {
                // Every slot starts with zero speeds and counts and a single colour, so it does
                // nothing until other code activates it.
                particleSystem[i] = new ParticleSystem(new Vector2(200, 200), Vector2.Zero, 0, 0, 0, 0, 0, new Color[] { Color.AliceBlue });
            }

            PlayerTrail = new ParticleSystem[MAX_TRAILS];
            for (int i = 0; i < MAX_TRAILS; i++)
            {
                PlayerTrail[i] = new ParticleSystem(new Vector2(200, 200), Vector2.Zero, 0, 0, 0, 0, 0, new Color[] { Color.AliceBlue });
            }
            helper = new Helper();
            challenges = new Challenges();

            // Read once here so both pad fields are valid before the first HandleInput call.
            gamePadState_p1 = GamePad.GetState(CurrentPlayer.getPIndex());
            gamePadState_p2 = GamePad.GetState(CurrentPlayer.getHIndex());

            paused = false;
        }

        /// <summary>
        /// Order matters. The content manager, screen size and fonts must exist before
        /// LoadNextLevel, because LoadTiles rebuilds the HUD and background from them and reloads
        /// fonts through content.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            Hud.LoadContent(content);
            // A new bloom component is added to the game's component list on every load and
            // removed again in UnloadContent.
            bloomComponent = new BloomComponent(this.ScreenManager.Game);
            ScreenManager.Game.Components.Add(bloomComponent);
            

            spriteBatch = ScreenManager.SpriteBatch;
            ScreenManager.Game.ResetElapsedTime();
            // Screen size in pixels from the viewport. It positions the HUD, the background
            // centre, tutorial labels and the line projection.
            screensize.X = ScreenManager.GraphicsDevice.Viewport.Width;
            screensize.Y = ScreenManager.GraphicsDevice.Viewport.Height;
            Hud.ScreenWidth = screensize.X;

            tutorialFont = content.Load<SpriteFont>("Game\\Font\\tutorial");
            challengeFont = content.Load<SpriteFont>("Game\\Font\\challenge");

            // Audio setup
            audio = new AudioEngine(@"Content\Audio\audio.xgs");
            wave = new WaveBank(audio, @"Content\Audio\Wave Bank.xwb");
            sound = new SoundBank(audio, @"Content\Audio\Sound Bank.xsb");

            // Next(2) returns 0 or 1, so track ends up as 1 or 2 and selects "track" or "track2".
            track = random.Next(2);
            track += 1;

            if (track == 1)
                puzzlecue = sound.GetCue("track");
            else
                puzzlecue = sound.GetCue("track2");
            // Update swaps between the two tracks whenever the playing one stops.
            puzzlecue.Play();

            PuzzleMusic = audio.GetCategory("Puzzle");
            PuzzleMusic.SetVolume(audio_Volume);

            // These cues are fetched up front so that the IsPlaying checks on trapcue in Update
            // never see null before the first trap sound plays.
            sonarcue = sound.GetCue("sonar");
            SonarEffect = audio.GetCategory("Sonar");
            explosioncue = sound.GetCue("explosion");
            trapcue = sound.GetCue("nosonar_trap");
            helpercue = sound.GetCue("helper");
            powerupcue = sound.GetCue("SuperSonarPowerUp");

            // Background is centred on the screen; LoadTiles builds a new one each level with the
            // same centre.
            background.Initialize(screensize / 2, content);


            // Seeds the snapshot with the pad state read in the constructor.
            initalState = gamePadState_p1;

            lineBatch = new LineBatch(ScreenManager.GraphicsDevice);

            // Orthographic projection with top at 0 and bottom at screen height, so line
            // coordinates are pixels with y increasing downward and no camera transform applied.
            lineBatch.SetProjection(Matrix.CreateOrthographicOffCenter(0, screensize.X, screensize.Y, 0, 0, 1));

            // Loads level levelIndex + 1, or wraps to 0 if that file is absent.
            LoadNextLevel();
        }

        /// <summary>
        /// Stops rumble on both pads, then releases music, bloom and audio. Sound and wave banks
        /// are disposed before the engine that created them, and the content manager is unloaded
        /// last.
        /// </summary>
        public override void UnloadContent()
        {
            GamePad.SetVibration(CurrentPlayer.getPIndex(), 0.0f, 0.0f);
            GamePad.SetVibration(CurrentPlayer.getHIndex(), 0.0f, 0.0f);

            puzzlecue.Dispose();
            // The bloom component is hidden and taken out of the game's component list, since
            // LoadContent adds a new one each time the screen opens.
            bloomComponent.Visible = false;
            ScreenManager.Game.Components.Remove(bloomComponent);
            bloomComponent.Dispose();
            sound.Dispose();
            wave.Dispose();
            audio.Dispose();
            content.Unload();
        }

        /// <summary>
        /// The game logic runs only while not paused. Particle updates and base.Update run on every
        /// call, so screen transitions and particle fades continue during pause.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Waits for the retry menu's restart flag, which reloads the level without unpausing.
            if (paused)
                RetryWaitingScreen();

            if (!paused)
            {
                CheckLevel(); // Check if the player is on the tutorial level

                // Opening the system guide pauses like a pause request: it adds the pause menu,
                // pauses music and stops rumble.
                if (Guide.IsVisible)
                {
                    ScreenManager.AddScreen(new PauseMenuScreen(), CurrentPlayer.getPIndex());
                    paused = true;
                    puzzlecue.Pause();
                    GamePad.SetVibration(CurrentPlayer.getPIndex(), 0.0f, 0.0f);
                    GamePad.SetVibration(CurrentPlayer.getHIndex(), 0.0f, 0.0f);
                }

                if (player.sonar.alive)
                    challenges.sonarUsed = true;
                // Counter updates stop once it reaches 10000. The unlocks test exact equality, so
                // challenge 1 fires when the counter equals 100 and challenge 4 when it equals
                // 10000.
                if (challenges.sonarCounter < 10000)
                {
                    challenges.sonarCounter = player.UpdateSonarCounter(challenges.sonarCounter);
                    if (challenges.sonarCounter == 100)
                        challenges.Unlock(1);
                    if (challenges.sonarCounter == 10000)
                        challenges.Unlock(4);
                }

                // On level 35, challenge 5 unlocks as soon as the HUD's minute component reaches
                // 2, checked on every frame.
                if (levelIndex == 35)
                {
                    if (Hud.TimeTaken.Minutes >= 2)
                        challenges.Unlock(5);
                }

                // enemiesKilled is reset to 0 on every frame with no live sonar, so the 20 kills
                // for challenge 3 must come while a sonar is alive.
                if (challenges.enemiesKilled >= 20)
                    challenges.Unlock(3);
                if (!player.sonar.alive)
                    challenges.enemiesKilled = 0;

                challenges.Update();
                Hud.Update(gameTime);

                // The camera receives the current position, level and player position by ref, and
                // its return value becomes the new offset.
                cameraPositionAxis = camera.Update(spriteBatch.GraphicsDevice.Viewport, ref cameraPositionAxis, ref level, ref player.position);

                // For the first second of HUD time the player ignores input; enemies use the same
                // hold further down.
                if (Hud.TimeTaken.Minutes > 0 || Hud.TimeTaken.Seconds >= 1)
                    player.Update(gamePadState_p1, screensize, initalState);

                // See initalState: the snapshot follows the live pad until it no longer shows A or
                // B down.
                if (initalState.Buttons.A == ButtonState.Pressed || initalState.Buttons.B == ButtonState.Pressed)
                    initalState = gamePadState_p1;

                // If the player is dead then a retry menu is displayed.
                if (player.alive == false)
                {
                    // A fresh explosion cue is needed because a played cue cannot be replayed. The
                    // retry menu stays until its restart flag is handled by RetryWaitingScreen.
                    explosioncue = sound.GetCue("explosion");
                    explosioncue.Play();
                    paused = true;
                    ScreenManager.AddScreen(new RetryMenuScreen(), CurrentPlayer.getPIndex());
                    RetryWaitingScreen(); // Game displays the screens momentarily before retrying.
                }

                // Facilitates all the sonar effects.
                if (player.triggerpressed)
                {
                    // The sonar owner string selects the sound: "player" plays the normal sonar,
                    // any other owner the super sonar. Both duck the music and clear the trigger
                    // flag so the sound plays once per press.
                    if (player.sonar.Owner == "player")
                    {
                        sonarcue = sound.GetCue("sonar");
                        sonarcue.Play();
                        audio_Volume = 0.2f;
                        player.triggerpressed = false;
                    }
                    else
                    {
                        sonarcue = sound.GetCue("supersonar");
                        sonarcue.Play();
                        audio_Volume = 0.2f;
                        player.triggerpressed = false;
                    }
                }
                // Music recovers step by step once the sonar has ended.
                if (!player.sonar.alive && audio_Volume < 1.0f)
                    audio_Volume += 0.05f;

                // Trap Cues
                if (player.canfire == false 
                    && player.nosonar_trap_timer >= 4 
                    && !trapcue.IsPlaying)
                {
                    // All trap sounds share trapcue, so a new one starts only after the last has
                    // finished. The no-sonar sound needs its timer at 4 or more and the inverse
                    // sound its timer at 2 or more.
                    trapcue = sound.GetCue("nosonar_trap");
                    trapcue.Play();
                }

                if (player.inverse == true 
                    && player.inverse_trap_timer >= 2 
                    && !trapcue.IsPlaying)
                {
                    trapcue = sound.GetCue("inversetrap");
                    trapcue.Play();
                }

                if (player.speed.X == 2 
                    && !trapcue.IsPlaying)
                {
                    // A horizontal speed of exactly 2 triggers the ice sound, under the same
                    // shared-cue rule.
                    trapcue = sound.GetCue("ice");
                    trapcue.Play();
                }

                if (player.hitTeleporter)
                {
                    // The flag is cleared even when the sound is skipped, so each teleport is
                    // reported once.
                    player.hitTeleporter = false;

                    if (!trapcue.IsPlaying)
                    {
                        trapcue = sound.GetCue("teleporter");
                        trapcue.Play();
                    }
                }

                // Bloom is told each frame whether the player is blinded.
                bloomComponent.trapactive = player.blind;
                

                // Plays music between two tracks
                audio.Update();
                // After the engine update, a stopped "track" is replaced by "track2" and a stopped
                // "track2" by "track". The freshly started cue is not stopped, so the second test
                // does not undo the first swap in the same frame.
                if (puzzlecue.IsStopped == true 
                    && puzzlecue.Name == "track")
                {
                    puzzlecue = sound.GetCue("track2");
                    puzzlecue.Play();
                }
                if (puzzlecue.IsStopped == true 
                    && puzzlecue.Name == "track2")
                {
                    puzzlecue = sound.GetCue("track");
                    puzzlecue.Play();
                }

                // Applies the ducked or recovering volume once per frame.
                PuzzleMusic.SetVolume(audio_Volume);

                // exit.collision is read right after this call.
                exit.Update(player,helper);

                // Level completion: challenges are checked and saved before the next level
                // replaces the HUD and its times.
                if (exit.collision)
                {
                    if (!challenges.sonarUsed)
                    {
                        // Challenge 0 needs no sonar fired this level and a seconds component
                        // above 0, so a finish with the seconds component at 0 does not count.
                        if (Hud.TimeTaken.Seconds > 0)
                            challenges.Unlock(0);
                    }
                    // Challenge 2 on level 6 covers any finish under one minute, plus one minute
                    // with up to 5 seconds; for example 1:05 unlocks it and 1:06 does not.
                    if (levelIndex == 6)
                    {
                        if (Hud.TimeTaken.Minutes == 1)
                        {
                            if (Hud.TimeTaken.Seconds <= 5)
                                challenges.Unlock(2);
                        }
                    }
                    if (levelIndex == 6)
                    {
                        if (Hud.TimeTaken.Minutes < 1)
                            challenges.Unlock(2);
                    }
                    // Finishing level 79 unlocks 9. Challenge 10 compares only the minute
                    // component, so a time of 3:59 still counts.
                    if (levelIndex == 79)
                        challenges.Unlock(9);
                    if (levelIndex == 79)
                    {
                        if (Hud.TimeTaken.Minutes <= 3)
                            challenges.Unlock(10);
                    }
                    // Challenge 6 needs minutes 0 and seconds at most 1, i.e. any finish below two
                    // seconds.
                    if (Hud.TimeTaken.Minutes < 1)
                    {
                        if (Hud.TimeTaken.Seconds <= 1)
                            challenges.Unlock(6);
                    }
                    // Challenge 7 unlocks if a helper is alive at the finish.
                    if (helper.alive)
                        challenges.Unlock(7);

                    // Progress is saved for the level just finished, using the HUD time before it
                    // is replaced.
                    challenges.SaveSonarCounter();
                    challenges.LevelUnlocked(levelIndex);
                    challenges.SaveTimeComplete(levelIndex, Hud.TimeTaken);

                    // Levels below 80 advance. Finishing 80 closes this screen and loads the
                    // credits screen.
                    if (levelIndex < 80)
                    {
                        LoadNextLevel();
                    }
                    else
                    {
                        ExitScreen();
                        LoadingScreen.Load(this.ScreenManager, true, null, new CreditsScreen());
                    }

                    // Stores the index now current, which is the freshly loaded level when play
                    // continues.
                    OptionsMenuScreen.levelIndex = levelIndex;
                }

                // Walls and traps update every frame, including the first second when the player
                // and enemies are held.
                for (int i = 0; i < walls.Count; i++)
                    walls[i].Update(ref player, ref helper);
                for (int i = 0; i < hiddenwalls.Count; i++)
                    hiddenwalls[i].Update(ref player, ref helper);
                // traps.Count is re-read each pass and the list itself is passed to each trap, so
                // traps added during the loop are updated in the same frame.
                for (int i = 0; i < traps.Count; i++)
                    traps[i].Update(ref player, ref helper, ref traps);

                if (Hud.TimeTaken.Minutes > 0 || Hud.TimeTaken.Seconds >= 1)
                {
                    // foreach is used here, so enemy updates must not add to or remove from the
                    // enemy lists.
                    foreach (BasicEnemy adversary in enemies)
                        adversary.Update(ref player, ref helper, ref challenges.enemiesKilled);
                    foreach (AdvancedEnemy AdvAdversary in AdvEnemy)
                        AdvAdversary.Update(ref player, ref walls, ref helper, ref challenges.enemiesKilled);
                }

                // The pickup is tested before the power-up's own Update, while it is still alive.
                // Its colour selects the cue and the HUD icon; other colours change nothing here.
                for (int i = 0; i < powerUps.Count; i++)
                {
                    if (powerUps[i].BoundingCircle.Intersects(player.BoundingRectangle) 
                        && powerUps[i].alive)
                    {
                        if (powerUps[i].PowerUp_Colour == Color.Red)
                        {
                            powerupcue = sound.GetCue("killsonar");
                            powerupcue.Play();
                            Hud.PowerUpType = powerUps[i].PowerUp_Colour;
                        }
                        if (powerUps[i].PowerUp_Colour == Color.White)
                        {
                            powerupcue = sound.GetCue("SuperSonarPowerUp");
                            powerupcue.Play();
                            Hud.PowerUpType = powerUps[i].PowerUp_Colour;
                        }
                        if (powerUps[i].PowerUp_Colour == Color.Gold)
                        {
                            powerupcue = sound.GetCue("superspeed");
                            powerupcue.Play();
                            Hud.PowerUpType = powerUps[i].PowerUp_Colour;
                        }
                        if (powerUps[i].PowerUp_Colour == Color.LawnGreen)
                        {
                            powerupcue = sound.GetCue("invincibility");
                            powerupcue.Play();
                            Hud.PowerUpType = powerUps[i].PowerUp_Colour;
                        }
                        if (powerUps[i].PowerUp_Colour == Color.CornflowerBlue)
                        {
                            powerupcue = sound.GetCue("freezesonar");
                            powerupcue.Play();
                            Hud.PowerUpType = powerUps[i].PowerUp_Colour;
                        }
                    }
                    powerUps[i].Update(ref player, ref helper);
                }

                // The helper moves only when it may move and its pad is joined.
                if (helper.canmove && helper.connected)
                        helper.Update(gamePadState_p2, screensize);
                // While no helper is alive, the first pad from One to Four pressing Start, other
                // than the main player's, becomes the helper pad. HopInHopOut then initialises the
                // helper once that pad reports connected.
                if (!helper.alive)
                {
                    for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                    {
                        if (GamePad.GetState(index).Buttons.Start == ButtonState.Pressed && index != CurrentPlayer.getPIndex())
                        {
                            CurrentPlayer.setHIndex(index);
                            helper.startpressed = true;
                            break;
                        }
                    }
                    // Re-read after the index may have changed, so HopInHopOut sees the new pad.
                    gamePadState_p2 = GamePad.GetState(CurrentPlayer.getHIndex());
                }

                background.Update(player);                                           

                HopInHopOut(); // Checks for computer controlled input
            }

            //Particle Systems facilitating the sonar 
            for (int i = 0; i < particleSystem.Length; i++)
            {
                // Runs even while paused, advanced by elapsed seconds; inactive slots are skipped.
                if (particleSystem[i].IsActive)
                    particleSystem[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            for (int i = 0; i < PlayerTrail.Length; i++)
            {
                if (PlayerTrail[i].IsActive)
                    PlayerTrail[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Called on each paused frame. The restart flag is cleared before reloading so one retry
        /// reloads once, and paused stays set until HandleInput clears it.
        /// </summary>
        void RetryWaitingScreen()
        {
            GamePad.SetVibration(CurrentPlayer.getPIndex(), 0.0f, 0.0f);
            GamePad.SetVibration(CurrentPlayer.getHIndex(), 0.0f, 0.0f);
            if (ScreenManager.restart)
            {
                ScreenManager.restart = false;
                ReloadCurrentLevel();
            }
        }

        /// <summary>
        /// Losing the main pad pauses the game; reconnecting only marks it connected, and
        /// HandleInput does the unpausing. Losing the helper pad disconnects the helper, and a
        /// helper joins only when its pad is connected and Start was seen.
        /// </summary>
        void HopInHopOut() // Monitors for external input by another player to come in and take over the computer controlled player.
        {
            if (!gamePadState_p1.IsConnected && player.connected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), CurrentPlayer.getPIndex());
                paused = true;
                puzzlecue.Pause();
                player.connected = false;
            }

            if (gamePadState_p1.IsConnected && !player.connected)
                player.connected = true;

            if (!gamePadState_p2.IsConnected && helper.connected)
            {
                helper.Disconnect();
                helpercue = sound.GetCue("helperdisconnect");
                helpercue.Play();
            }

            if (gamePadState_p2.IsConnected && !helper.connected)
            {
                if (helper.startpressed == true)
                {
                    helper.startpressed = false;
                    connected = true;
                    helper.Initialize(player.position, connected, content);
                    helpercue = sound.GetCue("helper");
                    helpercue.Play();
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            // Pad states are read here when not pausing. Unpausing happens only once input arrives
            // with the player alive and the main pad connected, so after death the screen stays
            // paused until the retry menu restarts the level, and a lost pad keeps it paused.
            if (input.IsPauseGame(CurrentPlayer.getPIndex()))
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), CurrentPlayer.getPIndex());
                paused = true;
                puzzlecue.Pause();
                GamePad.SetVibration(CurrentPlayer.getPIndex(), 0.0f, 0.0f);
                GamePad.SetVibration(CurrentPlayer.getHIndex(), 0.0f, 0.0f);
            }
            else
            {
                // Refreshed on every call without a pause request, including while paused, so
                // Update always works from this frame's state.
                gamePadState_p1 = GamePad.GetState(CurrentPlayer.getPIndex());
                gamePadState_p2 = GamePad.GetState(CurrentPlayer.getHIndex());

                if (paused && player.alive && gamePadState_p1.IsConnected)
                {
                    paused = false;
                    // Retaken on resume so the button that closed the menu is in the snapshot
                    // player.Update compares against.
                    initalState = gamePadState_p1;
                    puzzlecue.Resume();
                }
            }
        }

        /// <summary>
        /// Sprites are drawn in world space through the camera translation. With BackToFront
        /// sorting, overlap is settled by each draw's layer depth, not by the order of the calls
        /// below.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Matrix cameraTransform = Matrix.CreateTranslation(-cameraPositionAxis.X, -cameraPositionAxis.Y, 0f);

            bloomComponent.Draw(gameTime);
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, transformMatrix: cameraTransform); //world transform

            if (OptionsMenuScreen.viewtutorial)
            {
                // The origin's x is half the character count in pixels, by integer division; a
                // 21-character label gets origin (10, 0). Labels draw at 0.7 scale.
                for (int i = 0; i < tutorialtext.Count; i++)
                    spriteBatch.DrawString(tutorialFont, tutorialtext[i], textposition[i], Color.White, 0.0f, new Vector2(tutorialtext[i].Length / 2, 0), .7f, SpriteEffects.None, 0.0f);
            }

            Hud.Draw(spriteBatch, cameraPositionAxis, gameTime);

            // Set after Hud.Draw, so the grey icon appears from the next frame.
            if (player.powerUp <= 0)
                Hud.PowerUpType = Color.Gray;

            player.Draw(spriteBatch);
            exit.Draw(spriteBatch);
            foreach (Wall wall in walls)
                wall.Draw(spriteBatch);
            foreach (HiddenWall hiddenwall in hiddenwalls)
                hiddenwall.Draw(spriteBatch);
            foreach (Traps trap in traps)
                trap.Draw(spriteBatch);
            foreach (BasicEnemy adversary in enemies)
                adversary.Draw(spriteBatch);
            foreach (AdvancedEnemy AdvAdversary in AdvEnemy)
                AdvAdversary.Draw(spriteBatch);
            foreach (PowerUp power in powerUps)
                power.Draw(spriteBatch);
            if (helper.connected)
                helper.Draw(spriteBatch);
            background.Draw(spriteBatch);
            // Particles are drawn with the screen-space line projection, so each system gets the
            // camera offset to shift itself.
            lineBatch.Begin();
            for (int i = 0; i < particleSystem.Length; i++)
            {
                if (particleSystem[i].IsActive)
                    particleSystem[i].Draw(lineBatch, cameraPositionAxis);
            }
            for (int i = 0; i < PlayerTrail.Length; i++)
            {
                if (PlayerTrail[i].IsActive)
                    PlayerTrail[i].Draw(lineBatch, cameraPositionAxis);
            }
            
            lineBatch.End();

            challenges.Draw(spriteBatch, challengeFont, screensize, cameraPositionAxis);
            
            spriteBatch.End();

            // If the game is transitioning between screens, it blends the screen out to black instead of instantly fading.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Tries files Game/Levels/{n}.txt under the title's Content folder with n pre-incremented.
        /// A missing file wraps the search to 0; if 0.txt is also missing, it throws. For example,
        /// from 80 with no 81.txt it sets -1 and then tries 0.txt.
        /// </summary>
        void LoadNextLevel()
        {
            GamePad.SetVibration(CurrentPlayer.getPIndex(), 0.0f, 0.0f);
            GamePad.SetVibration(CurrentPlayer.getHIndex(), 0.0f, 0.0f);
            // Find the path of the next level.
            string levelPath;

            while (true)
            {
                levelPath = String.Format("Game/Levels/{0}.txt", ++levelIndex);
                levelPath = System.IO.Path.Combine(StorageContainer.TitleLocation, "Content/" + levelPath);
                if (File.Exists(levelPath))
                    break;

                if (levelIndex == 0)
                    throw new Exception("No levels found.");
                levelIndex = -1;
            }

            // The old level is disposed before its replacement is built.
            if (level != null)
                level.Dispose();

            challenges.ResetChallenges();

            level = new Level(content, levelPath, this);
            // level must already be assigned, because LoadTiles writes level.Tiles and the tile
            // loaders call its methods.
            LoadTiles(levelPath);
            level.levelnumber = levelIndex;
        }

        /// <summary>
        /// Steps the index back by one so LoadNextLevel's pre-increment reloads the same file. The
        /// sonar counter is saved first because the reload resets challenges.
        /// </summary>
        void ReloadCurrentLevel()
        {
            GamePad.SetVibration(CurrentPlayer.getPIndex(), 0.0f, 0.0f);
            GamePad.SetVibration(CurrentPlayer.getHIndex(), 0.0f, 0.0f);
            --levelIndex;
            challenges.SaveSonarCounter();
            LoadNextLevel();
            level.levelnumber = levelIndex;
        }

        /// <summary>
        /// Resets everything per level, including HUD, background, player, helper, entity lists,
        /// particle slots, tutorial text, fonts and timer, then parses the layout. Each line is one
        /// row, and every row must match the first line's length.
        /// </summary>
        private void LoadTiles(string path)
        {
            //Remove player and helper specifics so they don't come up in later levels.
            Hud = null;
            Hud = new HUD(levelIndex);
            Hud.ScreenWidth = screensize.X;
            Hud.LoadContent(content);

            background = null;
            background = new Background();
            background.Initialize(screensize / 2, content);

            player = null;
            // A fresh player and helper. The 'P' tile positions the player through LoadPlayerTile
            // by ref.
            player = new Player();

            helper = null;
            helper = new Helper();

            walls.Clear();
            hiddenwalls.Clear();
            traps.Clear();
            tempTraps.Clear();
            enemies.Clear();
            AdvEnemy.Clear();
            powerUps.Clear();

            // Each pooled system's remaining life is set to zero so no sonar or trail effect
            // carries into the new level.
            for (int i = 0; i < MAX_SYSTEMS; i++)
            {
                particleSystem[i].lifeRemaining = 0;
            }
            for (int i = 0; i < MAX_TRAILS; i++)
            {
                PlayerTrail[i].lifeRemaining = 0;
            }

            textposition.Clear();
            tutorialtext.Clear();

            tutorialFont = null;
            tutorialFont = content.Load<SpriteFont>("Game\\Font\\tutorial");

            challengeFont = null;
            challengeFont = content.Load<SpriteFont>("Game\\Font\\challenge");

            timer = 0;

            // Load the encoded layout text file for the level.
            int width;
            List<string> lines = new List<string>();
            using (StreamReader reader = new StreamReader(path))
            {
                // Read the text file.
                String line = reader.ReadLine();
                // The first line fixes the width. An empty file makes ReadLine return null, and
                // reading its Length then throws.
                width = line.Length;
                while (line != null)
                {
                    lines.Add(line);
                    if (line.Length != width)
                        throw new Exception(String.Format("The length of line {0} is different from all preceeding lines.", lines.Count));
                    line = reader.ReadLine();
                }
            }

            // Allocate the tile grid.
            level.Tiles = new Tile[width, lines.Count];

            // Loop over every tile position,
            for (int y = 0; y < level.Height; y++)
            {
                for (int x = 0; x < level.Width; x++)
                {
                    // to load each tile.
                    char tileType = lines[y][x];
                    // The grid is indexed [x, y], column first, while the text rows are indexed
                    // [y][x].
                    level.Tiles[x, y] = LoadTile(tileType, x, y);
                }
            }
        }

        /// <summary>
        /// Maps one layout character to a tile. '.' is passable with no texture. Other characters
        /// go to Level loaders that add the entity to the list passed by ref and return its tile,
        /// and any unlisted character throws with its position.
        /// </summary>
        private Tile LoadTile(char tileType, int x, int y)
        {
            switch (tileType)
            {
                case '.':
                    return new Tile(null, TileCollision.Passable); //Passable
                case 'P':
                    return level.LoadPlayerTile(x, y, ref player);
                case '#':
                    return level.LoadWall(x, y, ref walls);
                case '~':
                    return level.LoadHiddenWall(x, y, ref hiddenwalls);
                case 'X':
                    return level.LoadExitTile(x, y , ref exit);
                case '^':
                    return level.LoadPowerTile(x, y, ref powerUps, "DeathSonar_PowerUp");
                case '&':
                    return level.LoadPowerTile(x, y, ref powerUps, "SuperSonar_PowerUp");
                case '*':
                    return level.LoadPowerTile(x, y, ref powerUps, "FreezeSonar_PowerUp");
                case '(':
                    return level.LoadPowerTile(x, y, ref powerUps, "Speed_PowerUp");
                case ')':
                    return level.LoadPowerTile(x, y, ref powerUps, "Invunrability_PowerUp");
                case '1':
                    // Characters 1 to 6 are traps; 5 and 6 are the teleport entry and exit kinds.
                    return level.LoadTrapTile(x, y, ref traps, ref tempTraps, "Death_Trap");
                case '2':
                    return level.LoadTrapTile(x, y, ref traps, ref tempTraps, "Slow_Trap");
                case '3':
                    return level.LoadTrapTile(x, y, ref traps, ref tempTraps, "NoSonar_Trap");
                case '4':
                    return level.LoadTrapTile(x, y, ref traps, ref tempTraps, "Inverse_Trap");
                case '5':
                    return level.LoadTrapTile(x, y, ref traps, ref tempTraps, "Teleport_Trap");
                case '6':
                    return level.LoadTrapTile(x, y, ref traps, ref tempTraps, "Teleport_Trap_Exit");
                case 'A':
                    return level.LoadAdvEnemyTile(x, y, ref AdvEnemy, "RoamVertical_Enemy");
                case 'B':
                    return level.LoadAdvEnemyTile(x, y, ref AdvEnemy, "RoamHorizontal_Enemy");
                case 'C':
                    return level.LoadAdvEnemyTile(x, y, ref AdvEnemy, "Sleeping_Enemy");
                case 'D':
                    return level.LoadEnemyTile(x, y, ref enemies, "Sonar_Enemy");
                case 'E':
                    return level.LoadEnemyTile(x, y, ref enemies, "Slow_Enemy");
                case 'F':
                    return level.LoadEnemyTile(x, y, ref enemies, "Reaper_Enemy");
                default:
                    throw new NotSupportedException(String.Format("Unsupported tile type character '{0}' at position {1}, {2}.", tileType, x, y));
            }
        }

        /// <summary>
        /// Runs the tutorial or credits routine for the current index on every unpaused frame;
        /// other indexes get none.
        /// </summary>
        private void CheckLevel()
        {
            if (levelIndex == 0)
                Level0();
            if (levelIndex == 1)
                Level1();
            if (levelIndex == 2)
                Level2();
            if (levelIndex == 3)
                Level3();
            if (levelIndex == 4)
                Level4();
            if (levelIndex == 5)
                Level5();
            if (levelIndex == 6)
                Level6();
            if (levelIndex == 7)
                Level7();
            if (levelIndex == 8)
                Level8();
            if (levelIndex == 15)
                Level15();
            if (levelIndex == 16)
                Level16();
            if (levelIndex == 17)
                Level17();
            if (levelIndex == 20)
                Level20();
            if (levelIndex == 21)
                Level21();
            if (levelIndex == 22)
                Level22();
            if (levelIndex == 25)
                Level25();
            if (levelIndex == 26)
                Level26();
            if (levelIndex == 27)
                Level27();
            if (levelIndex == 30)
                Level30();
            if (levelIndex == 31)
                Level31();
            if (levelIndex == 32)
                Level32();
            if (levelIndex == 80)
                Level80();
        }

        /// <summary>
        /// Keeps the exit lit at full fade. Labels are appended in order, and the Count guards make
        /// each one appear exactly once.
        /// </summary>
        private void Level0()
        {
            exit.isLit = true;
            exit.fade = 255;
            // At 60 updates per second, timer passes 0.5 after 30 updates and 2 after 120.
            timer += 1.0f / 60.0f;

            if (timer < 0.5f && tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L01Welcome);
                textposition.Add(new Vector2(player.position.X + screensize.X / 4, player.position.Y - screensize.Y/4));
            }
            if (timer > 0.5f && tutorialtext.Count < 2)
            {
                tutorialtext.Add(Tutorial.L0HowtoMove);
                // Placed four units per character left of the player; a 30-character label sits
                // 120 left.
                textposition.Add(new Vector2(player.position.X - tutorialtext[1].Length * 4, player.position.Y + screensize.Y/4));
            }
            if (timer > 2 && tutorialtext.Count < 3)
            {
                tutorialtext.Add(Tutorial.L0HereIsExit);
                textposition.Add(new Vector2(exit.position.X - screensize.X / 4, exit.position.Y - exit.Height));
            }

            if (textposition.Count >= 2)
            {
                // Keeps label 1 between a quarter of the screen width and 20 short of the right
                // edge. With a 1280 width these are 320 and 1260. Clamping sets the latch, which
                // stops the label following the player until the player-based X passes back over a
                // bound.
                if (textposition[1].X < screensize.X / 4)
                {
                    textoffscreen = true;
                    textposition[1] = new Vector2(screensize.X / 4, textposition[1].Y);
                }
                else if (textposition[1].X > screensize.X / 4 && !textoffscreen)
                    textposition[1] = new Vector2(player.position.X - tutorialtext[1].Length * 4, textposition[1].Y);
                if (textposition[1].X > screensize.X - 20)
                {
                    textoffscreen = true;
                    textposition[1] = new Vector2(screensize.X - 20, textposition[1].Y);
                }
                else if (textposition[1].X < screensize.X - 20 && !textoffscreen)
                    textposition[1] = new Vector2(player.position.X - tutorialtext[1].Length * 4, textposition[1].Y);
                if (textoffscreen)
                {
                    if (player.position.X - tutorialtext[1].Length * 4 > screensize.X / 4)
                        textoffscreen = false;
                    if (player.position.X + tutorialtext[1].Length * 4 > screensize.X - 20)
                        textoffscreen = false;
                }
            }
        }

        /// <summary>
        /// Label 1 waits for the first sonar; label 2 needs exactly two labels and timer above 2.
        /// </summary>
        private void Level1()
        {
            timer += 1.0f / 60.0f;

            if (timer < 0.5f && tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L1HowtoUseSonar);
                textposition.Add(new Vector2(player.position.X,player.position.Y + player.Height));
            }
            if (player.sonar.alive && tutorialtext.Count < 2)
            {
                tutorialtext.Add(Tutorial.L1ExitFound);
                textposition.Add(new Vector2(exit.position.X - exit.Width, exit.position.Y + exit.Height));
            }
            if (timer > 2 && tutorialtext.Count == 2)
            {
                tutorialtext.Add(Tutorial.L1LightUpWalls);
                // Uses textposition[0], which exists because label 2 is only added at Count 2.
                textposition.Add(new Vector2(exit.position.X + screensize.X - (screensize.X / 5), textposition[0].Y));
            }
        }

        /// <summary>
        /// Forces all basic enemies lit. The three guards run in sequence, so all three labels are
        /// added on the first frame.
        /// </summary>
        private void Level2()
        {
            timer += 1.0f / 60.0f;
            foreach (BasicEnemy adversary in enemies)
                adversary.Lit = true;

            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L2Enemies);
                textposition.Add(new Vector2(player.position.X, player.position.Y - (player.Height * 3)));
            }
            if (tutorialtext.Count < 2)
            {
                tutorialtext.Add(Tutorial.L2Sybetro);
                textposition.Add(new Vector2(exit.position.X + screensize.X / 3, exit.position.Y - screensize.Y / 7));
            }
            if (tutorialtext.Count < 3)
            {
                tutorialtext.Add(Tutorial.L2SybetroMove);
                textposition.Add(new Vector2(exit.position.X + screensize.X / 3, exit.position.Y - screensize.Y / 9));
            }
        }

        /// <summary>
        /// Label 2 waits for a live sonar, and label 3 follows in the same frame because Count is
        /// checked right after.
        /// </summary>
        private void Level3()
        {
            timer += 1.0f / 60.0f;

            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L3DontMove);
                textposition.Add(new Vector2(player.position.X, player.position.Y - (player.Height * 3)));
            }
            if (player.sonar.alive && tutorialtext.Count < 2)
            {
                tutorialtext.Add(Tutorial.L3InvizSybetro);
                textposition.Add(new Vector2(exit.position.X, exit.position.Y - screensize.Y / 8));
            }
            if (tutorialtext.Count == 2)
            {
                tutorialtext.Add(Tutorial.L3DontRush);
                textposition.Add(new Vector2(exit.position.X + screensize.X / 3, textposition[0].Y));
            }
        }

        private void Level4()
        {
            timer += 1.0f / 60.0f;

            // Lights every trap but indexes 5 and 6, so level 4 must load at least seven traps or
            // indexing throws.
            foreach (Traps trap in traps)
                trap.isLit = true;
            traps[5].isLit = false;
            traps[6].isLit = false;

            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L4TheTraps);
                textposition.Add(new Vector2(player.position.X, player.position.Y - (player.Height * 3)));
            }

            // Once the player cannot fire, labels 2, 3 and 4 are added in one frame through the
            // chained Count checks.
            if (player.canfire == false && tutorialtext.Count < 2)
            {
                tutorialtext.Add(Tutorial.L4SonarStop);
                textposition.Add(new Vector2(exit.position.X, exit.position.Y - screensize.Y / 7));
            }

            if (tutorialtext.Count == 2)
            {
                tutorialtext.Add(Tutorial.L4EnemiesBeware);
                textposition.Add(new Vector2(exit.position.X, exit.position.Y - screensize.Y / 9));
            }

            if (tutorialtext.Count == 3)
            {
                tutorialtext.Add(Tutorial.L4InvizTraps);
                textposition.Add(new Vector2(exit.position.X + screensize.X / 2 + exit.Width / 2f, exit.position.Y + exit.Height * 1.5f));
            }          
        }

        private void Level5()
        {
            timer += 1.0f / 60.0f;

            // Requires at least one power-up in level 5; label 2 appears once that first power-up
            // is no longer alive.
            powerUps[0].isLit = true;

            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L5PowerUP);
                textposition.Add(new Vector2(player.position.X, player.position.Y - (player.Height * 3)));
            }

            if (!powerUps[0].alive && tutorialtext.Count < 2)
            {
                tutorialtext.Add(Tutorial.L5SuperSonar);
                textposition.Add(new Vector2(textposition[0].X, textposition[0].Y + screensize.Y / 3));
            }

            if (tutorialtext.Count == 2)
            {
                tutorialtext.Add(Tutorial.L5BigLevel);
                textposition.Add(new Vector2(exit.position.X, exit.position.Y - screensize.Y / 8));
            }

        }

        private void Level6()
        {
            timer += 1.0f / 60.0f;
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L6TryIt);
                textposition.Add(new Vector2(player.position.X, player.position.Y - (player.Height * 2)));
            }
        }

        private void Level7()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L7SecretPath);
                // X is the player's X multiplied by 8, not offset.
                textposition.Add(new Vector2(player.position.X * 8, player.position.Y + player.Height * 8));
            }
        }

        private void Level8()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L8ThisWall);
                textposition.Add(new Vector2(exit.position.X - exit.Width * 6.5f, exit.position.Y - exit.Height / 4f));
            }
        }

        private void Level15()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L15PressY);
                textposition.Add(new Vector2(player.position.X + player.Width, player.position.Y - (player.Height * 3.2f)));
            }
            // Label 2 appears once the inverse effect is on and then uses the same edge clamping
            // as level 0.
            if (player.inverse == true && tutorialtext.Count < 2)
            {
                tutorialtext.Add(Tutorial.L15Invert);
                textposition.Add(new Vector2(player.position.X, textposition[0].Y * 2.5f));
            }

            if (textposition.Count >= 2)
            {
                if (textposition[1].X < screensize.X / 4)
                {
                    textoffscreen = true;
                    textposition[1] = new Vector2(screensize.X / 4, textposition[1].Y);
                }
                else if (textposition[1].X > screensize.X / 4 && !textoffscreen)
                    textposition[1] = new Vector2(player.position.X - tutorialtext[1].Length * 4, textposition[1].Y);
                if (textposition[1].X > screensize.X - 20)
                {
                    textoffscreen = true;
                    textposition[1] = new Vector2(screensize.X - 20, textposition[1].Y);
                }
                else if (textposition[1].X < screensize.X - 20 && !textoffscreen)
                    textposition[1] = new Vector2(player.position.X - tutorialtext[1].Length * 4, textposition[1].Y);
                if (textoffscreen)
                {
                    if (player.position.X - tutorialtext[1].Length * 4 > screensize.X / 4)
                        textoffscreen = false;
                    if (player.position.X + tutorialtext[1].Length * 4 > screensize.X - 20)
                        textoffscreen = false;
                }
            }
        }

        private void Level16()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L16SpeedUP);
                textposition.Add(new Vector2(player.position.X + player.Width, player.position.Y + (player.Height)));
            }
        }

        private void Level17()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L17SleepinEnemy);
                textposition.Add(new Vector2(player.position.X - (player.Width*2), player.position.Y - (player.Height * 3.2f)));
            }
            if (player.sonar.alive && tutorialtext.Count < 2)
            {
                tutorialtext.Add(Tutorial.L17FollowSonar);
                textposition.Add(new Vector2(textposition[0].X - (player.Width*2), player.position.Y + (player.Height * 1.5f)));
            }
        }

        private void Level20()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L20PressX);
                textposition.Add(new Vector2(player.position.X + (player.Width * 4), player.position.Y - (player.Height * 1.8f)));
            }
            // Label 2 appears once the horizontal speed drops below 4, clamped as in level 0.
            if (player.speed.X < 4 && tutorialtext.Count < 2)
            {
                tutorialtext.Add(Tutorial.L20Slow);
                textposition.Add(new Vector2(player.position.X, textposition[0].Y * 2.5f));
            }
            if (textposition.Count >= 2)
            {
                if (textposition[1].X < screensize.X / 4)
                {
                    textoffscreen = true;
                    textposition[1] = new Vector2(screensize.X / 4, textposition[1].Y);
                }
                else if (textposition[1].X > screensize.X / 4 && !textoffscreen)
                    textposition[1] = new Vector2(player.position.X - tutorialtext[1].Length * 4, textposition[1].Y);
                if (textposition[1].X > screensize.X - 20)
                {
                    textoffscreen = true;
                    textposition[1] = new Vector2(screensize.X - 20, textposition[1].Y);
                }
                else if (textposition[1].X < screensize.X - 20 && !textoffscreen)
                    textposition[1] = new Vector2(player.position.X - tutorialtext[1].Length * 4, textposition[1].Y);
                if (textoffscreen)
                {
                    if (player.position.X - tutorialtext[1].Length * 4 > screensize.X / 4)
                        textoffscreen = false;
                    if (player.position.X + tutorialtext[1].Length * 4 > screensize.X - 20)
                        textoffscreen = false;
                }
            }
        }

        private void Level21()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L21FreezeEnemy);
                textposition.Add(new Vector2(player.position.X + (player.Width * 4), player.position.Y + (player.Height * 2.5f)));
            }
        }

        private void Level22()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L22FreezePowerUp);
                textposition.Add(new Vector2(player.position.X + (player.Width * 4), player.position.Y + (player.Height)));
            }
        }

        private void Level25()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L25PressA);
                textposition.Add(new Vector2(player.position.X + player.Width, player.position.Y - (player.Height * 1.7f)));
            }

            // Any horizontal left-stick input adds label 2 below label 0.
            if (gamePadState_p1.ThumbSticks.Left.X != 0 && tutorialtext.Count < 2)
            {
                tutorialtext.Add(Tutorial.L25Teleport);
                textposition.Add(new Vector2(player.position.X, textposition[0].Y + player.Height * 4));
            }

            if (textposition.Count >= 2)
            {
                // When the player is more than two heights below label 2, it is moved down to 4.2
                // times label 0's Y.
                if (player.position.Y > textposition[1].Y + player.Height * 2)
                {
                    textposition[1] = new Vector2(textposition[1].X, textposition[0].Y * 4.2f);
                }
                if (textposition[1].X < screensize.X / 4)
                {
                    textoffscreen = true;
                    textposition[1] = new Vector2(screensize.X / 4, textposition[1].Y);
                }
                else if (textposition[1].X > screensize.X / 4 && !textoffscreen)
                    textposition[1] = new Vector2(player.position.X - tutorialtext[1].Length * 4, textposition[1].Y);
                // The right bound here is 1.5 screen widths minus 100, wider than in the earlier
                // levels.
                if (textposition[1].X > screensize.X * 1.5f - 100)
                {
                    textoffscreen = true;
                    textposition[1] = new Vector2(screensize.X * 1.5f - 100, textposition[1].Y);
                }
                else if (textposition[1].X < screensize.X * 1.5f - 100 && !textoffscreen)
                    textposition[1] = new Vector2(player.position.X - tutorialtext[1].Length * 4, textposition[1].Y);
                if (textoffscreen)
                {
                    if (player.position.X - tutorialtext[1].Length * 4 > screensize.X / 4)
                        textoffscreen = false;
                    if (player.position.X + tutorialtext[1].Length * 4 > screensize.X * 1.5f - 100)
                        textoffscreen = false;
                }
            }
        }

        private void Level26()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L26Invunerablity);
                textposition.Add(new Vector2(player.position.X + player.Width, player.position.Y + (player.Height * 2)));
            }
        }

        private void Level27()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L27SonarEnemy);
                textposition.Add(new Vector2(player.position.X + player.Width * 6, player.position.Y + (player.Height * 2.2f)));
            }
        }

        private void Level30()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L30PressB);
                textposition.Add(new Vector2(player.position.X + player.Width * 5, player.position.Y - (player.Height * 1.6f)));
            }

            // Stick movement adds label 2. It then follows the player's X with no character
            // offset, clamped to a quarter of the width on the left and 1.5 widths minus 20 on the
            // right.
            if (gamePadState_p1.ThumbSticks.Left.X != 0 && tutorialtext.Count < 2)
            {
                tutorialtext.Add(Tutorial.L30KillTrap);
                textposition.Add(new Vector2(player.position.X, textposition[0].Y + player.Height * 5.3f));
            }

            if (textposition.Count >= 2)
            {
                if (textposition[1].X < screensize.X / 4)
                {
                    textoffscreen = true;
                    textposition[1] = new Vector2(screensize.X / 4, textposition[1].Y);
                }
                else if (textposition[1].X > screensize.X / 4 && !textoffscreen)
                    textposition[1] = new Vector2(player.position.X, textposition[1].Y);
                if (textposition[1].X > screensize.X * 1.5f - 20)
                {
                    textoffscreen = true;
                    textposition[1] = new Vector2(screensize.X * 1.5f - 20, textposition[1].Y);
                }
                else if (textposition[1].X < screensize.X - 20 && !textoffscreen)
                    textposition[1] = new Vector2(player.position.X, textposition[1].Y);
                if (textoffscreen)
                {
                    if (player.position.X > screensize.X / 4)
                        textoffscreen = false;
                    if (player.position.X > screensize.X * 1.5f - 20)
                        textoffscreen = false;
                }
            }
        }

        private void Level31()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L31Reaper);
                textposition.Add(new Vector2(player.position.X + player.Width / 2f, player.position.Y + (player.Height * 2)));
            }
        }

        private void Level32()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Tutorial.L32KillSonar);
                textposition.Add(new Vector2(player.position.X - player.Width / 2f, player.position.Y + (player.Height * 2.2f)));
            }
        }

        /// <summary>
        /// On the final level, four credit labels are added on the first frame, at 5, 10, 15 and 20
        /// player widths right of the player. Stick movement then adds a fifth label, which is
        /// clamped between a quarter of the width and three widths minus 20.
        /// </summary>
        private void Level80()
        {
            if (tutorialtext.Count < 1)
            {
                tutorialtext.Add(Credits.Developed);
                textposition.Add(new Vector2(player.position.X + player.Width * 5, player.position.Y - (player.Height * 1.6f)));
            }

            if (tutorialtext.Count < 2)
            {
                tutorialtext.Add(Credits.Dale);
                textposition.Add(new Vector2(player.position.X + player.Width * 10, player.position.Y - (player.Height * 1.6f)));
            }

            if (tutorialtext.Count < 3)
            {
                tutorialtext.Add(Credits.Rob);
                textposition.Add(new Vector2(player.position.X + player.Width * 15, player.position.Y - (player.Height * 1.6f)));
            }

            if (tutorialtext.Count < 4)
            {
                tutorialtext.Add(Credits.Ralletra);
                textposition.Add(new Vector2(player.position.X + player.Width * 20, player.position.Y - (player.Height * 1.6f)));
            }

            if (gamePadState_p1.ThumbSticks.Left.X != 0 && tutorialtext.Count < 5)
            {
                tutorialtext.Add(Tutorial.L80Congradulations);
                textposition.Add(new Vector2(player.position.X, textposition[0].Y + player.Height * 5.3f));
            }

            if (textposition.Count >= 5)
            {
                if (textposition[4].X < screensize.X / 4)
                {
                    textoffscreen = true;
                    textposition[4] = new Vector2(screensize.X / 4, textposition[4].Y);
                }
                else if (textposition[4].X > screensize.X / 4 && !textoffscreen)
                    textposition[4] = new Vector2(player.position.X, textposition[4].Y);
                if (textposition[4].X > screensize.X * 3 - 20)
                {
                    textoffscreen = true;
                    textposition[4] = new Vector2(screensize.X * 3 - 20, textposition[4].Y);
                }
                else if (textposition[4].X < screensize.X - 20 && !textoffscreen)
                    textposition[4] = new Vector2(player.position.X, textposition[4].Y);
                if (textoffscreen)
                {
                    if (player.position.X > screensize.X / 4)
                        textoffscreen = false;
                    if (player.position.X > screensize.X * 3 - 20)
                        textoffscreen = false;
                }
            }
        }
    }
}

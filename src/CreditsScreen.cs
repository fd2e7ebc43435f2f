/*
 * Plays a scrolling credits sequence. Five text lines start below the viewport and rise 0.8 pixels
 * per update, while one avatar at a time fades in and out at a fixed spot on the left. LoadContent
 * must run first to fill the parallel per-credit arrays for avatar, name, position and scale.
 * Update advances the scroll and steps a fade state machine held in fade and isLit. It also
 * unlocks a challenge once the last avatar has faded out, and returns to the main menu when the
 * last line leaves the top or B is pressed. Draw renders from the same state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SYBETRO.CreditsStrings;

namespace SYBETRO
{
    class CreditsScreen : GameScreen
    {

        /// <summary>
        /// Length of every per-credit array; LoadContent fills entries 0 to 4, and currentAvatar
        /// never goes past MAX_CREDITS - 1.
        /// </summary>
        const int MAX_CREDITS = 5;
        private ContentManager content;
        private SpriteFont gameFont;
        private SpriteBatch spriteBatch;
        private Texture2D backgroundTexture;

        private Texture2D[] Avatar = new Texture2D[MAX_CREDITS];
        private string[] creditsName = new string[MAX_CREDITS];
        private Vector2[] creditPos = new Vector2[MAX_CREDITS];
        private Vector2 AvatarPos = new Vector2();
        private Vector2 currentCredit;
        /// <summary>
        /// Alpha of the current avatar. As a byte it climbs by 1 to exactly 255 and drops by 5 to
        /// exactly 0, because 255 is a multiple of 5.
        /// </summary>
        private byte fade;
        private bool isLit = true;
        private float[] scale = new float[MAX_CREDITS];
        /// <summary>
        /// Index of the credit whose avatar is shown; it only moves forward.
        /// </summary>
        private int currentAvatar;

        private GamePadState gamePadState;
        /// <summary>
        /// Pad state from the previous Update, so that B acts once per press rather than on every
        /// frame it is held.
        /// </summary>
        private GamePadState previousState;
        private Challenges challenges;

        /// <summary>
        /// Makes the end-of-credits exit in Update run only once.
        /// </summary>
        private bool creditsover;

        public CreditsScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // A ContentManager owned by this screen, so UnloadContent releases only what this
            // screen loaded.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            Viewport ViewPort = ScreenManager.GraphicsDevice.Viewport;

            gameFont = content.Load<SpriteFont>(@"Game\Font\tutorial");
            backgroundTexture = content.Load<Texture2D>("Menu/background");

            gamePadState = GamePad.GetState(CurrentPlayer.getPIndex());


            spriteBatch = ScreenManager.SpriteBatch;

            // Avatar centre point: one fifth across the screen and halfway down.
            AvatarPos = new Vector2(ViewPort.Width / 5, ViewPort.Height / 2);

            Avatar[0] = content.Load<Texture2D>("Game/Enemy/Enemy");
            Avatar[1] = content.Load<Texture2D>("Menu/Credits/alex");
            Avatar[2] = content.Load<Texture2D>("Menu/Credits/jordan");
            Avatar[3] = content.Load<Texture2D>("Menu/Credits/casey");
            Avatar[4] = content.Load<Texture2D>("Game/Enemy/Enemy");

            // Lines start at the bottom edge, half a viewport apart. With a 720-pixel viewport
            // they sit at 720, 1080, 1440, 1800 and 2160, so each reaches the midline 450 updates
            // after the one before.
            creditPos[0] = new Vector2((ViewPort.Width / 3), ViewPort.Height);
            creditsName[0] = Credits.Developed;

            creditPos[1] = new Vector2((ViewPort.Width / 3), ViewPort.Height + (ViewPort.Height / 2));
            creditsName[1] = Credits.Dale;

            creditPos[2] = new Vector2((ViewPort.Width / 3), ViewPort.Height + (ViewPort.Height));
            creditsName[2] = Credits.Rob;

            creditPos[3] = new Vector2((ViewPort.Width / 3), ViewPort.Height + (ViewPort.Height * 1.5f));
            creditsName[3] = Credits.Shane;

            creditPos[4] = new Vector2((ViewPort.Width / 3), ViewPort.Height + (ViewPort.Height * 2));
            creditsName[4] = Credits.Thanks;

            currentCredit = creditPos[0];

            challenges = new Challenges();

            for (int i = 0; i < MAX_CREDITS; i++)
            {
                scale[i] = 1.0f;
            }

            // The first and last avatars draw at half size and the rest at full size.
            scale[0] = 0.5f;
            scale[4] = 0.5f;
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            gamePadState = GamePad.GetState(CurrentPlayer.getPIndex());

            challenges.Update();

            if (gamePadState.Buttons.B == ButtonState.Pressed && previousState.Buttons.B == ButtonState.Released)
            {
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
            }

            previousState = gamePadState;

            for (int i = 0; i < MAX_CREDITS; i++)
            {
                // All lines scroll together, including those already off the top.
                creditPos[i].Y -= 0.8f;
            }

            if (isLit)
            {
                // A full fade-in takes 255 updates.
                if (fade < 255)
                    fade += 1;

                // Fade-out starts only when the current credit's line has risen above the avatar
                // and the fade-in has finished, whichever comes later.
                if (creditPos[currentAvatar].Y < AvatarPos.Y)
                {
                    if (fade >= 255)
                        isLit = false;

                }
            }

            if (!isLit)
            {
                if (fade > 0)
                    fade -= 5;
                // After 51 updates of fading out, the next avatar starts fading in. For the last
                // avatar this branch is skipped, so isLit stays false and fade rests at 0.
                if (fade <= 0 && currentAvatar < MAX_CREDITS - 1)
                {
                    if (currentAvatar < MAX_CREDITS - 1)
                        currentAvatar += 1;
                    isLit = true;
                }
            }

            //see the end boss!
            if (currentAvatar == 4 && fade == 0 && creditPos[currentAvatar].Y < AvatarPos.Y)
            {
                // This holds on every update once the last avatar has faded and its line is above
                // the midline, so Unlock(8) is called repeatedly.
                challenges.Unlock(8);
            }

            // The sequence ends once the last line is more than 20 pixels above the top edge.
            if (currentAvatar == 4 && creditPos[currentAvatar].Y < -20 && !creditsover)
            {
                ExitScreen();
                creditsover = true;

                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport ViewPort = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, ViewPort.Width, ViewPort.Height);

            // NonPremultiplied blending lets the plain alpha in the colours below act as straight
            // transparency.
            spriteBatch.Begin(blendState: BlendState.NonPremultiplied);

            // The background is stretched to the viewport at alpha 100 of 255, so it shows dimmed.
            spriteBatch.Draw(backgroundTexture, fullscreen, new Color(255, 255, 255, 100));

            spriteBatch.Draw(Avatar[currentAvatar], AvatarPos, null, new Color(255, 255, 255, (int)fade), 0, new Vector2(Avatar[currentAvatar].Width / 2, Avatar[currentAvatar].Height / 2), scale[currentAvatar], SpriteEffects.None, 0);
            //credits list
            for (int i = 0; i < MAX_CREDITS; i++)
            {
                // All five lines are drawn at 0.7 text scale, even those off screen.
                spriteBatch.DrawString(gameFont, creditsName[i], creditPos[i], Color.White, 0.0f, Vector2.Zero, 0.7f, SpriteEffects.None, 0.0f);
            }

            challenges.Draw(spriteBatch, gameFont, new Vector2(ViewPort.Width, ViewPort.Height), new Vector2(0, 0));

            spriteBatch.End();

            base.Draw(gameTime);
        }

        public override void HandleInput(InputState input)
        {
            // Gamepad input is read directly in Update; this override only rejects a null
            // argument.
            if (input == null)
                throw new ArgumentNullException("input");

        }
    }
}

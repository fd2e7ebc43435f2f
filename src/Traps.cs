/*
 * A trap in a puzzle level whose behaviour comes from one of six type names mapped to the numbers
 * 1 to 6. Each Update runs the check for its type against the player and helper, lights the trap
 * when either comes within Width or a matching sonar reaches it, and moves the alpha up while lit
 * and back down afterwards. Effects on the player apply within half the width. Teleport pairs rely
 * on static fields shared by all traps, so construction order matters. An exit (type 6) sends the
 * player to the first entry (type 5) of the latest run of entries built before it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace SYBETRO
{
    class Traps
    {
        /// <summary>
        /// Type of the most recently constructed trap. It lets a run of consecutive entry traps
        /// keep the first one's position as StartPos.
        /// </summary>
        static int LastTrapType = 0;
        private float Scale;
        private bool Alive;
        public bool isLit;
        public Vector2 position;
        public int Current_Trap;
        private Texture2D Trap_Texture;
        public float Width;
        public float Height;
        public Color Trap_Colour;
        private Color Trap_FadeColour;		
        public byte fade;
        ContentManager content;
        public Puzzle puzzle;
        /// <summary>
        /// Shared by every instance; each exit copies StartPos into its own TelePos when it is
        /// built, so later entries do not move earlier exits.
        /// </summary>
        static Vector2 StartPos;
        static Vector2 EndPos;
        Vector2 TelePos;
        public Boolean collision;
        private Dictionary<string, int> Trap_Type = new Dictionary<string, int>();
        private static readonly Color[] explosionColors =
{
    Color.White, Color.Transparent, Color.SteelBlue, Color.Snow, Color.SlateGray, Color.Gray
};

        public Traps(ContentManager tempContent, Vector2 Inital_Position, string trapType, Puzzle puzzle)
        {
            Trap_Type.Add("Death_Trap", 1);
            Trap_Type.Add("Slow_Trap", 2);
            Trap_Type.Add("NoSonar_Trap", 3);
            Trap_Type.Add("Inverse_Trap", 4);
            Trap_Type.Add("Teleport_Trap", 5);
            Trap_Type.Add("Teleport_Trap_Exit", 6);
            // An unknown name leaves Current_Trap at 0, which matches none of the type checks in
            // Update.
            Trap_Type.TryGetValue(trapType, out Current_Trap);
            content = tempContent;
            position = Inital_Position;
            this.puzzle = puzzle;
            // The texture must be loaded before Width and Height are read. For example, a
            // 100-pixel texture at scale 0.4 gives Width 40: the trap lights within 40 and acts
            // within 20.
            LoadContent();
            TrapSetUp(Inital_Position);
            Scale = 0.4f;
            Width = Trap_Texture.Width;
            Height = Trap_Texture.Height;
            Width = Width * Scale;
            Height = Height * Scale;
            Alive = true;
            isLit = false;
            // Starts fully transparent, so the trap is invisible until something lights it.
            fade = 0;
        }

        private void LoadContent()
        {
            Trap_Texture = content.Load<Texture2D>("Game/Objects/Trap");
        }

        public void Update(ref Player player, ref Helper helper, ref List<Traps> traps)
        {
            if (Alive)
            {
                if (Current_Trap == 1)
                {
                    CheckCollisionDeath(player, helper);
                }

                else if (Current_Trap == 2)
                {
                    CheckCollisionSlow(player, traps, helper);
                }
                else if (Current_Trap == 3)
                {
                    CheckCollisionNoSonar(player, helper);
                }
                else if (Current_Trap == 4)
                {
                    CheckCollisionInverse(player, helper);
                }
                else if (Current_Trap == 5)
                {
                    CheckCollisionTeleportLight(player, helper);
                }
                else if (Current_Trap == 6)
                {
                    CheckCollisionTeleport(player, helper);
                }

                // Sonar checks run for every trap type; the helper's sonar is tested only while
                // the helper is alive.
                SonarCollision(player.sonar);
                if (helper.alive)
                {
                    SonarCollision(helper.sonar);
                }
                // Uses fade before this update's change.
                Trap_FadeColour = new Color(Trap_Colour.R, Trap_Colour.G, Trap_Colour.B, fade);
                if (isLit == true)
                {
                    // Steps of 5 take fade from 0 to 255 in 51 updates without byte overflow. At
                    // 255, isLit is cleared without changing fade, so a trap lit again on each
                    // update holds at full alpha.
                    if (fade < 255)
                    {
                        fade += 5;
                    }

                    if (fade >= 255)
                    {
                        isLit = false;
                    }
                }
                else if (isLit == false && fade != 0)
                {
                     // Values stay multiples of 5, so this stops exactly at 0.
                     fade -= 5;

                }
            }
        }



        private void TrapSetUp(Vector2 Inital_Position)
        {
            if (Current_Trap == 1)
            {
                Trap_Colour = Color.Red;
                LastTrapType = 1;
            }
            else if (Current_Trap == 2)
            {
                Trap_Colour = Color.CornflowerBlue;
                LastTrapType = 2;
            }
            else if (Current_Trap == 3)
            {
                Trap_Colour = Color.White;
                LastTrapType = 3;
            }
            else if (Current_Trap == 4)
            {
                Trap_Colour = Color.Gold;
                LastTrapType = 4;
            }
            else if (Current_Trap == 5)
            {
                Trap_Colour = Color.LawnGreen;
                if (LastTrapType != 5)
                {
                    StartPos = Inital_Position;
                }
                LastTrapType = 5;
            }
            else if (Current_Trap == 6)
            {
                Trap_Colour = Color.LawnGreen;
                EndPos = Inital_Position;
                TelePos = StartPos;
                LastTrapType = 6;
            }
        }

        /// <summary>
        /// A player within half the width dies unless invulnerable, and an explosion is placed in
        /// the first inactive particle slot; if no slot is free, no explosion appears.
        /// </summary>
        private void CheckCollisionDeath(Player player, Helper helper)
        {
            double distancePlayer = Vector2.Distance(position, player.position);
            double distanceHelper = Vector2.Distance(position, helper.position);
           
           
            if (distancePlayer < Width || distanceHelper < Width)
            {
                isLit = true;
            }

            if (!player.invunerable)
            {

                if (distancePlayer < Width / 2)
                {
                    player.alive = false;
                    for (int i = 0; i < puzzle.particleSystem.Length; i++)
                    {
                        if (!(puzzle.particleSystem[i].IsActive))
                        {
                            puzzle.particleSystem[i] = new ParticleSystem(player.position, Vector2.Zero, 32, 32.0f, 128.0f, 3.0f, 0.3f, explosionColors);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inside the trap, the player's speed is set to (2, -2) and collision is flagged.
        /// Otherwise the trap scans the traps list up to but not including its last entry, and any
        /// flagged trap keeps the slow speed; with no flag, speed is (4, -4). While the player is
        /// invulnerable, collision keeps its previous value.
        /// </summary>
        private void CheckCollisionSlow(Player player, List<Traps> traps, Helper helper)
        {

            double distancePlayer = Vector2.Distance(position, player.position);
            double distanceHelper = Vector2.Distance(position, helper.position);
           
           
            if (distancePlayer < Width || distanceHelper < Width)
            {
                isLit = true;
            }

            if (!player.invunerable)
            {
                if (distancePlayer < Width / 2)
                {
                    player.speed = new Vector2(2, -2);
                    collision = true;
                    return;
                }
                else
                {
                    collision = false;
                }
            }
            for (int i = 0; i < traps.Count - 1;i++ )
            {
                if (traps[i].collision == true)
                {
                    player.speed = new Vector2(2, -2);
                    return;
                }
            }
            player.speed = new Vector2(4, -4);
        }

        /// <summary>
        /// Sets canfire to false; nothing here sets it back.
        /// </summary>
        private void CheckCollisionNoSonar(Player player, Helper helper)
        {
            double distancePlayer = Vector2.Distance(position, player.position);
            double distanceHelper = Vector2.Distance(position, helper.position);

          
            if (distancePlayer < Width || distanceHelper < Width)
            {
                isLit = true;
            }


            if (!player.invunerable)
            {

                if (distancePlayer < Width / 2)
                {
                    player.canfire = false;
                }
            }
               
        }

        /// <summary>
        /// Sets inverse to true; nothing here clears it.
        /// </summary>
        private void CheckCollisionInverse(Player player, Helper helper)
        {
            double distancePlayer = Vector2.Distance(position, player.position);
            double distanceHelper = Vector2.Distance(position, helper.position);

           
            if (distancePlayer < Width || distanceHelper < Width)
            {
                isLit = true;
            }

            if (!player.invunerable)
            {
                if (distancePlayer < Width / 2)
                {
                    player.inverse = true;
                }
            }
           
        }

        /// <summary>
        /// Used by type 6. A player within half the width is moved to TelePos and marked as
        /// teleported, without the invulnerability check the other traps make.
        /// </summary>
        private void CheckCollisionTeleport(Player player, Helper helper)
        {

            double distancePlayer = Vector2.Distance(position, player.position);
            double distanceHelper = Vector2.Distance(position, helper.position);

          
            if (distancePlayer < Width || distanceHelper < Width)
            {
                 isLit = true;
            }
            

            if (distancePlayer < Width / 2)
            {
                player.position = TelePos;
                player.hitTeleporter = true;
            }
        }
        /// <summary>
        /// Used by type 5, which only lights up and has no effect on the player.
        /// </summary>
        private void CheckCollisionTeleportLight(Player player, Helper helper)
        {

            double distancePlayer = Vector2.Distance(position, player.position);
            double distanceHelper = Vector2.Distance(position, helper.position);

            if (distancePlayer < Width || distanceHelper < Width)
            {
                isLit = true;
            }
        }

        private void SonarCollision(Sonar sonar)
        {

            // Since && binds tighter than ||, a live sonar counts if it matches the trap colour or
            // is a power-up. The trap lights when that sonar's radius reaches half the trap's
            // width.
            if (sonar.alive && sonar.sonar_Colour == Trap_Colour || sonar.alive && sonar.powerUp)
            {
                double distance = Vector2.Distance(position, sonar.position);
                double Combined_Radius = Width / 2 + sonar.radius;
                if (distance < Combined_Radius)
                {
                    isLit = true;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Always drawn, at depth 0.4; visibility comes only from the fade alpha.
            spriteBatch.Draw(Trap_Texture, position, null, Trap_FadeColour, 0f, new Vector2(Trap_Texture.Width / 2, Trap_Texture.Height / 2), Scale, SpriteEffects.None, 0.4f);
        }

    }

}

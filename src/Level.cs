#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// Builds level objects from grid coordinates. Each Load method adds an object to a list the
    /// caller supplies and returns the Tile stored in the grid.
    /// </summary>
    class Level
    {
        // Physical structure of the level.
        private Tile[,] tiles;

        //Used when loading trap tiles to check and ensure that a static and teleport trap combo works when generating or unpacking a level.
        private bool There_Is_A_Start = false;
        private bool There_Is_A_Exit = false;
        private bool First_Start_Delt = false;

        #region Properties
        public Tile[,] Tiles
        {
            get { return tiles; }
            set { tiles = value; }
        } 

        public ContentManager Content
        {
            get { return content; }
        }

        /// <summary>
        /// Width is the first array dimension (x) and Height the second (y), so tiles is indexed
        /// [x, y].
        /// </summary>
        public int Width
        {
            get { return tiles.GetLength(0); }
        }

        public int Height
        {
            get { return tiles.GetLength(1); }
        }

        #endregion
        private ContentManager content;
        private Puzzle puzzle;
        /// <summary>
        /// (-1, -1) means no exit yet. Real tile centers are never negative, so they cannot collide
        /// with it.
        /// </summary>
        private static readonly Point InvalidPosition = new Point(-1, -1);
        private Point exit = InvalidPosition;
        public int levelnumber;
        public Level(ContentManager tempContent, string path, Puzzle puzzle)
        {
            content = tempContent;
            this.puzzle = puzzle;
        }

        /// <summary>
        /// Disposes all services used by this class.
        /// </summary>
        public void Dispose()
        {
            content.Unload();
        }

        #region Tiles


        /// <summary>
        /// This will create the player in the world
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Tile LoadPlayerTile(int x, int y, ref Player player)
        {
            // Objects sit at the tile's pixel center. Tile (2, 3) gives (128 + 32, 192 + 32) =
            // (160, 224).
            Point tilePos = GetBounds(x, y).Center;
            player.Initialize(this, new Vector2(tilePos.X, tilePos.Y), ref puzzle);
            return new Tile(null, TileCollision.Passable);
        }

        /// <summary>
        /// this will create a wall tile in the world
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Tile LoadWall(int x, int y, ref List<Wall> walls)
        {
            Point tilePos = GetBounds(x, y).Center;
            walls.Add(new Wall(content, new Vector2(tilePos.X, tilePos.Y), ref puzzle));
            // Walls are the only Impassable tiles built here. Hidden walls, traps, power-ups and
            // enemies all return Passable tiles.
            return new Tile(null, TileCollision.Impassable);
        }

        public Tile LoadHiddenWall(int x, int y, ref List<HiddenWall> hiddenwalls)
        {
            Point tilePos = GetBounds(x, y).Center;
            hiddenwalls.Add(new HiddenWall(content, new Vector2(tilePos.X, tilePos.Y)));
            return new Tile(null, TileCollision.Passable);
        }

        /// <summary>
        /// This will initialize the exit in the exit class
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Tile LoadExitTile(int x, int y, ref Exit exitObj)
        {
            // A second exit tile throws. Once set, exit is never cleared for the life of this
            // Level.
            if (exit != InvalidPosition)
                throw new NotSupportedException("A level may only have one exit.");

            exit = GetBounds(x, y).Center;//CENTER OF THE EXIT SQUARE
            exitObj.Initialize(content, new Vector2(exit.X, exit.Y));

            return new Tile(null, TileCollision.Passable);
        }

        /// <summary>
        /// This will create a power up
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Tile LoadPowerTile(int x, int y, ref List<PowerUp> powerups, string powerType)
        {
            Point tilePos = GetBounds(x, y).Center;
            powerups.Add(new PowerUp(content, new Vector2(tilePos.X, tilePos.Y), powerType));
            return new Tile(null, TileCollision.Passable);
        }

        /// <summary>
        /// This allows for the hard defintion of a teleport trap, static trap and what to do when they both occur in one map tile.
        /// 
        /// To do this we check for when each combination is possible and act accordingly.
        /// </summary>
        /// <param name="x">Grid position x</param>
        /// <param name="y">Grid position y</param>
        /// <param name="traps">Traps list</param>
        /// <param name="tempTraps">Temp traps lists for when combinations occur</param>
        /// <param name="trapType">The trap type</param>
        /// <returns></returns>
        public Tile LoadTrapTile(int x, int y, ref List<Traps> traps, ref List<Traps> tempTraps, string trapType)
        {
            Point tilePos = GetBounds(x, y).Center;
            //SETTING THE TEMP EXIT TRAP
            if (trapType == ("Teleport_Trap_Exit") && !There_Is_A_Start && !There_Is_A_Exit)
            {
                tempTraps.Add(new Traps(content, new Vector2(tilePos.X, tilePos.Y), trapType, puzzle));
                There_Is_A_Exit = true;
            }

            //DELIVERING THE TEMP EXIT TRAP TO A STARTING SPOT
            else if (trapType == ("Teleport_Trap_Exit") && There_Is_A_Start && !There_Is_A_Exit)
            {
                // IF the temp trap is empty the zeroth item in the array will return an error
                //the list will be empty if you have a start before and exit area on the map.
                if (tempTraps.Count == 0)
                {
                    There_Is_A_Start = false;

                    traps.Add(new Traps(content, new Vector2(tilePos.X, tilePos.Y), trapType, puzzle));
                }

                //Normal behaviour is setting up an exit
                else if (tempTraps.Count != 0 && First_Start_Delt)
                {
                    // The held second start is written back to traps, followed by this exit, and
                    // then all pairing state resets.
                    traps.Add(new Traps(content, new Vector2(tempTraps[0].position.X, tempTraps[0].position.Y), "Teleport_Trap", puzzle));
                    traps.Add(new Traps(content, new Vector2(tilePos.X, tilePos.Y), trapType, puzzle));
                    tempTraps.Clear();
                    First_Start_Delt = false;//use this to see if we need to add another trap (valid combo)
                    There_Is_A_Start = false;
                    There_Is_A_Exit = false;
                }
                //abnormalish behaviour is setting an exit after another exit.
                else if (tempTraps.Count != 0 && !First_Start_Delt)
                {
                    // This is the first exit after two starts, so it goes in directly. The flag
                    // makes the next exit release the held start.
                    traps.Add(new Traps(content, new Vector2(tilePos.X, tilePos.Y), trapType, puzzle));
                    First_Start_Delt = true; //delt within the same item
                }
            }

            //SETTING THE TEMP START TRAP
            else if (trapType == ("Teleport_Trap") && !There_Is_A_Exit && !There_Is_A_Start)
            {
                traps.Add(new Traps(content, new Vector2(tilePos.X, tilePos.Y), trapType, puzzle));
                There_Is_A_Start = true;
            }
            //IF THE START IS DELT ADD IT TO THE END OF LINE TO THE LAST ITEM AND DELIVER THE STARTING EXIT TRAP
            else if (trapType == ("Teleport_Trap") && !There_Is_A_Exit && There_Is_A_Start)
            {
                // A second start that arrives while the first still waits is held in tempTraps
                // instead of traps.
                tempTraps.Add(new Traps(content, new Vector2(tilePos.X, tilePos.Y), trapType, puzzle));
                There_Is_A_Start = true;
            }

            //MY NORMAL BEHAVIOUR WHERE YOU HAVE 2 EXITS AND RE START...OR 1 EXIT 2 START
            else if (trapType == ("Teleport_Trap") && There_Is_A_Exit && !There_Is_A_Start)
            {
                // The exit was read before its start. The start is written first and the held exit
                // after it, so each start precedes its exit in traps.
                traps.Add(new Traps(content, new Vector2(tilePos.X, tilePos.Y), trapType, puzzle));
                traps.Add(new Traps(content, new Vector2(tempTraps[0].position.X, tempTraps[0].position.Y), ("Teleport_Trap_Exit"), puzzle));
                tempTraps.Clear();
                There_Is_A_Exit = false;
            }

            //DELIVER A MULTI START UP AN END IN A MAP.
            else if (trapType == ("Teleport_Trap") && There_Is_A_Exit && There_Is_A_Start)
            {
                traps.Add(new Traps(content, new Vector2(tilePos.X, tilePos.Y), trapType, puzzle));
                traps.Add(new Traps(content, new Vector2(tempTraps[0].position.X, tempTraps[0].position.Y), ("Teleport_Trap_Exit"), puzzle));
                traps.Add(new Traps(content, new Vector2(tempTraps[1].position.X, tempTraps[1].position.Y), ("Teleport_Trap"), puzzle));
                traps.Clear();
                There_Is_A_Exit = false;
            }

            //Whatever else there is to do
            else
            {
                // Non-teleport traps, and teleport states not matched above, are placed directly.
                traps.Add(new Traps(content, new Vector2(tilePos.X, tilePos.Y), trapType, puzzle));
            }

            // Trap tiles never block movement; the trap objects handle their own effects.
            return new Tile(null, TileCollision.Passable);
        }

        /// <summary>
        /// this will create a basic enemy
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Tile LoadEnemyTile(int x, int y, ref List<BasicEnemy> enemies, string enemyType)
        {
            Point tilePos = GetBounds(x, y).Center;
            enemies.Add(new BasicEnemy(content, new Vector2(tilePos.X, tilePos.Y), enemyType, puzzle));
            return new Tile(null, TileCollision.Passable);
        }

        public Tile LoadAdvEnemyTile(int x, int y, ref List<AdvancedEnemy> enemies, string enemyType)
        {
            Point tilePos = GetBounds(x, y).Center;
            enemies.Add(new AdvancedEnemy(new Vector2(tilePos.X, tilePos.Y), enemyType, content, ref puzzle, 300));
            return new Tile(null, TileCollision.Passable);
        }


        /// <summary>
        /// This finds out if a tile is impassable or not
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public TileCollision GetCollision(int x, int y)
        {
            // Prevent escaping past the level ends.
            if (x < 0 || x >= Width)
                return TileCollision.Impassable;

            // Prevent escaping past the level top and bottom.
            if (y < 0 || y >= Height)
                return TileCollision.Impassable;

            return tiles[x, y].Collision;
        }

        /// <summary>
        /// initilizes a bounds 64x64
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public Rectangle GetBounds(int x, int y)
        {
            // Tiles are 64 by 64 pixels. Tile (2, 3) covers pixels 128 to 191 in x and 192 to 255
            // in y.
            return new Rectangle(x * Tile.Width, y * Tile.Height, Tile.Width, Tile.Height);
        }

        #endregion

    }
}

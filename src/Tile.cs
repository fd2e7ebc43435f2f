/*
 * Tile record with a fixed 64 by 64 size for traversal maths and a collision type; the constructor
 * accepts a texture but stores only the collision value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace SYBETRO
{
    struct Tile
    {
        // Tile dimensions for traversal calculations
        public const int Width = 64;
        public const int Height = 64;

        // Tile collision type
        public TileCollision Collision;

        // Constructs a tile
        public Tile(Texture2D texture, TileCollision collision)
        {
            Collision = collision;
        }
    }
}

/*
 * Keeps the controller index of the main player and of a helper as shared static state that the
 * screens read each frame. Changing the player to the helper's index gives the helper the index
 * the player had.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SYBETRO
{
    public static class CurrentPlayer
    {
        static PlayerIndex currentindex = PlayerIndex.One;
        static PlayerIndex helperindex = PlayerIndex.Two;


        public static PlayerIndex getPIndex()
        {
            return currentindex;
        }
        public static void setPIndex(PlayerIndex value)
        {
            PlayerIndex previousindex = currentindex;
            currentindex = value;
            // If the new player index takes the helper's index, the helper moves to the index
            // the player left.
            if(currentindex == helperindex)
            {
                helperindex = previousindex;
            }
        }
        public static PlayerIndex getHIndex()
        {
            return helperindex;
        }
        /// <summary>
        /// Sets the helper index with no check, so it can end up equal to the player index.
        /// </summary>
        public static void setHIndex(PlayerIndex value)
        {
            helperindex = value;
        }


    }
}

#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace SYBETRO
{
    /// <summary>
    /// Custom event argument which includes the index of the player who
    /// triggerd the event. This is used by the MenuEntry.Selected event.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        /// <summary>
        /// The index is set only here and exposed read-only, so every handler sees the same player.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Gets the index of the player who triggered this event.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        PlayerIndex playerIndex;
    }
}

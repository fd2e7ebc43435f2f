// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage, which MonoGame lacks. Only the member the
// game calls is here: the title location, the folder the game runs from, which holds Content/ and
// where Puzzle looks for the level files.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// Storage for the title's own files.
    /// </summary>
    public static class StorageContainer
    {
        /// <summary>
        /// The folder the game runs from.
        /// </summary>
        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }
    }
}

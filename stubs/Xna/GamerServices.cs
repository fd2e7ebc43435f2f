// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices, which MonoGame lacks. Only the
// member the game calls is here: the console's system overlay (the Guide), which this host does
// not have, so it is never visible.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system overlay; on this host there is none.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// Always false: no overlay ever covers the game here.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }
    }
}

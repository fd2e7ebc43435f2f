// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Net, which MonoGame lacks. The game only declares
// a field of this type (LoadingScreen) and never opens a session, so it is a type and nothing more.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A network session; the game never creates one.
    /// </summary>
    public sealed class NetworkSession
    {
    }
}

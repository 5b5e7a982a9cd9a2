// Stand-in for the Front host's API: the host creates a plug-in, keeps it while it runs and
// disposes it at the end.
using System;

namespace Brarovo.Front.Api
{
    /// <summary>
    /// A plug-in that the host loads; it starts in its constructor and stops in Dispose.
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }
}

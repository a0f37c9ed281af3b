using System;

namespace Obbetec.Data.ObbetecClient
{
    /// <summary>
    /// Pointer-sized cell holding a GCHandle to the ObbetecCommand a native connection reports to.
    /// </summary>
    internal struct ConnectionWrapper
    {
        private IntPtr handle;
    }
}

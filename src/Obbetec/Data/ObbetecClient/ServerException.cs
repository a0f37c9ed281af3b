using System;

namespace Obbetec.Data.ObbetecClient
{
    /// <summary>
    /// An error the server or its driver reported; the message is the driver's.
    /// </summary>
    public class ServerException : Exception
    {
        public ServerException(string message) : base(message)
        {
        }
    }
}

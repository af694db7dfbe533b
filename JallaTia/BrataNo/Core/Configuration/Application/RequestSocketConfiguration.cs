/*
 * Supplies the address and port for request sockets, and Prepare defaults them to the loopback
 * address and a fixed port when either is null.
 */
using BrataNo.Core.Logger;

namespace BrataNo.Core.Configuration.Application
{
    public class RequestSocketConfiguration : Configurable
    {
        #region Constants
        private const string DEFAULT_LOCALHOST = "127.0.0.1";
        private const int DEFAULT_PORT = 1100;
        #endregion

        public RequestSocketConfiguration()
        {

        }

        public RequestSocketConfiguration(string localhost, int port)
        {
            Localhost = localhost;
            Port = port;
        }

        public string Localhost
        {
            get;
            set;
        }
        /// <summary>
        /// Nullable so that a missing value can be detected; a port of 0 or an empty Localhost is
        /// not null and passes through Prepare unchanged.
        /// </summary>
        public int? Port
        {
            get;
            set;
        }

        public override void Prepare(ILogger logger)
        {
            if (Localhost == null)
            {
                Localhost = DEFAULT_LOCALHOST;
            }

            if (Port == null)
            {
                Port = DEFAULT_PORT;
            }
        }
    }
}

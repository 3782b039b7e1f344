using System;

namespace ValsaNor.Http
{
    /// <summary>
    /// Root URL of the game server, from the GAME_SERVER setting. The HTTP routes and the asset
    /// bundle folder are both under it.
    /// </summary>
    public class ServerAddress
    {
        public const string DEFAULT_ROOT = "http://127.0.0.1:8090";

        /// <summary>
        /// Read on every use and given without a trailing '/', so Root + "/user/login" is a full URL.
        /// </summary>
        public static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("GAME_SERVER");
                if (string.IsNullOrWhiteSpace(root))
                    root = DEFAULT_ROOT;
                return root.Trim().TrimEnd('/');
            }
        }
    }
}

// Stand-in of the game's web server (not available here): starts it on 127.0.0.1 and reads typed commands that set up its users.
using System;

namespace GameServer
{
    public static class Program
    {
        private const string PortSetting = "GAME_SERVER_PORT";
        private const int DefaultPort = 5080;

        /// <summary>
        /// The port is the first argument, else the setting GAME_SERVER_PORT, else 5080. Typed lines:
        /// "force-password USER", "terms USER", "metric USER", "quit".
        /// </summary>
        public static int Main(string[] args)
        {
            string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable(PortSetting);
            int port = DefaultPort;
            if (!string.IsNullOrWhiteSpace(portText) && !int.TryParse(portText, out port))
            {
                Console.Error.WriteLine("Not a port: " + portText);
                return 2;
            }
            ServerStandIn.Start(port);
            Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                string user = words.Length > 1 ? words[1] : string.Empty;
                switch (words[0])
                {
                    case "force-password":
                        Console.WriteLine(ServerStandIn.ForcePasswordChange(user) ? "ok" : "no user " + user);
                        break;
                    case "terms":
                        Console.WriteLine(ServerStandIn.RequireTermsOfUse(user) ? "ok" : "no user " + user);
                        break;
                    case "metric":
                        Console.WriteLine(ServerStandIn.SetMetricUnits(user) ? "ok" : "no user " + user);
                        break;
                    case "quit":
                        ServerStandIn.Stop();
                        return 0;
                    default:
                        Console.WriteLine("commands: force-password USER, terms USER, metric USER, quit");
                        break;
                }
            }
            // Without typed input (standard input closed) the server runs until it is stopped.
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}

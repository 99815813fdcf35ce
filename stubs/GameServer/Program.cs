// Stand-in for the game's server, written for this build.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 7777, privileges = 0;
            string version = "1.0";
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                bool ok = value != null;
                switch (args[i])
                {
                    case "--port": ok = ok && int.TryParse(value, out port); break;
                    case "--version": version = value; break;
                    case "--privileges": ok = ok && int.TryParse(value, out privileges); break;
                    default: ok = false; break;
                }
                if (!ok)
                {
                    Console.Error.WriteLine("usage: GameServer [--port N] [--version V] [--privileges P]");
                    return 2;
                }
                i++;
            }

            var server = new Server(port, version, privileges);
            int actual = server.Start();
            Console.WriteLine("listening on 127.0.0.1:" + actual);
            Console.Out.Flush();

            string line;
            while ((line = Console.ReadLine()) != null)
                server.Command(line);
            // End of input does not stop the server: it serves until killed.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

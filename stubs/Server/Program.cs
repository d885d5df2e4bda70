// Stand-in for the game's servers, run as a console program: `dotnet run --project stubs/Server`
// serves settings.json's ports ("--field value" overrides any setting) until Ctrl+C or SIGTERM.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            GameServer server = new GameServer(ServerSettings.Load(args));
            server.Start();
            Console.WriteLine("game HTTP http://127.0.0.1:" + server.HttpPort + "  game TCP 127.0.0.1:" + server.TcpPort + "  SDK https://127.0.0.1:" + server.SdkPort);
            ManualResetEvent quit = new ManualResetEvent(false);
            using (PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, s => quit.Set()))
            using (PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, s => quit.Set()))
            {
                quit.WaitOne();
            }
            server.Stop();
        }
    }
}

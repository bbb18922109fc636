using System;

namespace Host
{
    /// <summary>Starts the game headless: loads Splash, then reads commands from standard input.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new GameHost(Console.Out);
            host.Start();
            host.Run(Console.In);
            return 0;
        }
    }
}

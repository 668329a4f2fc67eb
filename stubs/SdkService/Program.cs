// Stands in for the SDK's server as a program started beside the game: `dotnet run --project stubs/SdkService [-- --version N]`.
using System;
using System.Threading;

namespace SdkService
{
    static class Program
    {
        /// <summary>
        /// --version N: the version answered for Application_Get_Version (default: ApplicationVersion of
        /// src/Resources/Settings/Core.json, else Service.DefaultVersion). Runs until the process is stopped.
        /// </summary>
        static int Main(string[] args)
        {
            int? version = null;
            for (int i = 0; i < args.Length; i++)
            {
                int value;
                if (args[i] == "--version" && i + 1 < args.Length && int.TryParse(args[i + 1], out value))
                {
                    version = value;
                    i++;
                }
                else
                {
                    Console.Error.WriteLine("usage: SdkService [--version N]");
                    return 2;
                }
            }

            Service.Start(version);

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();

            Service.Stop();
            return 0;
        }
    }
}

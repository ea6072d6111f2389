using System;
using System.Threading.Tasks;

namespace Caldeno.Example
{
    static class Program
    {
        /// <summary>
        /// Usage: Caldeno.Example [--api URL]. The REST server's address comes from --api, else
        /// from the environment variable CALDENO_API, else the app's own default.
        /// </summary>
        static async Task<int> Main(string[] args)
        {
            string api = Environment.GetEnvironmentVariable("CALDENO_API");
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--api")
                {
                    api = args[i + 1];
                }
            }

            await AppHost.StartAsync(api);
            // Give the first navigation a moment, as a phone would before the user looks.
            await Task.Delay(1500);
            Console.WriteLine("The app shows: " + await AppHost.MainThread.InvokeAsync(AppHost.Describe));
            return 0;
        }
    }
}

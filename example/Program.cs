using System;
using System.Threading.Tasks;

namespace Caldeno.Example
{
    static class Program
    {
        /// <summary>
        /// Usage: Caldeno.Example [--api URL] [--reset-link URL]. The REST server's address comes
        /// from --api, else from the environment variable CALDENO_API, else the app's own default.
        /// --reset-link opens the app with a password-reset link, as the e-mail's link does.
        /// </summary>
        static async Task<int> Main(string[] args)
        {
            string api = Environment.GetEnvironmentVariable("CALDENO_API");
            string resetLink = null;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--api")
                {
                    api = args[i + 1];
                }
                if (args[i] == "--reset-link")
                {
                    resetLink = args[i + 1];
                }
            }

            await AppHost.StartAsync(api);
            if (resetLink != null)
            {
                await AppHost.MainThread.InvokeAsync(() => AppHost.HandleLink(resetLink));
            }
            // Give the first navigation a moment, as a phone would before the user looks.
            await Task.Delay(1500);
            Console.WriteLine("The app shows: " + await AppHost.MainThread.InvokeAsync(AppHost.Describe));
            return 0;
        }
    }
}

using System;
using System.ComponentModel.Composition.Hosting;
using System.Threading;
using Alexa.Extensions;
using Microsoft.Win32;

namespace AlexaHost
{
    /// <summary>
    /// Does the voice-assistant app's part for the NSS plug-in: reads the extension path the service
    /// registered, loads it with MEF and reports each state named on the command line, as the app
    /// reports state changes over time.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string extension = (string)Registry.LocalMachine.OpenSubKey(@"Software\WOW6432Node\Amazon\Alexa")?.GetValue("Extension");
            if (extension == null)
            {
                Console.WriteLine("No extension is registered; start the service first.");
                return;
            }

            var container = new CompositionContainer(new AssemblyCatalog(extension));
            var handler = container.GetExportedValue<IAlexaStateHandler>();
            Console.WriteLine("Loaded " + extension);

            foreach (string name in args)
            {
                Thread.Sleep(1000);
                handler.OnStateChangedAsync((AlexaState)Enum.Parse(typeof(AlexaState), name)).Wait();
                Console.WriteLine("State " + name);
            }
        }
    }
}

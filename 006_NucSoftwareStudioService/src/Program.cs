using System.ServiceProcess;

namespace NucSoftwareStudioService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Only this one service is registered. Run blocks until it stops and works only when
            // started by the service control manager.
            ServiceBase[] ServicesToRun = new ServiceBase[]
            {
                new NssService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}

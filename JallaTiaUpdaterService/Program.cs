using System.ServiceProcess;

namespace JallaTiaUpdaterService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
           
            ServicesToRun = new ServiceBase[] 
			{ 
				new JallaTiaService() 
			};
            
			// Blocks until stopped; works only when launched by the Service Control Manager.
			ServiceBase.Run(ServicesToRun);
        }
    }
}

using System.ServiceProcess;
using App.Commands;

namespace NorvoZo.Web.Server
{
    static class Program
    {
        static void Main()
        {             
            ServiceBase[] ServicesToRun = new ServiceBase[] { new CommandService() };
            ServiceBase.Run(ServicesToRun);            
        }
    }
}

using System.ServiceProcess;
using App.Commands;

namespace NorvoZo.Web.Server
{
    static class Program
    {
        static void Main()
        {             
            // a service manager runs it as a service; elsewhere (console, Linux) the relay runs in the console
            if (System.Environment.UserInteractive) { TXWindowsProgram.Run(); return; }
            ServiceBase[] ServicesToRun = new ServiceBase[] { new Service() };
            ServiceBase.Run(ServicesToRun);            
        }
    }
}

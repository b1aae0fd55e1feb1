using System;
using System.ServiceModel;
using System.Threading;

namespace SMSPanel.WCFSendService
{
    /// <summary>
    /// The start: self-hosts SendService as App.config describes it, WSDL included, and runs until
    /// the process is stopped.
    /// </summary>
    public static class Program
    {
        public static ServiceHost Open()
        {
            var host = new ServiceHost(typeof(SendService));
            host.Open();
            return host;
        }

        public static void Main()
        {
            var host = Open();
            Console.WriteLine("SendService is listening at " + host.BaseAddresses[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

// Starts the stand-ins that the service needs in place of what can't run here: the two upstream
// SMS gateways, at the addresses of the client endpoints, and SQL Server, on the port of the
// SmsPanelContext connection string.
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.ServiceModel.Description;
using System.ServiceModel;
using System.Threading;
using SMSPanel.WCFSendService;

namespace StandIns
{
    public static class Program
    {
        public static void Start()
        {
            Host(new WebServiceSmsManager().Endpoint, 2191);
            Host(new SMSPanel.WCFSendService.BravezaApi.SendService().Endpoint, 2201);
            var dataSource = new SqlConnectionStringBuilder(
                ConfigurationManager.ConnectionStrings["SmsPanelContext"].ConnectionString).DataSource;
            SqlServer.Start(int.Parse(dataSource.Split(',')[1]));
        }

        static void Host(ServiceEndpoint client, int parentId)
        {
            var host = new ServiceHost(new Gateway(parentId));
            host.AddServiceEndpoint(typeof(ISendService), client.Binding, client.Address.Uri);
            host.Open();
        }

        public static void Main()
        {
            Start();
            Console.WriteLine("Stand-ins are running.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

// Stand-in for the application server, which is not to be had here: it hosts the service contract
// ServiceReference.IKGnWebSeWCF at net.tcp://localhost:{port}/KGnWebSeWCF so that KGnWebSe's calls run.
using System;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KGnWebSeBD.ServiceReference;

namespace KGnWebSeWCF
{
    public static class Program
    {
        /// <summary>
        /// Opens the stand-in on the port, one service instance a session.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(Service));
            ServiceWrapper<IKGnWebSeWCF>.KnowObjectArrays(host.AddServiceEndpoint(typeof(IKGnWebSeWCF),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KGnWebSeWCF"));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("KGnWebSeWCF listening on net.tcp://localhost:" + args[0] + "/KGnWebSeWCF");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

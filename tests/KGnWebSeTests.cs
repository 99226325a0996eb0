using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KGnWebSeBD;
using Xunit;

namespace KGnWebSeBD.Tests
{
    public class KGnWebSeTests : IDisposable
    {
        readonly int port = FreePort();
        ServiceHost host;
        readonly KGnWebSe client = new KGnWebSe();

        public KGnWebSeTests()
        {
            host = KGnWebSeWCF.Program.Open(port);
            client.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ProgramLoginAcceptsUsersAndRefusesAnEmptyPassword()
        {
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(0, client.ProgramLogin(new object[] { "luis", "otra" }, out dataOut, out error));
            Assert.Equal(new object[] { "luis" }, dataOut);
            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario y clave son obligatorios", error);
        }
    }
}

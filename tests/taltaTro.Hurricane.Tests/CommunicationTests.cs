/*
 * Tests the communication helpers against a WCF echo service hosted in the same process over
 * BasicHttpBinding. A CommunicationResult counts as succeeded exactly while it holds no exception
 * message. ClientChannelManager calls the service through a client, hands out a new client after
 * the current one is aborted, and reports failure from TryInvoke when nothing is listening.
 * EchoClient takes its endpoint from the static Address, so each test sets Address before the
 * manager creates a client.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using taltaTro.Hurricane.Communication;
using taltaTro.Hurricane.Communication.Wcf;
using Xunit;

namespace taltaTro.Hurricane.Tests
{
    [ServiceContract]
    public interface IEchoService
    {
        [OperationContract]
        string Echo(string text);
    }

    public class EchoService : IEchoService
    {
        public string Echo(string text) => "echo:" + text;
    }

    public class EchoClient : ClientBase<IEchoService>, IEchoService
    {
        // ClientChannelManager creates clients with their parameterless constructor.
        public static Uri Address;

        public EchoClient() : base(new BasicHttpBinding(), new EndpointAddress(Address)) { }

        public string Echo(string text) => Channel.Echo(text);
    }

    public class CommunicationTests
    {
        private static Uri FreeAddress()
        {
            // Port 0 asks the system for an unused port, which is read back from the bound
            // endpoint. Stopping the listener frees that port so the ServiceHost can open it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            return new Uri($"http://127.0.0.1:{port}/echo");
        }

        [Fact]
        public void ExceptionMessageDecidesSuccess()
        {
            var result = new CommunicationResult();
            Assert.True(result.RequestSucceeded);

            result.ExceptionMessage = "timeout";
            Assert.False(result.RequestSucceeded);

            result.ExceptionMessage = null;
            Assert.True(result.RequestSucceeded);
        }

        [Fact]
        public void ManagerInvokesServiceAndReplacesAbortedClient()
        {
            EchoClient.Address = FreeAddress();
            var host = new ServiceHost(typeof(EchoService));
            host.AddServiceEndpoint(typeof(IEchoService), new BasicHttpBinding(), EchoClient.Address);
            host.Open();
            try
            {
                var manager = new ClientChannelManager<EchoClient, IEchoService>();
                string answer = null;
                manager.Invoke(client => answer = client.Echo("hi"));
                Assert.Equal("echo:hi", answer);

                var first = manager.Instance;
                // Aborting the current client makes the manager hand out a different instance the
                // next time Instance is read. The call after that still reaches the service.
                first.Abort();
                Assert.NotSame(first, manager.Instance);
                Assert.True(manager.TryInvoke(client => answer = client.Echo("again")));
                Assert.Equal("echo:again", answer);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void TryInvokeFailsWithoutService()
        {
            EchoClient.Address = FreeAddress();
            var manager = new ClientChannelManager<EchoClient, IEchoService>();

            // No host is opened on this address, so the call fails and TryInvoke returns false
            // instead of throwing.
            Assert.False(manager.TryInvoke(client => client.Echo("anyone?")));
        }
    }
}

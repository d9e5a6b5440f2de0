using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Gallalin.Net;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;
using Gallalin.PRT.NFC.Types;
using Xunit;

namespace NFC.Tests
{
    public class WPCommTests
    {
        // the DataContract types the service registers (DFNFCworkerC.Settings.cs), on both ends
        static void Register(WPCommZ z)
        {
            // Both ends must list the same types, or the DataContract replies cannot be read.
            z.KnownTypes.Add(typeof(dc_GallalinNFCmsgs));
            z.KnownTypes.Add(typeof(dc_Devices));
            z.KnownTypes.Add(typeof(dc_Device));
        }

        static WPCommS StartServer()
        {
            var srv = new WPCommS();
            // The OS picks a free loopback port. The probe releases it before Listen binds it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            srv.LocalPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Register(srv);
            // Only this one user and password pair gets level 1, and any other pair gets 0, which
            // refuses the login. The level reaches the handlers as ao.Authenticated.
            srv.OnAuthUser = ao => ao.User == "admin" && ao.Password == "s3cret" ? 1 : 0;
            srv.Listen();
            return srv;
        }

        static WPCommC NewClient(WPCommS srv, string password)
        {
            var cli = new WPCommC { server = "127.0.0.1", server_port = srv.LocalPort, user = "admin", password = password };
            Register(cli);
            return cli;
        }

        [Fact]
        public void ClientLogsInGetsAnswersInBothFormatsAndReceivesPost()
        {
            WPCommS srv = StartServer();
            srv.OnGetAnswer = (obj, ao) =>
            {
                object[] objs = (object[])obj;
                if ((dc_GallalinNFCmsgs)objs[0] != dc_GallalinNFCmsgs.msg_get_device)
                    return dc_GallalinNFCmsgs.msg_err;
                // InterfaceCount carries the caller's level back, so the test sees 1.
                return new dc_Device { DeviceID = (string)objs[1], InterfaceCount = ao.Authenticated };
            };
            srv.OnGetAnswerSrlz = (obj, ao) =>
            {
                object[] objs = (object[])obj;
                if ((GallalinNFCmsgs)objs[0] != GallalinNFCmsgs.msg_get_config)
                    return GallalinNFCmsgs.msg_err;
                return ao.User + ":" + objs[1];
            };
            WPCommC cli = NewClient(srv, "s3cret");
            var posts = new BlockingCollection<object>();
            cli.OnReceivePost = o => posts.Add(o);
            try
            {
                cli.Connect();

                // DataContract requests go to OnGetAnswer and Serialize requests to
                // OnGetAnswerSrlz.
                var dev = Assert.IsType<dc_Device>(cli.Send(null, Header_DataFormat.DataContract,
                    new object[] { dc_GallalinNFCmsgs.msg_get_device, "127.0.0.1::00-00-00-01" }));
                Assert.Equal("127.0.0.1::00-00-00-01", dev.DeviceID);
                Assert.Equal(1, dev.InterfaceCount);

                Assert.Equal("admin:nf", cli.Send(null, Header_DataFormat.Serialize,
                    new object[] { GallalinNFCmsgs.msg_get_config, "nf" }));

                // Post pushes to the connected client without any request. The client's handler
                // runs on another thread, so the test waits up to 10 s for it.
                srv.Post(null, Header_DataFormat.DataContract, new dc_Devices { new dc_Device { DeviceID = "posted" } });
                object post;
                Assert.True(posts.TryTake(out post, 10000));
                Assert.Equal("posted", Assert.IsType<dc_Devices>(post)[0].DeviceID);
            }
            finally
            {
                cli.Disconnect();
                srv.StopListen();
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            WPCommS srv = StartServer();
            WPCommC cli = NewClient(srv, "wrong");
            try
            {
                // A refused login throws with exactly "Login failed" and leaves no connection on
                // the server.
                Assert.Equal("Login failed", Assert.Throws<Exception>(() => cli.Connect()).Message);
                Assert.Empty(srv.RemoteConnections);
            }
            finally
            {
                srv.StopListen();
            }
        }

        [Serializable]
        public class Note
        {
            /// <summary>
            /// This counts deserializations through OnDeserialized, so any read of a Note before
            /// login would show here.
            /// </summary>
            public static int Read;
            [OnDeserialized]
            void Count(StreamingContext c) { Read++; }
        }

        [Fact]
        public void BinaryRequestBeforeLoginIsNotReadAndEndsTheConnection()
        {
            WPCommS srv = StartServer();
            try
            {
                using (var raw = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    raw.ReceiveTimeout = 10000;
                    raw.Connect("127.0.0.1", srv.LocalPort);
                    raw.Send(srv.BuildDataPacket(Header_Type.Ask, Header_DataFormat.Serialize, Guid.NewGuid(),
                        new object[] { GallalinNFCmsgs.msg_get_config, new Note() }));
                    // A Receive of 0 means the server closed the socket without answering. A
                    // timeout would throw instead.
                    Assert.Equal(0, raw.Receive(new byte[24]));
                }
                // The payload was never deserialized.
                Assert.Equal(0, Note.Read);
            }
            finally
            {
                srv.StopListen();
            }
        }

        [Fact]
        public void FailedRequestEndsTheConnection()
        {
            WPCommS srv = StartServer();
            srv.OnGetAnswerSrlz = (obj, ao) => { throw new InvalidOperationException("handler failed"); };
            WPCommC cli = NewClient(srv, "s3cret");
            try
            {
                cli.Connect();
                // Send runs on a task because the reply never comes once the handler throws. The
                // loop waits up to 5 s (50 × 100 ms) for the drop.
                Task.Run(() => cli.Send(null, Header_DataFormat.Serialize, new object[] { GallalinNFCmsgs.msg_get_config }));
                for (int i = 0; i < 50 && cli.Connected; i++)
                    Thread.Sleep(100);
                Assert.False(cli.Connected);
            }
            finally
            {
                cli.Disconnect();
                srv.StopListen();
            }
        }
    }
}

using System;
using System.Net;
using System.Net.Sockets;
using DriveClearProWpf;
using Xunit;

namespace DriveClearPro.Tests
{
    // AtlasApiService against the ATLAS server stand-in on this machine, reached through ATLAS_API_URL.
    public class AtlasApiServiceTests : IDisposable
    {
        readonly HttpListener _server;

        public AtlasApiServiceTests()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/";
            _server = AtlasServer.Program.Start(url);
            Environment.SetEnvironmentVariable("ATLAS_API_URL", url);
        }

        public void Dispose()
        {
            _server.Close();
            Environment.SetEnvironmentVariable("ATLAS_API_URL", null);
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void ValidateLicenseIsRefusedWithTheServersError()
        {
            string machine = LicenseService.MachineId();
            var res = AtlasApiService.ValidateLicense(machine, "ATLAS-0000-1111");

            Assert.False(res.Valid);
            Assert.False(res.MachineAllowed);
            Assert.Equal("invalid", res.Status);
            Assert.Equal("license key is not registered for machine " + machine, res.ErrorMessage);
        }

        [Fact]
        public void AskAtlasAiIsRefusedWithTheServersError()
        {
            var res = AtlasApiService.AskAtlasAi("ATLAS-0000-1111", "Can I delete my temp files?");

            Assert.False(res.Success);
            Assert.Equal("license key is not licensed for ATLAS AI", res.Error);
        }

        [Fact]
        public void WithNothingListeningBothCallsAreRefusedWithTheConnectionError()
        {
            Environment.SetEnvironmentVariable("ATLAS_API_URL", "http://127.0.0.1:" + FreePort());

            var license = AtlasApiService.ValidateLicense(LicenseService.MachineId(), "ATLAS-0000-1111");
            var chat = AtlasApiService.AskAtlasAi("ATLAS-0000-1111", "hello");

            Assert.False(license.Valid);
            Assert.False(chat.Success);
            Assert.Contains("connect", license.ErrorMessage, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("connect", chat.Error, StringComparison.OrdinalIgnoreCase);
        }
    }
}

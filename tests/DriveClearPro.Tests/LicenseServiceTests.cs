using System;
using System.Text;
using DriveClearProWpf;
using Xunit;

namespace DriveClearPro.Tests
{
    public class LicenseServiceTests
    {
        [Fact]
        public void ValidateKeyRefusesEmptyGarbledAndForgedKeys()
        {
            string payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(LicenseService.MachineId() + "|pro|2099-12-31"));

            Assert.Null(LicenseService.ValidateKey(""));
            Assert.Null(LicenseService.ValidateKey("ATLAS-not-a-licence"));
            Assert.Null(LicenseService.ValidateKey(payload + "." + Convert.ToBase64String(new byte[256])));
        }

        [Fact]
        public void MachineIdIsStableAndWellFormed()
        {
            string id = LicenseService.MachineId();

            Assert.Matches("^[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}$", id);
            Assert.Equal(id, LicenseService.MachineId());
        }
    }
}

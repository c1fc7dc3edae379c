using Lanrarix;
using System;
using Xunit;

namespace MileZa.Tests
{
    /// <summary>
    /// The activation client as a caller uses it, against the licence server's stand-in, which refuses.
    /// </summary>
    public class ActivationServiceTests
    {
        [Fact]
        public void ActivationIsRefusedWithTheServersError()
        {
            var service = new ActivationService();

            Assert.False(service.ActivateLicense("ABCD-EFGH-IJKL-MNOP", "REG-1"));
            Assert.Equal(Lanrarix.Server.Service.RefusedCode, service.ErrCode);
            Assert.Equal(Lanrarix.Server.Service.RefusedMessage, service.ErrStr);
            Assert.Equal("", service.LicenseKey ?? "");
        }

        [Fact]
        public void StatusCallsReportTheRefusal()
        {
            var service = new ActivationService();

            Assert.False(service.GetStatus("ABCD-EFGH-IJKL-MNOP"));
            Assert.False(service.Activated);
            Assert.NotEqual(0, service.ErrCode);
            Assert.False(service.GetStatusDetail("ABCD-EFGH-IJKL-MNOP").ErrCode);
        }

        [Fact]
        public void ProductStatusHandsTheRefusalToItsCaller()
        {
            var status = new ActivationService().GetProductStatus("ABCD-EFGH-IJKL-MNOP");

            Assert.NotEqual(0, status.ErrorCode);
            Assert.False(string.IsNullOrEmpty(status.ErrorMessage));
        }

        [Fact]
        public void AThrownCallIsRecordedAsAnException()
        {
            var service = new ActivationService();

            Assert.Equal("", service.HelloWorld());
            Assert.Equal(ActivationService.ERR_EXCEPTION, service.ErrCode);
        }
    }
}

namespace MileZa.Tests
{
    /// <summary>
    /// Auto-activation as the window's licence checks reach it.
    /// </summary>
    public class AutoActivationTests
    {
        [Fact]
        public void AWellFormedKeyIsRefusedWithTheServicesError()
        {
            var activation = new Ekc.AutoActivation();
            var keyCheck = new Ekc.KeyCheck(0u, 0, 0, 0, "YOUR_SOFTWARE_ID", typeof(AutoActivationTests).Assembly.Location);

            Assert.False(activation.AutoActivate(keyCheck, "AB12-CD34-EF56-GH78-IJ90"));
            Assert.Equal(Lanrarix.Server.Service.RefusedCode, activation.ErrCode);
            Assert.NotEqual(0, activation.GetProductStatus("AB12-CD34-EF56-GH78-IJ90").ErrorCode);
        }
    }
}

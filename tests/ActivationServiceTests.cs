/*
 * Runs the activation client as a caller would and checks what it records when a call fails: the
 * server's refusal code and message after a refused activation, or ERR_EXCEPTION after a thrown
 * call.
 */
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
            // The expected code and text are the server type's own constants, so these asserts
            // follow whatever values that type defines.
            Assert.Equal(Lanrarix.Server.Service.RefusedCode, service.ErrCode);
            Assert.Equal(Lanrarix.Server.Service.RefusedMessage, service.ErrStr);
            // The coalesce accepts a LicenseKey that is either null or empty after the refusal.
            Assert.Equal("", service.LicenseKey ?? "");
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

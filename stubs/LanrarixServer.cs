// Stand-in for Lanrarix.Server, the client proxy of the licence activation web service; its server
// can't be had here. It stands in for a licence server, so every call refuses: each result carries a
// non-zero ErrorCode with its message, and nothing makes a call succeed.
using System;

namespace Lanrarix.Server
{
    public class Service
    {
        /// <summary>
        /// The code the server gives for a key it does not know.
        /// </summary>
        public const int RefusedCode = 101;
        public const string RefusedMessage = "The licence server refused the request: activation key not found.";

        private static T Refuse<T>() where T : ServiceRes, new()
        {
            return new T { ErrorCode = RefusedCode, ErrorMessage = RefusedMessage };
        }

        public GetProductStatusRes GetProductStatus(string activationKey) { return Refuse<GetProductStatusRes>(); }
        public ActivateLicenseRes ActivateLicense(string activationKey, string registrationID) { return Refuse<ActivateLicenseRes>(); }
        public ReactivateLicenseRes ReactivateLicense(string activationKey, string licKeyTran, string registrationID) { return Refuse<ReactivateLicenseRes>(); }
        public CheckRegNameRes CheckRegName(string activationKey, string regName, string regOrg) { return Refuse<CheckRegNameRes>(); }
        public CheckUserIDRes CheckUserID(string activationKey, string userID) { return Refuse<CheckUserIDRes>(); }
        public ConfirmDestroyCodeRes ConfirmDestroyCode(string activationKey, string destroyCode) { return Refuse<ConfirmDestroyCodeRes>(); }
        public DeactivateLicenseRes DeactivateLicense(string activationKey, string licKeyTran) { return Refuse<DeactivateLicenseRes>(); }
        public GetRegIDTranRes GetRegIDTran(string activationKey) { return Refuse<GetRegIDTranRes>(); }
        public GetStatusRes GetStatus(string activationKey) { return Refuse<GetStatusRes>(); }
        public SaveRegNameRes SaveRegName(string activationKey, string regName, string regOrg) { return Refuse<SaveRegNameRes>(); }
        public UpdateLogRes UpdateLog(string activationKey, string logMessage) { return Refuse<UpdateLogRes>(); }

        public string HelloWorld() { throw new InvalidOperationException(RefusedMessage); }
    }

    public abstract class ServiceRes
    {
        public int ErrorCode;
        public string ErrorMessage;
    }

    public class GetProductStatusRes : ServiceRes { public string ProductTitle; }
    public class ActivateLicenseRes : ServiceRes { public string LicenseKey; }
    public class ReactivateLicenseRes : ServiceRes { public string LicenseKey; }
    public class CheckRegNameRes : ServiceRes { public string RegIDPer; }
    public class CheckUserIDRes : ServiceRes { }
    public class ConfirmDestroyCodeRes : ServiceRes { }
    public class DeactivateLicenseRes : ServiceRes { }
    public class GetRegIDTranRes : ServiceRes { public string RegIDTran; }
    public class SaveRegNameRes : ServiceRes { }
    public class UpdateLogRes : ServiceRes { }

    public class GetStatusRes : ServiceRes
    {
        public int ActivationMode;
        public bool Activated;
        public bool Destroyed;
        public int MaxActivation;
        public int ActivationCount;
        public string RegIDTran;
        public int LicUpgradeID;
    }
}

using System;
using Lanrarix;

namespace Ekc
{
    /// <summary>
    /// Activation of a key on this machine: the activation service activates the key, then the
    /// licence kit must report this copy as registered.
    /// </summary>
    public class AutoActivation : ActivationService
    {
        /// <summary>
        /// Activates the given key online for this machine. True only when the server accepts the
        /// key and the licence kit then reports the copy as registered; the error is in ErrCode and ErrStr.
        /// </summary>
        /// <param name="kc">The licence kit's key check</param>
        /// <param name="strActivationKey">User activation key</param>
        public bool AutoActivate(KeyCheck kc, String strActivationKey)
        {
            try
            {
                if (!ActivateLicense(strActivationKey, Environment.MachineName))
                    return false;

                return kc.IsRegistered();
            }
            catch (Exception ex)
            {
                HandleException(ex.Message);
                MileZa.SDK.Helper.Helper.WriteLogEntries(ex, "AutoActivation => AutoActivate");
                return false;
            }
        }
    }
}

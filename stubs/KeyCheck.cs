// Stand-in for Ekc.KeyCheck, the licence kit's key check over its native library, which can't be had
// here. It stands in for a licence check, so it always refuses: the key service does not open, no
// licence key initialises, and nothing is ever registered, whatever the start, setting or date.
namespace Ekc
{
    public class KeyCheck
    {
        public KeyCheck(uint lKeyID, int nProgramID, uint lKeyIDEx1, uint lKeyIDEx2, string strSoftwareID, string strAppPath)
        {
        }

        /// <summary>
        /// Opens the licence kit's key service; without its native library it never opens.
        /// </summary>
        public bool OpenKeySrv(int nMode)
        {
            return false;
        }

        /// <summary>
        /// Initialises the licence key; without the key service there is none.
        /// </summary>
        public bool InitLicKey()
        {
            return false;
        }

        /// <summary>
        /// Whether this copy is registered: never.
        /// </summary>
        public bool IsRegistered()
        {
            return false;
        }
    }
}

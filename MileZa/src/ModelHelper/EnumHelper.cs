namespace MileZa.ModelHelper
{
    /// <summary>
    /// Enums of the application that are used by their qualified name EnumHelper.X.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// The editions of the program.
        /// </summary>
        public enum MIDALINVersion
        {
            Unlicensed,
            FreeLimited,
            FreeUnlimited,
            Basic
        }

        /// <summary>
        /// Names of values the program writes into its registry key.
        /// </summary>
        public enum MIDALINRegistryEntries
        {
            /// <summary>
            /// The number of cookies the last scheduled clearing removed.
            /// </summary>
            FCCC
        }
    }
}

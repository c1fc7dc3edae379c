using System;

using MileZa.ModelHelper;

namespace MileZa
{
    /// <summary>
    /// The upgrade offer, a confirmation whose OK reads "Upgrade now": it gives ShowDialog true,
    /// and the caller then opens the purchase or the activation; "Not now" or closing give false.
    /// </summary>
    public class MIDALIN_UpgradePopup : MIDALIN_AlertPopup
    {
        /// <param name="owner">the dashboard that offers</param>
        /// <param name="title">heading</param>
        /// <param name="message">the offer</param>
        /// <param name="isTopmost">keeps the offer above other windows, for one made while the dashboard may be hidden</param>
        /// <param name="tag">kept in Tag for the caller</param>
        public MIDALIN_UpgradePopup(MIDALINDashboard owner, string title, string message, bool isTopmost, object tag)
            : base(owner, title, message, isTopmost, tag)
        {
            try
            {
                ButtonOK.Content = "Upgrade now";
                ButtonCancel.Content = "Not now";
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALIN_UpgradePopup");
            }
        }
    }
}

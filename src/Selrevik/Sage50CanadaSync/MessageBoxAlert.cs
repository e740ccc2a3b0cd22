using System.Windows.Forms;
using Simply.Domain.Utility;

namespace Selrevik.Sage50CanadaSync
{
    /// <summary>
    /// Shows the accounting SDK's messages and questions as message boxes owned by the main window,
    /// for runs where the user wants to see them (the sibling of NoAlerts).
    /// </summary>
    public class MessageBoxAlert : SimplySDK.Support.SDKAlert
    {
        public static MessageBoxAlert Instance { get; } = new MessageBoxAlert();

        public Form MainForm { get; set; }

        public override bool StopAlertNotShow(SimplyMessage message)
        {
            MessageBox.Show(MainForm, message.Message);
            return true;
        }

        public override AlertResult AskAlert(SimplyMessage message)
        {
            return MessageBox.Show(MainForm, message.Message, "", MessageBoxButtons.YesNo) == DialogResult.Yes ? AlertResult.Yes : AlertResult.No;
        }
    }
}

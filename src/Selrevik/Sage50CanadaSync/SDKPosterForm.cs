using System.Windows.Forms;

namespace Selrevik.Sage50CanadaSync
{
    /// <summary>
    /// The SDK poster dialog opened from the Invoices tab.
    /// </summary>
    public class SDKPosterForm : Form
    {
        public SDKPosterForm()
        {
            Text = "SDK Poster";
        }
    }
}

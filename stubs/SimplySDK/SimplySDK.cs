// Stand-in for the Sage 50 Canada SDK (SimplySDK): it opens a company folder (company.json, as
// the SageDataObject340 stand-in keeps it) for a user and password, hands its messages to the
// alert implementation that the caller sets, and looks part codes up in the inventory (the
// company's stock records).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Simply.Domain.Utility;
using SimplySDK.InventoryModule;
using SimplySDK.Support;

namespace Simply.Domain.Utility
{
    public enum AlertResult { Yes, No, Cancel }

    public class SimplyMessage
    {
        public string Message { get; set; }
    }
}

namespace SimplySDK.Support
{
    /// <summary>Receives the SDK's messages and questions.</summary>
    public abstract class SDKAlert
    {
        public abstract bool StopAlertNotShow(SimplyMessage message);
        public abstract AlertResult AskAlert(SimplyMessage message);
    }
}

namespace SimplySDK.InventoryModule
{
    public class InventoryLedger
    {
        private readonly JObject company;
        private readonly SDKAlert alert;
        internal InventoryLedger(JObject company, SDKAlert alert) { this.company = company; this.alert = alert; }

        /// <summary>True when the inventory holds the part code; a missing one is told to the alert.</summary>
        public bool LoadByPartCode(string code)
        {
            bool found = (company["StockRecord"] as JArray ?? new JArray()).Any(s => string.Equals((string)s["STOCK_CODE"], code, StringComparison.OrdinalIgnoreCase));
            if (!found) alert?.StopAlertNotShow(new SimplyMessage { Message = "Part code " + code + " was not found in the inventory." });
            return found;
        }
    }
}

namespace SimplySDK
{
    public class SimplyNoAccessException : Exception
    {
        public SimplyNoAccessException() : base("No access to the ledger.") { }
    }

    public class SDKInstanceManager
    {
        public static SDKInstanceManager Instance { get; } = new SDKInstanceManager();
        private JObject company;
        private SDKAlert alert;

        public bool OpenDatabase(string path, string user, string password, bool singleUser, string appName, string appId, int version)
        {
            company = null;
            string file = Path.Combine(path ?? "", "company.json");
            if (!File.Exists(file)) return false;
            JObject data = JObject.Parse(File.ReadAllText(file));
            if ((data["Users"] as JArray ?? new JArray()).Any(u => string.Equals((string)u["Name"], user, StringComparison.OrdinalIgnoreCase) && (string)u["Password"] == password))
                company = data;
            return company != null;
        }

        public void SetAlertImplementation(SDKAlert implementation) { alert = implementation; }

        public InventoryLedger OpenInventoryLedger() => company == null ? null : new InventoryLedger(company, alert);
    }
}

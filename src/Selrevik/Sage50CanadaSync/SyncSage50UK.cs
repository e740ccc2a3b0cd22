/*
 * Links a Sage 50 company, opened through the Sage Data Objects engine, with the HaloPSA client
 * list behind a Windows form. A connection is made in one of two ways. When the form is shown, the
 * company path comes from SelectCompany and is saved on success. Alternatively, loadAuto reads a
 * stored path. Both set the workspace field that checkCustomers and checkOneCustomer later read,
 * so one of them must connect first. checkCustomers fetches the Halo clients and walks the Sage
 * sales ledger against them in up to two passes, logging mismatches and, for import or export,
 * writing missing records to the other side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SageDataObject340;

namespace Selrevik.Sage50CanadaSync
{
    public partial class SyncSage50UK : Form
    {
        /// <summary>
        /// Set by both loadAuto and HaloMain_Shown, each adding a new workspace named HaloPSA.
        /// Every SalesRecord in this class is created from whichever workspace was set last.
        /// </summary>
        private SageDataObject340.WorkSpace sageWorkSpace;
        /// <summary>
        /// These start empty and are passed as given to Connect. Only HaloMain_Shown uses
        /// sageDatapath; loadAuto connects to the path read by Utility.GetINISageFullDatapath
        /// instead.
        /// </summary>
        public string sagePassword = "";
        public string sageUsername = "";
        public string sageDatapath = "";
        /// <summary>
        /// Created with the form. Its Workspaces collection supplies the workspace, and its
        /// SelectCompany call supplies the interactive data path.
        /// </summary>
        private SDOEngine sageSessionManager = new SageDataObject340.SDOEngine();
        /// <summary>
        /// Holds the most recent poster dialog; each button click replaces it with a new instance.
        /// </summary>
        private SDKPosterForm sDKPosterForm;
        private List<AssetGroup> assetGroup_list;
        private List<Lookup> lookup_list;
        private List<Tax> taxList;
        /// <summary>
        /// Cursor flag shared by the record walks in loadAuto, HaloMain_Shown and checkCustomers.
        /// Each walk sets it with MoveFirst before reading it.
        /// </summary>
        bool onRecord;
        private bool _isPostingInvoice;

        private System.ComponentModel.IContainer components;
        private TabPage InvoicesTab;
        private TextBox invoiceTextBox;
        private GroupBox invoicesGroupBox;
        private CheckBox SageAlertsCheckbox;
        private Button m_getVersionButton;
        private Button sdkPosterButton;
        private Button testSqlConnectionButton;
        private TextBox invoiceSelection;
        private Button postAllInvoicesButton;
        private Button postInvoiceButton;
        private TabPage ItemsTab;
        private TextBox itemLog;
        private GroupBox itemsGroupBox;
        private Label itemGroupImportLabel;
        private ComboBox itemGroupImportCombo;
        private Button exportItemsButton;
        private Button importItemsButton;
        private Button checkItemsButton;
        private TabPage CustomersTab;
        private TextBox customerLog;
        private GroupBox customersGroupBox;
        private Button exportCustomersButton;
        private Button importCustomersButton;
        private Button checkInvoicedCustomersButton;
        private Button checkAllCustomersButton;
        private TabControl sagePage;
        private TabPage tabPage1;
        private Label label8;
        private Label label7;
        private Label label6;
        private Label label5;
        private Label label9;
        private Label label14;
        private Label label13;
        private Label label10;
        private Label label11;
        private Label label12;
        private Label label17;
        private Label label18;
        private PictureBox pictureBox4;
        private Button checkPaymentsButton;
        private TextBox paymentInvoiceSelection;
        private Button checkChargeRatesButton;
        private Button checkAllPaymentsButton;

        public SyncSage50UK()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless Program._auto is set. The workspace is added before Connect is
        /// called, so after a failed connect or an exception the field holds an unconnected
        /// workspace, the error is logged and the form is closed.
        /// </summary>
        public async Task loadAuto()
        {
            if (Program._auto)
            {
                string sageFullDatapath = Utility.GetINISageFullDatapath();
                Utility.WriteLog("Auto Path = " + sageFullDatapath);
                Utility.WriteLog(sageUsername);
                sageWorkSpace = sageSessionManager.Workspaces.Add("HaloPSA");
                try
                {
                    // Only a true result from Connect returns without closing the form; false
                    // falls through to the log line and Close below.
                    if (sageWorkSpace.Connect(sageFullDatapath, sageUsername, sagePassword, ""))
                    {
                        SalesRecord oSalesRecord = sageWorkSpace.CreateObject("SalesRecord");
                        // Steps from the first sales record to the end without reading any field,
                        // leaving onRecord false. On an empty ledger MoveFirst returns false and
                        // the loop body never runs.
                        onRecord = oSalesRecord.MoveFirst();
                        while (onRecord)
                        {
                            onRecord = oSalesRecord.MoveNext();
                        }
                        return;
                    }
                    
               
                    Utility.WriteLog("Cannot connect to Sage - ensure that Datapath, Username and Password are correct - path=" + sageFullDatapath);
                    Close();
                }
                catch (Exception ex)
                {
                    Utility.WriteLog(ex.Message + " " + ex.HResult.ToString());
                    Close();
                }
            }
           
        }

        /// <summary>
        /// Shown handler for interactive runs: the path that SelectCompany returns for sageDatapath
        /// is what Connect uses. On failure it shows a message, closes the form and returns early,
        /// so getAssetGroups and the MessageBoxAlert registration run only after a good connection.
        /// </summary>
        private void HaloMain_Shown(object sender, EventArgs e)
        {
            sageWorkSpace = sageSessionManager.Workspaces.Add("HaloPSA");
            string sagePath = sageSessionManager.SelectCompany(sageDatapath);

            try
            {
                if (sageWorkSpace.Connect(sagePath, sageUsername, sagePassword, ""))
                {
                    Utility.WriteLog("Auto Path Save = " + sagePath);
                    // Stores the connected path; this line is reached only when Connect succeeded,
                    // so a path that failed to connect is never saved here.
                    Utility.SaveSageINIAPI("", "", "", "", "", sagePath);
                    SalesRecord oSalesRecord = sageWorkSpace.CreateObject("SalesRecord");
                    onRecord = oSalesRecord.MoveFirst();
                    while (onRecord)
                    {
                        onRecord = oSalesRecord.MoveNext();
                    }
                }
                else
                {
                    MessageBox.Show("Cannot connect to Sage - ensure that Datapath, Username and Password are correct");
                    Close();
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Close();
                return;
            }
            getAssetGroups();
            MessageBoxAlert.Instance.MainForm = this;
        }


        /// <summary>
        /// Opens a SqlConnection built from Utility's connection string. The success box appears
        /// only if Open returns, because a failing Open throws out of this handler before the
        /// message is shown.
        /// </summary>
        private void testSqlConnectionButton_Click(object sender, EventArgs e)
        {
            System.Data.SqlClient.SqlConnection cn = new System.Data.SqlClient.SqlConnection(Utility.GetSQLDatabaseConn());
            cn.Open();
            MessageBox.Show("Connection Open  !");
            cn.Close();
        }

        private void sdkPosterButton_Click(object sender, EventArgs e)
        {
            sDKPosterForm = new SDKPosterForm();
            // ShowDialog blocks this form until the poster dialog is closed.
            sDKPosterForm.ShowDialog();
        }

        // loads the customer list from both Sage and Halo
        public async Task checkCustomers(bool all, bool export, bool import)
        {
            // Mode follows flag priority: import, then export, then all, then the invoiced check.
            // For example, all=true with export=true runs as export. Every branch fetches the same
            // list with GetClients(0) and differs only in the text it logs. The Halo-to-Sage pass
            // runs unless importing, and the Sage-to-Halo pass runs unless exporting, so both
            // check modes run both passes and only report.
            Area_View clientList;
            if (import)
            {
                Utility.WriteLog("Importing customers from Sage to HaloPSA");
                clientList = await new HaloClient(Utility.haloInstance).GetClients(0);
                customerLog.AppendText("Importing customers from Sage to HaloPSA:\r\n");
               

            }
            else if (export)
            {
                Utility.WriteLog("Exporting customers from HaloPSA to Sage");
                clientList = await new HaloClient(Utility.haloInstance).GetClients(0);
                customerLog.AppendText("Exporting customers from HaloPSA to Sage:\r\n");

            }
            else if (all)
            {
                Utility.WriteLog("Checking that all customer records in HaloPSA exist in Sage");
                clientList = await new HaloClient(Utility.haloInstance).GetClients(0);
                customerLog.AppendText("The following Customer records exist in HaloPSA but do not match a Customer record in Sage:\r\n");

            }
            else
            {
                Utility.WriteLog("Checking that all customer records with an invoice exist in HaloPSA exist in Sage");
                clientList = await new HaloClient(Utility.haloInstance).GetClients(0);
                customerLog.AppendText("The following Customer records have invoices in HaloPSA but do not match a Customer record in Sage:\r\n");

            }

            //load taxes
            List<Tax> taxlist = await new HaloClient(Utility.haloInstance).GetTaxes();

            // An exception anywhere outside the per-client handler ends both passes and is logged
            // as Error 3. The trailing blank line is still appended to customerLog afterwards.
            try
            {
                Utility.WriteLog("Connecting to Sage Database");
                SalesRecord oSalesRecord = sageWorkSpace.CreateObject("SalesRecord");
                onRecord = oSalesRecord.MoveFirst();
                // When the Sage sales ledger is empty, MoveFirst returns false: only an import, which
                // has nothing to read, is skipped; the Halo clients are still checked or exported.
                if (onRecord || !import)
                {
                    // Halo-to-Sage pass: for each Halo client the whole ledger is scanned from the
                    // first record, so the number of record reads is the client count times the
                    // Sage record count.
                    if (!import)
                    {
                        Utility.WriteLog("Checking " + clientList.record_count + " records");
                        customerLog.AppendText("Checking " + clientList.record_count + " records\r\n");

                        foreach (Area c in clientList.clients)
                        {
                            try
                            {
                                bool customerFound = false;
                                // The scan does not stop at a match. After the first name match
                                // copies the Sage reference into an empty accountsid, later
                                // records with the same name fail the IsNullOrEmpty test, so each
                                // client is written back to Halo at most once per run.
                                while (onRecord)
                                {

                                    string sageName = oSalesRecord.Fields.Item("NAME").Value;
                                    string sageAccId = oSalesRecord.Fields.Item("ACCOUNT_REF").Value;

                                    // The account reference is compared with ==, which is
                                    // case-sensitive, and it is tested before the name for each
                                    // record.
                                    if (c.accountsid != null && sageAccId == c.accountsid)
                                    {
                                        Utility.WriteLog("Found Halo customer in Sage by Accounts ID - " + c.name);
                                        customerFound = true;
                                    }
                                    else if (c.name != null && sageName == c.name)
                                    {
                                        customerFound = true;

                                        Utility.WriteLog("Found Halo customer in Sage by name - " + c.name);
                                        // Only a Halo client whose accounts ID is empty or null
                                        // gets the Sage reference copied back; a client with any
                                        // other accounts ID is left as it is even though its name
                                        // matched.
                                        if (string.IsNullOrEmpty(c.accountsid))
                                        {
                                            c.accountsid = sageAccId;

                                            await new HaloClient(Utility.haloInstance).CreateClient(c); //create the client on Halo using the method we already have - just replacing the account id
                                        }
                                    }
                                    onRecord = oSalesRecord.MoveNext();
                                }
                                // Rewinds for the next client. On an empty ledger this stays
                                // false, so the scan above is skipped and the client counts as
                                // missing.
                                onRecord = oSalesRecord.MoveFirst();
                                if (!customerFound)
                                {
                                    if (export)
                                    {

                                        oSalesRecord.AddNew();
                                        // The new Sage reference is HALO followed by the Halo id;
                                        // for example, id 42 gives HALO42. The accounts ID saved
                                        // back to Halo is read from the record after Update, not
                                        // taken from this string.
                                        oSalesRecord.Fields.Item("Account_Ref").Value = "HALO" + c.id;
                                        oSalesRecord.Fields.Item("NAME").Value = c.name;
                                        oSalesRecord.Fields.Item("Def_Nom_Code").Value = "4000";
                                        Utility.WriteLog("Creating customer in Sage - " + c.name);
                                        customerLog.AppendText("Creating customer in Sage - " + c.name + "(Halo ID=" + c.id + ")\r\n");
                                        // When Update returns false, the Halo client is left
                                        // unchanged and only the failure is logged.
                                        if (oSalesRecord.Update())
                                        {
                                            c.accountsid = oSalesRecord.Fields.Item("ACCOUNT_REF").Value;
                                            await new HaloClient(Utility.haloInstance).CreateClient(c); //create the client on Halo using the method we already have
                                            Utility.WriteLog("Customer created in Sage - " + c.name);
                                            customerLog.AppendText("Customer created in Sage - " + c.name + "(ID=" + c.id + ")\r\n");
                                        }
                                        else
                                        {
                                            Utility.WriteLog("Create customer failed - " + c.name);
                                            customerLog.AppendText("Create customer failed - " + c.name + "(Halo ID=" + c.id + ")\r\n");
                                        }
                                        // The added record is now the current one, so rewind
                                        // again for the next client.
                                        onRecord = oSalesRecord.MoveFirst();

                                    }
                                    else
                                    {
                                        Utility.WriteLog("Customer not Found in Sage- " + c.name);
                                        customerLog.AppendText("Customer not Found in Sage- " + c.name + "(Halo ID=" + c.id + ")\r\n");

                                    }

                                }

                            }
                            catch (Exception ex)
                            {
                              Utility.WriteLog("Error 2 - " + ex.Message);
                              // A failure for one client is logged and the cursor rewound, so the
                              // loop continues with the next client instead of ending the pass.
                              onRecord = oSalesRecord.MoveFirst();

                            }
                        }
                    }

                    // The Sage-to-Halo pass runs for the check modes and for import; an export
                    // only runs the pass above. Import wins when both are set.
                    if (import || !export)
                    {
                        // Sage-to-Halo pass over every ledger record. Records whose INACTIVE_FLAG
                        // equals 1 are skipped entirely, including the Halo search.
                        onRecord = oSalesRecord.MoveFirst();
                        while (onRecord)
                        {
                            //Check Inactive
                            if (oSalesRecord.Fields.Item("INACTIVE_FLAG").Value != 1)
                            {
                                string customerName = oSalesRecord.Fields.Item("NAME").Value;
                                string sageAccId = oSalesRecord.Fields.Item("ACCOUNT_REF").Value;
                                string address1 = oSalesRecord.Fields.Item("Address_1").Value;
                                string address2 = oSalesRecord.Fields.Item("Address_2").Value;
                                string address3 = oSalesRecord.Fields.Item("Address_3").Value;
                                string address4 = oSalesRecord.Fields.Item("Address_4").Value;
                                string address5 = oSalesRecord.Fields.Item("Address_5").Value;
                                string email = oSalesRecord.Fields.Item("E_MAIL").Value;


                                bool customerFound = false;
                                // Replaced by the matched client. When no client matches it
                                // remains a new Area, and customerFound alone marks the miss.
                                Area tClient = new Area(); 

                                // Check if the customer already exists in Halo
                                foreach (Area c in clientList.clients)
                                {
                                    // Check if the name is identical
                                    if (!String.IsNullOrWhiteSpace(c.name) && c.name.Equals(customerName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // The first Halo client in list order that matches by name
                                        // or by accounts ID wins, with both comparisons ignoring
                                        // case. These are the same objects the first pass used, so
                                        // in a check mode any accounts IDs filled in there are
                                        // already visible here.
                                        tClient = c;
                                        customerFound = true;
                                        break;
                                    }
                                    // Check if the accounts id is identical
                                    if (!String.IsNullOrWhiteSpace(c.accountsid) && c.accountsid.Equals(sageAccId, StringComparison.OrdinalIgnoreCase))
                                    {
                                        tClient = c;
                                        customerFound = true;
                                        break;
                                    }
                                }

                                
                                // We found a DB related to this customer, but it doesn't match for some reason, so we need to fix it, or just log that it doesn't match
                                if (!customerFound || sageAccId != tClient.accountsid)
                                {
                                    // The customer exists, but doesn't match, we want to update it
                                    if (import)
                                    {
                                        // The mismatch test above uses a case-sensitive !=, so a
                                        // case-only difference counts. Sage ABC01 against Halo
                                        // abc01 passes the search, then is updated to ABC01 on
                                        // import or reported in a check mode.
                                        if (customerFound)
                                        {

                                            // The name is overwritten too, so a name that matched
                                            // while ignoring case takes Sage's exact casing in
                                            // Halo.
                                            tClient.accountsid = sageAccId;
                                            tClient.name = customerName;

                                            // The existing client, with its own id, is sent to
                                            // CreateClient, and the returned client replaces
                                            // tClient for the log line.
                                            tClient = await new HaloClient(Utility.haloInstance).CreateClient(tClient);
                                            Utility.WriteLog("Customer updated in Halo - " + customerName);
                                            customerLog.AppendText("Customer updated in Halo - " + customerName + "(Halo ID=" + tClient.id + ")\r\n");
                                        }
                                        else
                                        {
                                            //create a new customer and add it to halo
                                            Area newClient = new Area();
                                            newClient.accountsid = sageAccId;
                                            newClient.name = customerName;
                                            newClient.id = null;
                                            newClient.toplevel_id = null;
                                            newClient.toplevel_name = null;

                                            newClient.newclient_delivery_address = new AddressStore();
                                            newClient.newclient_delivery_address.line1 = address1;
                                            newClient.newclient_delivery_address.line2 = address2;
                                            newClient.newclient_delivery_address.line3 = address3;
                                            newClient.newclient_delivery_address.line4 = address4;
                                            newClient.newclient_delivery_address.postcode = address5;

                                            newClient.accountsemailaddress = email;
                                            

                                            // The created client is not added to clientList, so
                                            // later Sage records in this run are matched only
                                            // against the list as first loaded.
                                            newClient = await new HaloClient(Utility.haloInstance).CreateClient(newClient); //create the client on Halo using the method we already have - just replacing the account id
                                            Utility.WriteLog("Customer created/updated in Halo - " + customerName);
                                            customerLog.AppendText("Customer created/updated in Halo - " + customerName + "(Halo ID=" + newClient.id + ")\r\n");
                                            
                                            
                                        }
                                        
                                    }
                                    else
                                    {
                                        // In check modes this message covers both a client that is
                                        // absent and one that matched but carries a different
                                        // accounts ID.
                                        Utility.WriteLog("Customer not found in Halo - " + customerName + " (Sage ID=" + sageAccId + ")");
                                        customerLog.AppendText("Customer not found in Halo - " + customerName + " (Sage ID=" + sageAccId + ")\r\n");
                                    }

                                }
                                else
                                {
                                    // A full match is written only to the file log, not to
                                    // customerLog.
                                    Utility.WriteLog("Customer found in Halo - " + customerName);
                                }


                            }

                            onRecord = oSalesRecord.MoveNext();
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Utility.WriteLog("Error 3 - " + ex.Message);
            }
            customerLog.AppendText("\r\n");
        }


        // checks if a customer Halo ID # exists in Sage
        private async Task<string> checkOneCustomer(int customer_id)
        {
            // Holds the result: it stays empty when the Halo client is missing, has no accounts
            // ID, or no Sage record has that reference. Otherwise it takes the reference from the
            // matched record. It relies on a connected sageWorkSpace from one of the connect
            // methods.
            string sageAccountRef = "";

            // first get the halo customer record we are checking with
            Area client = await new HaloClient(Utility.haloInstance).GetOneClient(customer_id);
            if (client != null && !string.IsNullOrEmpty(client.accountsid))
            {
                // next search the database for an account with that particular accounts id
                SalesRecord oSalesRecord = sageWorkSpace.CreateObject("SalesRecord");
                // Setting ACCOUNT_REF on a new record supplies the key that Find searches on. On
                // success the returned reference is read back from the record that Find positioned
                // on.
                oSalesRecord.Fields.Item("ACCOUNT_REF").Value = client.accountsid;
                if (oSalesRecord.Find(false))
                {
                    sageAccountRef = oSalesRecord.Fields.Item("ACCOUNT_REF").Value;
                    Utility.WriteLog("Customer found in Sage - " + client.name);
                }
            }
            return sageAccountRef;


        }
    }
}

namespace Selrevik.Sage50CanadaSync
{
    partial class SyncSage50UK
    {
        /// <summary>
        /// Creates the window's three tabs, their buttons and logs, and wires each handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.sagePage = new System.Windows.Forms.TabControl();
            this.CustomersTab = new System.Windows.Forms.TabPage();
            this.customersGroupBox = new System.Windows.Forms.GroupBox();
            this.checkAllCustomersButton = new System.Windows.Forms.Button();
            this.checkInvoicedCustomersButton = new System.Windows.Forms.Button();
            this.importCustomersButton = new System.Windows.Forms.Button();
            this.exportCustomersButton = new System.Windows.Forms.Button();
            this.customerLog = new System.Windows.Forms.TextBox();
            this.ItemsTab = new System.Windows.Forms.TabPage();
            this.itemsGroupBox = new System.Windows.Forms.GroupBox();
            this.checkItemsButton = new System.Windows.Forms.Button();
            this.importItemsButton = new System.Windows.Forms.Button();
            this.itemGroupImportLabel = new System.Windows.Forms.Label();
            this.itemGroupImportCombo = new System.Windows.Forms.ComboBox();
            this.exportItemsButton = new System.Windows.Forms.Button();
            this.checkChargeRatesButton = new System.Windows.Forms.Button();
            this.itemLog = new System.Windows.Forms.TextBox();
            this.InvoicesTab = new System.Windows.Forms.TabPage();
            this.invoicesGroupBox = new System.Windows.Forms.GroupBox();
            this.invoiceSelection = new System.Windows.Forms.TextBox();
            this.postInvoiceButton = new System.Windows.Forms.Button();
            this.postAllInvoicesButton = new System.Windows.Forms.Button();
            this.paymentInvoiceSelection = new System.Windows.Forms.TextBox();
            this.checkPaymentsButton = new System.Windows.Forms.Button();
            this.checkAllPaymentsButton = new System.Windows.Forms.Button();
            this.testSqlConnectionButton = new System.Windows.Forms.Button();
            this.sdkPosterButton = new System.Windows.Forms.Button();
            this.SageAlertsCheckbox = new System.Windows.Forms.CheckBox();
            this.invoiceTextBox = new System.Windows.Forms.TextBox();
            this.sagePage.SuspendLayout();
            this.SuspendLayout();
            //
            // sagePage
            //
            this.sagePage.Controls.Add(this.CustomersTab);
            this.sagePage.Controls.Add(this.ItemsTab);
            this.sagePage.Controls.Add(this.InvoicesTab);
            this.sagePage.Dock = System.Windows.Forms.DockStyle.Fill;
            //
            // CustomersTab
            //
            this.CustomersTab.Text = "Customers";
            this.CustomersTab.Controls.Add(this.customerLog);
            this.CustomersTab.Controls.Add(this.customersGroupBox);
            this.customersGroupBox.Text = "Customers";
            this.customersGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.customersGroupBox.Height = 90;
            this.customersGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] { this.checkAllCustomersButton, this.checkInvoicedCustomersButton, this.importCustomersButton, this.exportCustomersButton });
            this.checkAllCustomersButton.Text = "Check all customers";
            this.checkAllCustomersButton.SetBounds(10, 20, 210, 25);
            this.checkAllCustomersButton.Click += new System.EventHandler(this.checkAllCustomersButton_Click);
            this.checkInvoicedCustomersButton.Text = "Check customers with invoices";
            this.checkInvoicedCustomersButton.SetBounds(230, 20, 210, 25);
            this.checkInvoicedCustomersButton.Click += new System.EventHandler(this.checkInvoicedCustomersButton_Click);
            this.importCustomersButton.Text = "Import customers from Sage";
            this.importCustomersButton.SetBounds(10, 52, 210, 25);
            this.importCustomersButton.Click += new System.EventHandler(this.importCustomersButton_Click);
            this.exportCustomersButton.Text = "Export customers to Sage";
            this.exportCustomersButton.SetBounds(230, 52, 210, 25);
            this.exportCustomersButton.Click += new System.EventHandler(this.exportCustomersButton_Click);
            this.customerLog.Multiline = true;
            this.customerLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.customerLog.Dock = System.Windows.Forms.DockStyle.Fill;
            //
            // ItemsTab
            //
            this.ItemsTab.Text = "Items";
            this.ItemsTab.Controls.Add(this.itemLog);
            this.ItemsTab.Controls.Add(this.itemsGroupBox);
            this.itemsGroupBox.Text = "Items";
            this.itemsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.itemsGroupBox.Height = 120;
            this.itemsGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] { this.checkItemsButton, this.importItemsButton, this.itemGroupImportLabel, this.itemGroupImportCombo, this.exportItemsButton, this.checkChargeRatesButton });
            this.checkItemsButton.Text = "Check items";
            this.checkItemsButton.SetBounds(10, 20, 210, 25);
            this.checkItemsButton.Click += new System.EventHandler(this.checkItemsButton_Click);
            this.exportItemsButton.Text = "Export items to Sage";
            this.exportItemsButton.SetBounds(230, 20, 210, 25);
            this.exportItemsButton.Click += new System.EventHandler(this.exportItemsButton_Click);
            this.importItemsButton.Text = "Import items from Sage";
            this.importItemsButton.SetBounds(10, 52, 210, 25);
            this.importItemsButton.Click += new System.EventHandler(this.importItemsButton_Click);
            this.itemGroupImportLabel.Text = "Item group for imported items:";
            this.itemGroupImportLabel.SetBounds(230, 56, 190, 20);
            this.itemGroupImportCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.itemGroupImportCombo.SetBounds(430, 52, 180, 25);
            this.checkChargeRatesButton.Text = "Check charge rates on invoices";
            this.checkChargeRatesButton.SetBounds(10, 84, 210, 25);
            this.checkChargeRatesButton.Click += new System.EventHandler(this.checkChargeRatesButton_Click);
            this.itemLog.Multiline = true;
            this.itemLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.itemLog.Dock = System.Windows.Forms.DockStyle.Fill;
            //
            // InvoicesTab
            //
            this.InvoicesTab.Text = "Invoices";
            this.InvoicesTab.Controls.Add(this.invoiceTextBox);
            this.InvoicesTab.Controls.Add(this.invoicesGroupBox);
            this.invoicesGroupBox.Text = "Invoices";
            this.invoicesGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.invoicesGroupBox.Height = 150;
            this.invoicesGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] { this.invoiceSelection, this.postInvoiceButton, this.postAllInvoicesButton, this.paymentInvoiceSelection, this.checkPaymentsButton, this.checkAllPaymentsButton, this.testSqlConnectionButton, this.sdkPosterButton, this.SageAlertsCheckbox });
            this.invoiceSelection.SetBounds(10, 22, 100, 25);
            this.postInvoiceButton.Text = "Post invoice (ID)";
            this.postInvoiceButton.SetBounds(120, 20, 210, 25);
            this.postInvoiceButton.Click += new System.EventHandler(this.postInvoiceButton_Click);
            this.postAllInvoicesButton.Text = "Post all unposted invoices";
            this.postAllInvoicesButton.SetBounds(340, 20, 210, 25);
            this.postAllInvoicesButton.Click += new System.EventHandler(this.postAllInvoicesButton_Click);
            this.paymentInvoiceSelection.SetBounds(10, 54, 100, 25);
            this.checkPaymentsButton.Text = "Check invoice payments (ID)";
            this.checkPaymentsButton.SetBounds(120, 52, 210, 25);
            this.checkPaymentsButton.Click += new System.EventHandler(this.checkPaymentsButton_Click);
            this.checkAllPaymentsButton.Text = "Check all invoice payments";
            this.checkAllPaymentsButton.SetBounds(340, 52, 210, 25);
            this.checkAllPaymentsButton.Click += new System.EventHandler(this.checkAllPaymentsButton_Click);
            this.testSqlConnectionButton.Text = "Test SQL connection";
            this.testSqlConnectionButton.SetBounds(120, 84, 210, 25);
            this.testSqlConnectionButton.Click += new System.EventHandler(this.testSqlConnectionButton_Click);
            this.sdkPosterButton.Text = "SDK poster";
            this.sdkPosterButton.SetBounds(340, 84, 210, 25);
            this.sdkPosterButton.Click += new System.EventHandler(this.sdkPosterButton_Click);
            this.SageAlertsCheckbox.Text = "Show SDK alerts as message boxes";
            this.SageAlertsCheckbox.SetBounds(120, 116, 300, 25);
            this.invoiceTextBox.Multiline = true;
            this.invoiceTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.invoiceTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            //
            // SyncSage50UK
            //
            this.ClientSize = new System.Drawing.Size(720, 520);
            this.Controls.Add(this.sagePage);
            this.Text = "Sage 50 UK Sync";
            this.Shown += new System.EventHandler(this.HaloMain_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SyncSage50UK_FormClosing);
            this.sagePage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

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
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.button5 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button10 = new System.Windows.Forms.Button();
            this.button11 = new System.Windows.Forms.Button();
            this.customerLog = new System.Windows.Forms.TextBox();
            this.ItemsTab = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.button4 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.itemGroupImportCombo = new System.Windows.Forms.ComboBox();
            this.button12 = new System.Windows.Forms.Button();
            this.button15 = new System.Windows.Forms.Button();
            this.itemLog = new System.Windows.Forms.TextBox();
            this.InvoicesTab = new System.Windows.Forms.TabPage();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.invoiceSelection = new System.Windows.Forms.TextBox();
            this.button9 = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button6 = new System.Windows.Forms.Button();
            this.button13 = new System.Windows.Forms.Button();
            this.m_projectButton = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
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
            this.CustomersTab.Controls.Add(this.groupBox2);
            this.groupBox2.Text = "Customers";
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Height = 90;
            this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] { this.button5, this.button2, this.button10, this.button11 });
            this.button5.Text = "Check all customers";
            this.button5.SetBounds(10, 20, 210, 25);
            this.button5.Click += new System.EventHandler(this.button5_Click);
            this.button2.Text = "Check customers with invoices";
            this.button2.SetBounds(230, 20, 210, 25);
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.button10.Text = "Import customers from Sage";
            this.button10.SetBounds(10, 52, 210, 25);
            this.button10.Click += new System.EventHandler(this.button10_Click);
            this.button11.Text = "Export customers to Sage";
            this.button11.SetBounds(230, 52, 210, 25);
            this.button11.Click += new System.EventHandler(this.button11_Click);
            this.customerLog.Multiline = true;
            this.customerLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.customerLog.Dock = System.Windows.Forms.DockStyle.Fill;
            //
            // ItemsTab
            //
            this.ItemsTab.Text = "Items";
            this.ItemsTab.Controls.Add(this.itemLog);
            this.ItemsTab.Controls.Add(this.groupBox3);
            this.groupBox3.Text = "Items";
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox3.Height = 120;
            this.groupBox3.Controls.AddRange(new System.Windows.Forms.Control[] { this.button4, this.button3, this.label1, this.itemGroupImportCombo, this.button12, this.button15 });
            this.button4.Text = "Check items";
            this.button4.SetBounds(10, 20, 210, 25);
            this.button4.Click += new System.EventHandler(this.button4_Click);
            this.button12.Text = "Export items to Sage";
            this.button12.SetBounds(230, 20, 210, 25);
            this.button12.Click += new System.EventHandler(this.button12_Click);
            this.button3.Text = "Import items from Sage";
            this.button3.SetBounds(10, 52, 210, 25);
            this.button3.Click += new System.EventHandler(this.button3_Click);
            this.label1.Text = "Item group for imported items:";
            this.label1.SetBounds(230, 56, 190, 20);
            this.itemGroupImportCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.itemGroupImportCombo.SetBounds(430, 52, 180, 25);
            this.button15.Text = "Check charge rates on invoices";
            this.button15.SetBounds(10, 84, 210, 25);
            this.button15.Click += new System.EventHandler(this.button6_Click);
            this.itemLog.Multiline = true;
            this.itemLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.itemLog.Dock = System.Windows.Forms.DockStyle.Fill;
            //
            // InvoicesTab
            //
            this.InvoicesTab.Text = "Invoices";
            this.InvoicesTab.Controls.Add(this.invoiceTextBox);
            this.InvoicesTab.Controls.Add(this.groupBox4);
            this.groupBox4.Text = "Invoices";
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox4.Height = 150;
            this.groupBox4.Controls.AddRange(new System.Windows.Forms.Control[] { this.invoiceSelection, this.button9, this.button8, this.textBox1, this.button6, this.button13, this.m_projectButton, this.button1, this.SageAlertsCheckbox });
            this.invoiceSelection.SetBounds(10, 22, 100, 25);
            this.button9.Text = "Post invoice (ID)";
            this.button9.SetBounds(120, 20, 210, 25);
            this.button9.Click += new System.EventHandler(this.button9_Click);
            this.button8.Text = "Post all unposted invoices";
            this.button8.SetBounds(340, 20, 210, 25);
            this.button8.Click += new System.EventHandler(this.button8_Click);
            this.textBox1.SetBounds(10, 54, 100, 25);
            this.button6.Text = "Check invoice payments (ID)";
            this.button6.SetBounds(120, 52, 210, 25);
            this.button6.Click += new System.EventHandler(this.button6_Click_2);
            this.button13.Text = "Check all invoice payments";
            this.button13.SetBounds(340, 52, 210, 25);
            this.button13.Click += new System.EventHandler(this.button6_Click_1);
            this.m_projectButton.Text = "Test SQL connection";
            this.m_projectButton.SetBounds(120, 84, 210, 25);
            this.m_projectButton.Click += new System.EventHandler(this.m_projectButton_Click);
            this.button1.Text = "SDK poster";
            this.button1.SetBounds(340, 84, 210, 25);
            this.button1.Click += new System.EventHandler(this.button1_Click);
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

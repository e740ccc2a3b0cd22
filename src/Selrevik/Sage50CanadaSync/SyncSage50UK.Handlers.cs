/*
 * Event handlers and helpers for a sync form that compares and moves data between a Sage 50 ledger
 * (through SageDataObject and SimplySDK) and a remote service reached through HaloClient. Buttons
 * route into checkCustomers, checkItems, checkChargeRates, PostInvoice and CheckPaid, and flag
 * combinations pick the check, import or export mode. The form-level fields sageWorkSpace,
 * lookup_list, taxList, assetGroup_list and onRecord are shared across these methods. itemLog and
 * invoiceTextBox act as output logs. Read, Write and Add give late-bound access to SDK records
 * whose static type is object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using SageDataObject340;
using System.Threading.Tasks;
using System.Windows.Forms;
using SimplySDK;
using SimplySDK.InventoryModule;
using System.Net.Http;

namespace Selrevik.Sage50CanadaSync
{
	public partial class SyncSage50UK : Form
	{
		/// <summary>
		/// When all is true, every charge rate with a nonzero code in lookup fid 17 is checked.
		/// When it is false, only codes used on invoice detail rows with idihid above zero are
		/// checked. Each row's fvalue2 is tried as an inventory part code in Sage, and rows that
		/// fail are written to itemLog by fvalue and fcode, followed by one blank line.
		/// </summary>
		private void checkChargeRates(bool all)
		{
			DataTable dt;
			if (all)
			{
				dt = Utility.RunSQLQuery("select fvalue,fcode,fvalue2 from lookup where fid=17 and fcode<>0 order by fvalue asc");
				itemLog.AppendText("The following Charge Rate records exist in GarneTix but do not match an Inventory record in Sage:\r\n");
			}
			else
			{
				dt = Utility.RunSQLQuery("select fvalue,fcode,fvalue2 from lookup where fid=17 and fcode<>0 and fcode in (select IDActionCode from invoicedetail where idihid>0) order by fvalue asc ");
				itemLog.AppendText("The following Charge Rate records exist on invoices in GarneTix but do not match an Inventory record in Sage:\r\n");
			}
			foreach (DataRow r in dt.Rows)
			{
				PosterResponse results = new PosterResponse();
				InventoryLedger InvLed = null;
				try
				{
					// The database is opened again for every charge-rate row. Messages from a
					// failed open or lookup are collected in results and listed with the row
					// below, so failed rows do not look the same as matched ones.
					if (SDKInstanceManager.Instance.OpenDatabase(Utility.GetINISageDatapath(), Utility.GetINISageUsername(), Utility.SagePassword, true, "GarneTix", "GarneTix", 1))
					{
						// The alert handler is set after each open and before the ledger is
						// opened. With the checkbox cleared, NoAlerts replaces SDK prompts.
						// Otherwise MessageBoxAlert shows them.
						if (SageAlertsCheckbox.Checked == false)
						{
							NoAlerts Alerts = new NoAlerts();
							SDKInstanceManager.Instance.SetAlertImplementation(Alerts);
						}
						else
						{
							SDKInstanceManager.Instance.SetAlertImplementation(MessageBoxAlert.Instance);
						}
						InvLed = SDKInstanceManager.Instance.OpenInventoryLedger();
						if (InvLed == null)
						{
							// A null ledger is turned into an exception so the outer catch records
							// its message against this row.
							throw new SimplyNoAccessException();
						}
						try
						{
							// A charge rate is reported as missing only when LoadByPartCode
							// returns false for its fvalue2 part code. A lookup that throws is
							// listed with its message instead.
							if (!InvLed.LoadByPartCode(r["fvalue2"].ToString()))
							{
								itemLog.AppendText(r["fvalue"].ToString() + "(ID=" + r["fcode"].ToString() + ")\r\n");
							}
						}
						catch (Exception e)
						{
							results.Messages.Add("Lookup FAILED: " + e.Message);
						}
					}
					else
					{
						results.Messages.Add("Cannot open the Sage database");
					}
				}
				catch (Exception e)
				{
					results.Messages.Add(e.Message);
				}
				// A row that matched and raised no errors has no messages, so it prints nothing
				// here.
				foreach (string message in results.Messages)
				{
					itemLog.AppendText(r["fvalue"].ToString() + "(ID=" + r["fcode"].ToString() + ") - " + message + "\r\n");
				}

			}
			itemLog.AppendText("\r\n");
		}
		/// <summary>
		/// Only single quotes are changed, each doubled for use inside a SQL string literal, so
		/// O'Neil becomes O''Neil.
		/// </summary>
		private string escapeSQL(string sql)
		{
			return sql.Replace("'", "''");
		}

		private async void checkTax(bool import)
		{
		}

		/// <summary>
		/// taxList is replaced with the full list returned by GetTaxes.
		/// </summary>
		private async Task getTaxRates()
		{
			HaloClient hc = new HaloClient(Utility.haloInstance);
			taxList = await hc.GetTaxes();

		}
		/// <summary>
		/// The remote lookup list is loaded first, then every Sage nominal record is walked with
		/// the shared onRecord flag. A nominal whose ACCOUNT_REF is absent from lookup_list is
		/// created as a lookup 67 entry carrying its ref and name.
		/// </summary>
		private async Task getNominals()
		{
			HaloClient hc = new HaloClient(Utility.haloInstance);
			lookup_list = await hc.getLookups();

			try
			{
				NominalRecord oNominalRecord = sageWorkSpace.CreateObject("NominalRecord");
				onRecord = oNominalRecord.MoveFirst();
				while (onRecord)
				{
					Lookup record = new Lookup()
					{
						lookupid = 67,
						id = null,
						value2 = oNominalRecord.Fields.Item("ACCOUNT_REF").Value,
						name = oNominalRecord.Fields.Item("NAME").Value
					};

					int nominal_type = oNominalRecord.Fields.Item("ACCOUNT_TYPE").Value;

					bool found = false;
					foreach (Lookup l in lookup_list)
					{
						// The match is by value2 only and ignores case, so a stored "abc1" counts
						// as a match for Sage ref "ABC1".
						if (l.value2.Equals(record.value2, StringComparison.OrdinalIgnoreCase))
						{
							found = true;
						}
					}
					if (!found)
					{
						// The returned record replaces the local one, and an id above zero is
						// taken as success. Only then is it added to lookup_list, so a repeated
						// ref later in the same walk is not created twice.
						record = await hc.CreateLookup(record);
						if (record.id > 0)
						{
							Utility.WriteLog("Nominal Code added to Halo - " + record.name);
							itemLog.AppendText("Nominal Code added to Halo - " + record.name + "\r\n");
							lookup_list.Add(record);
						}
					}


					onRecord = oNominalRecord.MoveNext();
				}
			}
			catch (Exception e)
			{
				// An exception ends the walk, so nominals after the failing record are not checked
				// in this call, and the error goes only to the log file.
				Utility.WriteLog("Error checking lookups - " + e.Message);
			}
		}

		/// <summary>
		/// Group names are appended to whatever itemGroupImportCombo already holds.
		/// </summary>
		private async Task getAssetGroups()
		{
			HaloClient hc = new HaloClient(Utility.haloInstance);
			assetGroup_list = await hc.GetAssetGroups();
			foreach (AssetGroup h in assetGroup_list)
			{
				itemGroupImportCombo.Items.Add(h.name);
			}
			if (itemGroupImportCombo.Items.Count > 0)
			{
				// The first asset group is selected, so importItemsButton's check for a selected item
				// group passes whenever any group was loaded.
				itemGroupImportCombo.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// Across these handlers, checkCustomers gets (true,false,false) here, (false,false,false)
		/// for invoiced customers, (false,false,true) for import and (false,true,false) for export.
		/// At most one flag is ever true.
		/// </summary>
		private void checkAllCustomersButton_Click(object sender, EventArgs e)
		{
			checkCustomers(true, false, false);
		}

		private void checkInvoicedCustomersButton_Click(object sender, EventArgs e)
		{
			checkCustomers(false, false, false);
		}

		private bool checkOneItem(string itemname)
		{


			return true;
		}

		private void checkItemsButton_Click(object sender, EventArgs e)
		{
			checkItems(true, false, false);
		}

		private void importItemsButton_Click(object sender, EventArgs e)
		{
			// Import needs a chosen asset group, which getAssetGroups preselects when any group
			// loads.
			if (itemGroupImportCombo.SelectedIndex < 0)
			{
				MessageBox.Show("Please select an Item Group");
				return;
			}
			checkItems(false, false, true);
		}



		/// <summary>
		/// The button stays disabled while the invoice is fetched and posted, so a second click
		/// cannot start a parallel post. A non-empty invoicenumber is read as an earlier Sage
		/// posting, and PostInvoice gets true only after the user confirms a repost.
		/// </summary>
		private async void postInvoiceButton_Click(object sender, EventArgs e)
		{
			try
			{
				postInvoiceButton.Enabled = false;
				// int.Parse throws FormatException for non-numeric input. That case only writes to
				// the console, and postInvoiceButton is re-enabled in finally.
				int invoice_no = int.Parse(invoiceSelection.Text);
				HaloClient hc = new HaloClient(Utility.haloInstance);
				InvoiceHeader ih = await hc.GetOneInvoice(invoice_no);
				if (!string.IsNullOrWhiteSpace(ih.invoicenumber))
				{
					DialogResult res = MessageBox.Show("This invoice is already in Sage 50 (ID " + ih.invoicenumber + "). Are you sure you want to create it again?", "Confirmation",
		MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
					if (res == DialogResult.OK)
					{
						await PostInvoice(ih, true);
					}
					if (res == DialogResult.Cancel)
					{
						// Returning on Cancel still runs the finally block, so the button is
						// re-enabled.
						return;
					}
				}
				else

					await PostInvoice(ih, false);
			}
			catch (FormatException)
			{

				System.Console.WriteLine("Invoice not found");
			}
			finally
			{
				postInvoiceButton.Enabled = true;
			}

		}

		private async void postAllInvoicesButton_Click(object sender, EventArgs e)
		{
			postAllInvoicesButton.Enabled = false;
			try
			{
				HaloClient hc = new HaloClient(Utility.haloInstance);
				// Invoices are posted one at a time, each awaited before the next begins. The
				// empty message depends on record_count, not on the length of the invoices list.
				InvoiceHeader_View invoiceHeader_List = await hc.GetInvoices(false, 0);
				foreach (InvoiceHeader o in invoiceHeader_List.invoices)
				{
					await PostInvoice(o, false);
				}
				if (invoiceHeader_List.record_count == 0)
				{
					invoiceTextBox.AppendText("No invoices found for posting to Sage\r\n");
				}
			}
			finally
			{
				// The button is re-enabled even when a post throws. No catch is present, so the
				// exception still leaves this handler.
				postAllInvoicesButton.Enabled = true;
			}
		}



		private void button7_Click(object sender, EventArgs e)
		{
			checkChargeRates(true);
		}

		private void checkChargeRatesButton_Click(object sender, EventArgs e)
		{
			checkChargeRates(false);
		}

		private void importCustomersButton_Click(object sender, EventArgs e)
		{
			checkCustomers(false, false, true);
		}

		private void exportCustomersButton_Click(object sender, EventArgs e)
		{
			checkCustomers(false, true, false);
		}

		private void exportItemsButton_Click(object sender, EventArgs e)
		{
			checkItems(false, true, false);
		}

		private void button7_Click_1(object sender, EventArgs e)
		{
			checkTax(true);
		}

		private async void button14_Click(object sender, EventArgs e)
		{
			checkTax(false);
		}



		/// <summary>
		/// Late-bound access to an SDK record's Fields collection, for objects whose static type is
		/// only object.
		/// </summary>
		public static void Write(object oObject, string fname, object value)
		{
			((Fields)oObject.GetType().InvokeMember("Fields", BindingFlags.GetProperty, null, oObject, null)).Item(fname).Value = value;
		}

		/// <summary>
		/// Fields is fetched by reflection, and then the named item's Value is returned as object.
		/// Callers convert it with Convert or ToString.
		/// </summary>
		public static object Read(object oObject, string fname)
		{
			return ((Fields)oObject.GetType().InvokeMember("Fields", BindingFlags.GetProperty, null, oObject, null)).Item(fname).Value;
		}
		/// <summary>
		/// The parameterless Add method is invoked by name, and whatever it returns is passed back.
		/// </summary>
		public static object Add(object oObject)
		{
			return oObject.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, oObject, null);
		}

		/// <summary>
		/// Invoices from GetInvoices(true, 1) go through CheckPaid one at a time, each awaited in
		/// turn.
		/// </summary>
		private async void checkAllPaymentsButton_Click(object sender, EventArgs e)
		{
			HaloClient hc = new HaloClient(Utility.haloInstance);
			// The status-check counterpart of postAllInvoicesButton: these invoices go to CheckPaid
			// and are not posted. The empty-list message wording is shared with posting.
			InvoiceHeader_View invoiceHeader_List = await hc.GetInvoices(true, 1);
			foreach (InvoiceHeader o in invoiceHeader_List.invoices)
			{
				await CheckPaid(o);
			}
			if (invoiceHeader_List.record_count == 0)
			{
				invoiceTextBox.AppendText("No invoices found for posting to Sage\r\n");
			}
		}
		/// <summary>
		/// The customer's Sage account comes from checkOneCustomer, where an empty string means no
		/// match. That account is then found through SalesRecord, and its header, split and usage
		/// links are walked. Matching allocations are sent as InvoicePayment records with status 2.
		/// Results appear only in invoiceTextBox and the log, and the return value is false on
		/// every path.
		/// </summary>
		private async Task<bool> CheckPaid(InvoiceHeader invoiceHeader)
		{
			try
			{
				HaloClient hc = new HaloClient(Utility.haloInstance);
				await hc.GetControl();
				string failureString = "";

				List<Tax> taxRates = await hc.GetTaxes();
				SalesRecord oSalesRecord = sageWorkSpace.CreateObject("SalesRecord");
								
				invoiceTextBox.AppendText("\r\nChecking Invoice with GarneTix ID of " + invoiceHeader.id + " for " + invoiceHeader.client_name);
				try
				{
					bool customerFound = false;
					string sageCustomer = await checkOneCustomer((int)invoiceHeader.client_id);
					if (sageCustomer == "")
					{
						failureString += ("GarneTix Customer " + invoiceHeader.client_name + " does not exist in Sage - please ensure customer exists in Sage before posting invoice (name must match exactly).\r\n");
					} else
					{ 
						 oSalesRecord.Fields.Item("Account_Ref").Value = sageCustomer;
						customerFound= oSalesRecord.Find(false);
					}
					// customerFound stays false for an unknown customer as well as for a failed
					// Find, so both cases print the same no-match line.
					if (customerFound)
					{
						HeaderData oHeaderData = oSalesRecord.Link;
						oHeaderData.MoveFirst();
						// Each do/while runs its body before MoveNext is first tested, so the row
						// positioned by MoveFirst is always read. Only headers with TYPE 1 and a
						// positive AMOUNT_PAID, and only splits with a positive AMOUNT_PAID, go on
						// to their usage rows.
						do
						{
							if ((Convert.ToByte(Read(oHeaderData, "TYPE"))) == 1)
							{
								if (Convert.ToDouble(Read(oHeaderData, "AMOUNT_PAID")) > 0)
								{
									SplitData oSplitData = oHeaderData.Link;
									oSplitData.MoveFirst();
									do
									{
										if (Convert.ToDouble(Read(oSplitData, "AMOUNT_PAID")) > 0) {
											UsageData oUsageData = oSplitData.Link;
											oUsageData.MoveFirst();
											do
											{
												// INV_REF is matched against the invoice number
												// stored in GarneTix. Only allocations against that
												// invoice become payments, although every paid
												// invoice on the customer account is walked.
												var header_ref = Read(oHeaderData, "INV_REF").ToString();
												var line_ref = Read(oUsageData, "SPLIT_NUMBER").ToString();
												var amount = Read(oUsageData, "AMOUNT").ToString();
												if (invoiceHeader.invoicenumber == header_ref)
												{
													InvoicePayment record = new InvoicePayment();
													record.invoice_id = invoiceHeader.id;
													record.sage50_reference = line_ref;
													// AMOUNT goes through ToString and double.Parse,
													// both using the current culture, so a usage amount
													// of 125.5 arrives as 125.5.
													record.amount = double.Parse(amount);
													record.status = 2;
													record = await hc.CreateInvoicePayment(record);

													// An id above zero is taken as proof that the
													// payment was created.
													if (record.id > 0)
													{
														Utility.WriteLog("Payment added to Halo - " + record.amount);
														invoiceTextBox.AppendText("Payment added to Halo - " + record.amount + "\r\n");
													}
													else
													{
														Utility.WriteLog("Payment not added to Halo - " + record.amount);
														invoiceTextBox.AppendText("Payment not added to Halo - " + record.amount + "\r\n");
													}
												}


											} while (oUsageData.MoveNext());
										}

									} while (oSplitData.MoveNext());

								}
							}			
							} while (oHeaderData.MoveNext());
					}
					else
					{
						invoiceTextBox.AppendText("The find has not found a match to your criteria");
					}

				} catch (Exception ex)
				{
					// This catch covers the customer lookup and the ledger walk. A failure partway
					// through leaves payments already created in place.
					invoiceTextBox.AppendText("Invoice failed to post, error message is: " + ex.Message + "\r\n");
					Utility.WriteLog("Invoice failed to post3, error message is: " + ex.Message + "\r\n" + ex.StackTrace);
				}

			}
			catch (Exception ex)
			{
				// Failures in GetControl, GetTaxes or CreateObject land here, before the checking
				// line is printed.
				invoiceTextBox.AppendText("Invoice post error, error message is: " + ex.Message + "\r\n");
				Utility.WriteLog("Invoice post error, error message is: " + ex.Message + "\r\n" + ex.StackTrace);
			}
			return false;
		}
		/// <summary>
		/// Parses and fetches the invoice like postInvoiceButton but without disabling the button
		/// or asking for confirmation. Non-numeric input only writes to the console.
		/// </summary>
		private async void checkPaymentsButton_Click(object sender, EventArgs e)
		{
			int invoice_no;
			try
			{
				invoice_no = int.Parse(paymentInvoiceSelection.Text);
				HaloClient hc = new HaloClient(Utility.haloInstance);
				InvoiceHeader ih = await hc.GetOneInvoice(invoice_no);
				await CheckPaid(ih);
			}
			catch (FormatException)
			{
				System.Console.WriteLine("Invoice not found");
			}
		}

		/// <summary>
		/// Exceptions from Disconnect are swallowed, so the form still closes.
		/// </summary>
		private void SyncSage50UK_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
            {
				sageWorkSpace.Disconnect();
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("Invoice not found");
			}
		}

		private void label13_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Designer components are disposed only when disposing is true, and the base call runs in
		/// both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}

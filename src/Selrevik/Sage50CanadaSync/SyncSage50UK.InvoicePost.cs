/*
 * Posts one invoice from the service-management API into the accounting ledger as a sales invoice,
 * then writes the posted state back through HaloClient. PostInvoice fetches the control settings
 * and tax list, looks up the customer's ledger record, and fills an InvoicePost header from that
 * record and the invoice. It then adds one ledger item for each non-group line. Problems are
 * collected into a failure string instead of stopping at the first one, so the user sees every
 * missing customer or item at once. The shared _isPostingInvoice flag keeps two posts from running
 * together on the form.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace Selrevik.Sage50CanadaSync
{
    public partial class SyncSage50UK : Form
    {
        /// <summary>
        /// Returns true only when the ledger accepts the invoice. Every rejection, missing customer
        /// or item, and caught exception ends in false after a message is written to
        /// invoiceTextBox. Passing bypassPostedCheck lets an invoice already flagged as posted be
        /// sent again.
        /// </summary>
        private async Task<bool> PostInvoice(InvoiceHeader invoiceHeader, bool bypassPostedCheck = false)
        {
            // The guard is checked before the try block, so this early return leaves the flag
            // alone for the post that holds it. Every return inside the try reaches the finally
            // that clears the flag.
            if (_isPostingInvoice)
            {
                Utility.WriteLog("Already posting an invoice, cannot post multiple at the same time.");
                return false;
            }
            try
            {
                _isPostingInvoice = true;
                // Control settings are read fresh on every call. A change to the invoice-type or
                // invoice-number options therefore applies to the next post without a restart.
                Control haloConfig = await new HaloClient(Utility.haloInstance).GetControl();
                bool failed = false;
                string failureString = "";
                // The tax list is fetched once per invoice and reused for every line in the
                // tax-matching loop below.
                List<Tax> taxList = await new HaloClient(Utility.haloInstance).GetTaxes();

                SageDataObject340.SalesRecord oSalesRecord = sageWorkSpace.CreateObject("SalesRecord");
                Utility.WriteLog($"Starting invoice post: HaloID={invoiceHeader.id}, Client={invoiceHeader.client_name}({invoiceHeader.client_id})");
                invoiceTextBox.AppendText("\r\nPosting Invoice with GarneTix ID of " + invoiceHeader.id + " for " + invoiceHeader.client_name);
                if (!bypassPostedCheck && invoiceHeader.posted.GetValueOrDefault())
                {
                    invoiceTextBox.AppendText("\r\nInvoice has already been posted");
                    Utility.WriteLog("Invoice has already been posted");
                    return false;
                }
                // An empty code means no ledger customer matched. Posting continues so that item
                // problems are gathered too, but failed stops Update from running later.
                string customerCode = await checkOneCustomer(invoiceHeader.client_id.Value);
                if (customerCode == "")
                {
                    failed = true;
                    failureString += "GarneTix Customer " + invoiceHeader.client_name + " does not exist in Sage - please ensure customer exists in Sage before posting invoice (name must match exactly).\r\n";
                }
                else
                {
                    oSalesRecord.Fields.Item("Account_Ref").Value = customerCode;
                    // Find loads the customer's ledger record, whose name, address, telephone,
                    // contact and default tax code are copied into the header below. When the
                    // customer is missing, Find is never called and those reads come from an
                    // unloaded record.
                    oSalesRecord.Find(false);
                }
                try
                {
                    SageDataObject340.InvoicePost oInvoicePost = sageWorkSpace.CreateObject("InvoicePost");
                    oInvoicePost.Type = SageDataObject340.InvoiceType.sdoServiceInvoice;
                    // The ledger's next number is used unless the usehaloinvoiceidforaccounts
                    // setting replaces it further down. Whichever value ends in nextInvID is
                    // written back as the invoice number after a successful post.
                    int nextInvID = oInvoicePost.GetNextNumber();
                    oInvoicePost.Header.Fields("Invoice_Number").Value = nextInvID;
                    oInvoicePost.Header.Fields("ACCOUNT_REF").Value = oSalesRecord.Fields.Item("Account_Ref")?.Value;
                    oInvoicePost.Header.Fields("Invoice_Date").Value = invoiceHeader.invoice_date.Value.Date;
                    // 2 stands for a service invoice and matches the Type set above. Only the
                    // product branches change it to 0, and that value picks SERVICE_FLAG for every
                    // line.
                    int invoiceType = 2;
                    // Setting null or 0 gives a product invoice, and 1 gives a service invoice.
                    // Setting 2 gives a product invoice when the invoice has a positive
                    // salesorder_id, otherwise a service invoice. Any other value leaves the
                    // service Type and sets no Invoice_Type_Code.
                    if (!haloConfig.sage50ukinvoicetype.HasValue || haloConfig.sage50ukinvoicetype == 0)
                    {
                        oInvoicePost.Header.Fields("Invoice_Type_Code").Value = (byte)0;
                        oInvoicePost.Type = SageDataObject340.InvoiceType.sdoProductInvoice;
                        invoiceType = 0;
                        Utility.WriteLog("InvoiceType = ProductInvoice1");
                    }
                    else if (haloConfig.sage50ukinvoicetype == 1)
                    {
                        oInvoicePost.Header.Fields("Invoice_Type_Code").Value = (byte)2;
                        Utility.WriteLog("InvoiceType = ServiceInvoice1");
                    }
                    else if (haloConfig.sage50ukinvoicetype == 2)
                    {
                        if (invoiceHeader.salesorder_id.HasValue && invoiceHeader.salesorder_id > 0)
                        {
                            oInvoicePost.Header.Fields("Invoice_Type_Code").Value = (byte)0;
                            oInvoicePost.Type = SageDataObject340.InvoiceType.sdoProductInvoice;
                            invoiceType = 0;
                            Utility.WriteLog("InvoiceType = ProductInvoice2");
                        }
                        else
                        {
                            oInvoicePost.Header.Fields("Invoice_Type_Code").Value = (byte)2;
                            Utility.WriteLog("InvoiceType = ServiceInvoice2");
                        }
                    }
                    Utility.WriteLog("Before Address function");
                    // The invoice address comes from the customer's ledger record. The delivery
                    // block below comes from the invoice's own site and address lines.
                    oInvoicePost.Header.Fields("NAME").Value = oSalesRecord.Fields.Item("NAME")?.Value;
                    oInvoicePost.Header.Fields("ADDRESS_1").Value = oSalesRecord.Fields.Item("ADDRESS_1")?.Value;
                    oInvoicePost.Header.Fields("ADDRESS_2").Value = oSalesRecord.Fields.Item("ADDRESS_2")?.Value;
                    oInvoicePost.Header.Fields("ADDRESS_3").Value = oSalesRecord.Fields.Item("ADDRESS_3")?.Value;
                    oInvoicePost.Header.Fields("ADDRESS_4").Value = oSalesRecord.Fields.Item("ADDRESS_4")?.Value;
                    oInvoicePost.Header.Fields("ADDRESS_5").Value = oSalesRecord.Fields.Item("ADDRESS_5")?.Value;
                    oInvoicePost.Header.Fields("DELIVERY_NAME").Value = invoiceHeader.site_name;
                    oInvoicePost.Header.Fields("DEL_ADDRESS_1").Value = invoiceHeader.address1;
                    oInvoicePost.Header.Fields("DEL_ADDRESS_2").Value = invoiceHeader.address2;
                    oInvoicePost.Header.Fields("DEL_ADDRESS_3").Value = invoiceHeader.address3;
                    oInvoicePost.Header.Fields("DEL_ADDRESS_4").Value = invoiceHeader.address4;
                    oInvoicePost.Header.Fields("DEL_ADDRESS_5").Value = invoiceHeader.address5;
                    // Each of these three optional fields is copied in its own try. If one copy
                    // throws, that field stays unset and the rest of the header still gets filled.
                    try
                    {
                        oInvoicePost.Header.Fields("CUST_TEL_NUMBER").Value = oSalesRecord.Fields.Item("TELEPHONE")?.Value;
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        oInvoicePost.Header.Fields("CONTACT_NAME").Value = oSalesRecord.Fields.Item("CONTACT_NAME")?.Value;
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        oInvoicePost.Header.Fields("GLOBAL_TAX_CODE").Value = oSalesRecord.Fields.Item("DEF_TAX_CODE")?.Value;
                    }
                    catch (Exception)
                    {
                    }
                    Utility.WriteLog("After Address function");
                    // With this setting on, the service-management invoice id replaces the
                    // ledger's next number. For example, id 5123 is posted as invoice 5123 and
                    // written back as "5123".
                    if (haloConfig.usehaloinvoiceidforaccounts.HasValue && haloConfig.usehaloinvoiceidforaccounts.Value)
                    {
                        oInvoicePost.Header.Fields.Item("Invoice_Number").Value = invoiceHeader.id.Value;
                        nextInvID = invoiceHeader.id.Value;
                    }
                    Utility.WriteLog("After ID set");
                    // Order_Number is only set when the linked sales order has a non-blank PO
                    // number. Otherwise the header keeps whatever default the ledger gives it.
                    if (invoiceHeader.salesorder != null && !string.IsNullOrWhiteSpace(invoiceHeader.salesorder.po_number))
                    {
                        oInvoicePost.Header.Fields("Order_Number").Value = invoiceHeader.salesorder.po_number;
                    }
                    Utility.WriteLog("After Order Number set");
                    try
                    {
                        // This starts true, so an invoice with no lines, or with only
                        // group-description lines, is rejected. After the loop it reflects only
                        // the last posted line, and itemMissingText holds only the last missing
                        // code; an earlier line without a stock code also marks the invoice as
                        // failed, so a later good line cannot let it through.
                        bool itemMissing = true;
                        string itemMissingText = "";
                        foreach (InvoiceDetail invoiceLine in invoiceHeader.lines)
                        {
                            // Group-description lines are headings, so they add no ledger item and
                            // leave itemMissing unchanged.
                            if (invoiceLine.isgroupdesc)
                            {
                                Utility.WriteLog("Ignoring - Line is Group Description");
                                continue;
                            }
                            Utility.WriteLog("Attempting to Post Invoice line: item ID - " + invoiceLine._itemid + ", nominal_code: " + invoiceLine.nominal_code + ", item_code: " + invoiceLine.item_code);
                            // A line whose nominal code fails checkOneItem is recorded as a
                            // failure and skipped before any ledger item is created for it.
                            if (!checkOneItem(invoiceLine.nominal_code))
                            {
                                failed = true;
                                failureString += "GarneTix Item \"" + invoiceLine.nominal_code + "\" does not exist in Sage - please ensure item exist in Sage before posting invoice.\r\n";
                                continue;
                            }
                            // The item is added to the invoice before its stock code is known. A
                            // line that ends up without a stock code stays in the items
                            // collection, but the itemMissing and failed checks then stop Update
                            // from running.
                            SageDataObject340.InvoiceItem oInvoiceItem = (SageDataObject340.InvoiceItem)Add(oInvoicePost.Items);
                            // Starting the stock code as empty lets the check below tell whether
                            // either branch supplied one.
                            oInvoiceItem.Fields.Item("STOCK_CODE").Value = "";
                            Item mappedItem = null;
                            // The mapped item is fetched for every line with a positive item id,
                            // not only for lines that need its stock code. Its department id is
                            // also used further down.
                            if (invoiceLine._itemid > 0)
                            {
                                mappedItem = await new HaloClient(Utility.haloInstance).GetItem(invoiceLine._itemid);
                            }
                            // A blank nominal_code takes its stock code from the mapped item's
                            // accountsid. A non-blank one is used as the stock code directly.
                            if (invoiceLine.nominal_code == "")
                            {
                                if (mappedItem != null)
                                {
                                    itemMissing = false;
                                    Utility.WriteLog("StockCode 1= = " + mappedItem.accountsid);
                                    oInvoiceItem.Fields.Item("STOCK_CODE").Value = mappedItem.accountsid;
                                }
                                else
                                {
                                    Utility.WriteLog("Item not found in Halo for invoice id - " + invoiceHeader.id);
                                }
                            }
                            else
                            {
                                itemMissing = false;
                                Utility.WriteLog("StockCode 2= = " + invoiceLine.nominal_code);
                                oInvoiceItem.Fields.Item("STOCK_CODE").Value = invoiceLine.nominal_code;
                            }
                            if (oInvoiceItem.Fields.Item("STOCK_CODE").Value != "")
                            {
                                if (invoiceLine.item_longdescription != null)
                                {
                                    // The long text is capped at 1000 characters; a 1500-character
                                    // description keeps its first 1000.
                                    oInvoiceItem.Text = ((invoiceLine.item_longdescription.Length <= 1000) ? invoiceLine.item_longdescription : invoiceLine.item_longdescription.Substring(0, 1000));
                                }
                                // Description comes from the first non-blank of comment_1, the
                                // long description, then the short description. Each is cut to 120
                                // characters, so a 150-character comment keeps only its first 120.
                                if (!string.IsNullOrWhiteSpace(invoiceLine.comment_1))
                                {
                                    oInvoiceItem.Fields.Item("Description").Value = (invoiceLine.comment_1.Length <= 120) ? invoiceLine.comment_1 : invoiceLine.comment_1.Substring(0, 120);
                                }
                                else if (!string.IsNullOrWhiteSpace(invoiceLine.item_longdescription))
                                {
                                    oInvoiceItem.Fields.Item("Description").Value = (invoiceLine.item_longdescription.Length <= 120) ? invoiceLine.item_longdescription : invoiceLine.item_longdescription.Substring(0, 120);
                                }
                                else if (!string.IsNullOrWhiteSpace(invoiceLine.item_shortdescription))
                                {
                                    oInvoiceItem.Fields.Item("Description").Value = (invoiceLine.item_shortdescription.Length <= 120) ? invoiceLine.item_shortdescription : invoiceLine.item_shortdescription.Substring(0, 120);
                                }
                                if (invoiceLine.item_code != null && invoiceLine.item_code != "")
                                {
                                    Utility.WriteLog("NominalCode 1= = " + invoiceLine.item_code);
                                    oInvoiceItem.Fields.Item("Nominal_Code").Value = invoiceLine.item_code;
                                }
                                else
                                {
                                    Utility.WriteLog("NominalCode 2= = " + invoiceLine.item_code);
                                    oInvoiceItem.Fields.Item("Nominal_Code").Value = invoiceLine.item_code;
                                }
                                // The line's SERVICE_FLAG follows the header type chosen above, so
                                // all lines of one invoice carry the same flag.
                                if (invoiceType == 0)
                                {
                                    oInvoiceItem.Fields.Item("SERVICE_FLAG").Value = SageDataObject340.InvoiceType.sdoProductInvoice;
                                }
                                else
                                {
                                    oInvoiceItem.Fields.Item("SERVICE_FLAG").Value = SageDataObject340.InvoiceType.sdoServiceInvoice;
                                }
                                Utility.WriteLog("Attempting to Set Department");
                                // A department is set only when the mapped item has a positive
                                // sage50uk_department_id. Lines with no mapped item keep the
                                // ledger default.
                                if (mappedItem != null && mappedItem.sage50uk_department_id > 0)
                                {
                                    Utility.WriteLog("Department = " + mappedItem.sage50uk_department_id);
                                    oInvoiceItem.Fields.Item("DEPT_NUMBER").Value = mappedItem.sage50uk_department_id;
                                }
                                // Quantity, unit price, net amount and later tax amount are copied
                                // as given and not recalculated here. Any consistency between them
                                // depends on the source invoice.
                                oInvoiceItem.Fields.Item("Qty_Order").Value = invoiceLine.qty_order;
                                oInvoiceItem.Fields.Item("Unit_Price").Value = invoiceLine.unit_price;
                                oInvoiceItem.Fields.Item("Net_Amount").Value = invoiceLine.net_amount;
                                Utility.WriteLog("Attempting to Set Tax");
                                bool taxSet = false;
                                // A tax matches when the line's tax_code string equals the tax id
                                // as text, and the first match ends the loop. For example, a line
                                // with tax_code "3" matches the tax whose id is 3.
                                foreach (Tax tax in taxList)
                                {
                                    if (!(invoiceLine.tax_code == Convert.ToString(tax.id)))
                                    {
                                        continue;
                                    }
                                    Utility.WriteLog("Setting Tax Code to  - " + tax.code);
                                    int taxCode = 1;
                                    // Every upper and lower case T is stripped before parsing, so
                                    // "T5" gives 5. A code that still does not parse, such as
                                    // "Zero", falls back to code 1. The tax's rate is copied in
                                    // either case.
                                    if (int.TryParse(tax.code.Replace("T", "").Replace("t", ""), out taxCode))
                                    {
                                        Utility.WriteLog("Setting Tax Code successfully to  - " + tax.code);
                                        oInvoiceItem.Fields.Item("Tax_Code").Value = (short)taxCode;
                                    }
                                    else
                                    {
                                        Utility.WriteLog("Setting Tax Code to 1 as Tax Code invalid - must be 1-10 ");
                                        oInvoiceItem.Fields.Item("Tax_Code").Value = (short)1;
                                    }
                                    oInvoiceItem.Fields.Item("Tax_Rate").Value = tax.value;
                                    taxSet = true;
                                    break;
                                }
                                // If no tax in the list matches the line's tax_code, the
                                // customer's default tax code from the ledger record is used, cast
                                // to short. No rate is set in that case.
                                if (!taxSet)
                                {
                                    Utility.WriteLog("Setting Tax Code to default - " + Read(oSalesRecord, "DEF_TAX_CODE"));
                                    oInvoiceItem.Fields.Item("Tax_Code").Value = (short)Read(oSalesRecord, "DEF_TAX_CODE");
                                }
                                oInvoiceItem.Fields.Item("Tax_Amount").Value = invoiceLine.tax_amount;
                                // Both comment fields are cleared, so the line's own comment text
                                // appears only in Description.
                                oInvoiceItem.Fields.Item("Comment_1").Value = "";
                                oInvoiceItem.Fields.Item("Comment_2").Value = "";
                            }
                            else
                            {
                                // The line stays on the invoice but is counted as missing. The
                                // product reference in the message is item_code, while the
                                // stock-code lookup used nominal_code and the mapped item.
                                itemMissing = true;
                                itemMissingText = "Product does not exist in Sage (" + invoiceLine.item_code + ") - \r\n";
                                failed = true;
                                failureString += itemMissingText;
                            }
                        }
                        // This check runs before the failed check, so a trailing missing item is
                        // shown on its own message even when other failures were also collected.
                        if (itemMissing)
                        {
                            invoiceTextBox.AppendText("Invoice not posted \r\n" + itemMissingText);
                            return false;
                        }
                        // The collected failureString lists every customer and item problem
                        // gathered above, one per line.
                        if (failed)
                        {
                            invoiceTextBox.AppendText(" - Invoice not posted, reason is below:\r\n " + failureString + "\r\n");
                            return false;
                        }
                        // The invoice is marked posted and written back only after the ledger
                        // accepts it. The post then counts as done; a failed write-back (which
                        // CreateInvoice returns in _warning) is reported so that the invoice,
                        // still unposted on the service-management side, is not posted again.
                        if (oInvoicePost.Update())
                        {
                            // posted and invoicenumber are set on the header before CreateInvoice,
                            // so the record sent back carries both the posted flag and the ledger
                            // invoice number.
                            invoiceHeader.posted = true;
                            invoiceHeader.invoicenumber = nextInvID.ToString();
                            InvoiceHeader written = await new HaloClient(Utility.haloInstance).CreateInvoice(invoiceHeader);
                            invoiceTextBox.AppendText(" - Invoice posted successfully, Sage ID is " + invoiceHeader.invoicenumber + "\r\n");
                            if (written._warning != null)
                            {
                                invoiceTextBox.AppendText(" - but it could not be marked as posted in GarneTix, do not post it again, error = " + written._warning + "\r\n");
                            }
                            return true;
                        }
                        // A false result from Update is reported with the session manager's last
                        // error code and text. Control then falls through to the final return
                        // false.
                        invoiceTextBox.AppendText(" - Invoice failed to post, error =  " + sageSessionManager.LastError.Code.ToString() + " - " + sageSessionManager.LastError.Text + "\r\n");
                        Utility.WriteLog(" - Invoice failed to post1, error =  " + sageSessionManager.LastError.Code.ToString() + " - " + sageSessionManager.LastError.Text + "\r\n");
                    }
                    catch (Exception ex)
                    {
                        invoiceTextBox.AppendText("Invoice failed to post, error message is: " + ex.Message + "\r\n");
                        Utility.WriteLog("Invoice failed to post2, error message is: " + ex.Message + "\r\n" + ex.StackTrace);
                    }
                }
                catch (Exception ex)
                {
                    invoiceTextBox.AppendText("Invoice failed to post, error message is: " + ex.Message + "\r\n");
                    Utility.WriteLog("Invoice failed to post3, error message is: " + ex.Message + "\r\n" + ex.StackTrace);
                }
            }
            catch (Exception ex)
            {
                invoiceTextBox.AppendText("Invoice post error, error message is: " + ex.Message + "\r\n");
                Utility.WriteLog("Invoice post error, error message is: " + ex.Message + "\r\n" + ex.StackTrace);
            }
            finally
            {
                _isPostingInvoice = false;
            }
            // Reached after Update fails or after any of the three catch blocks. The finally above
            // has already cleared the posting flag.
            return false;
        }
    }
}

/*
 * Posts service-desk invoices into the company through the invoices tab and then checks both
 * stored JSON files. Post types an id into the selection box, clicks the post button and returns
 * the invoice log. SageInvoice picks a stored company invoice by its number. The seeded company
 * already holds invoice 1001, so a new posting is expected to take the next number. Counting
 * Invoices shows whether anything was added.
 */
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Sage50CanadaSync.Tests
{
    public class InvoiceTests
    {
        /// <summary>
        /// Stage.Click waits until the click's handlers finish, so the log box read afterwards
        /// holds the whole outcome.
        /// </summary>
        private static string Post(Stage stage, string id)
        {
            stage.Get<TextBox>("invoiceSelection").Text = id;
            stage.Click("InvoicesTab", "postInvoiceButton");
            return stage.Get<TextBox>("invoiceTextBox").Text;
        }

        /// <summary>
        /// Single throws when no invoice, or more than one, carries that number, so a duplicated
        /// posting also fails the test.
        /// </summary>
        private static JToken SageInvoice(Stage stage, int number) => stage.Sage["Invoices"].Single(i => (int)i["INVOICE_NUMBER"] == number);

        [Fact]
        public void Post_one_invoice_stores_it_with_its_lines_and_marks_it_posted()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                // Invoice 5 is the first posting into a fresh copy, so it takes 1002, one past the
                // seeded 1001.
                Assert.Contains("Invoice posted successfully, Sage ID is 1002", Post(stage, "5"));
                var invoice = SageInvoice(stage, 1002);
                Assert.Equal("A001", (string)invoice["ACCOUNT_REF"]);
                Assert.Equal("Head Office", (string)invoice["DELIVERY_NAME"]);
                var line = invoice["Items"].Single();
                Assert.Equal("LAPTOP1", (string)line["STOCK_CODE"]);
                Assert.Equal("4000", (string)line["NOMINAL_CODE"]);
                Assert.Equal(2.0, (double)line["QTY_ORDER"]);
                Assert.Equal(1798.0, (double)line["NET_AMOUNT"]);
                Assert.Equal(20.0, (double)line["TAX_RATE"]);
                Assert.Equal("Laptop 14 inch with charger", (string)line["DESCRIPTION"]);
                // The service-desk invoice must then be flagged as posted and carry the new number
                // as text.
                var posted = stage.Halo["invoices"].Single(i => (int)i["id"] == 5);
                Assert.True((bool)posted["posted"]);
                Assert.Equal("1002", (string)posted["invoicenumber"]);
            }
        }

        [Fact]
        public void Post_one_invoice_by_a_text_that_is_not_a_number_finds_none()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                // A non-numeric id is reported on the console rather than in the log box, and
                // nothing is stored.
                Assert.Contains("Invoice not found", Stage.Console(() => Post(stage, "five")));
                Assert.Single(stage.Sage["Invoices"]);
            }
        }

        [Fact]
        public void Post_an_invoice_that_has_a_number_asks_before_posting_it_again()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                // Invoice 7 already carries 1001, so posting it raises a question. Cancel must
                // leave the company unchanged, and OK must post it again as 1002.
                string question = Stage.Answer(DialogResult.Cancel, () => Post(stage, "7"));
                Assert.Contains("already in Sage 50 (ID 1001)", question);
                Assert.Single(stage.Sage["Invoices"]);
                Stage.Answer(DialogResult.OK, () => Post(stage, "7"));
                Assert.Equal("1002", (string)stage.Halo["invoices"].Single(i => (int)i["id"] == 7)["invoicenumber"]);
                Assert.Equal("A001", (string)SageInvoice(stage, 1002)["ACCOUNT_REF"]);
            }
        }

        [Fact]
        public void Post_all_posts_each_unposted_invoice_and_skips_those_it_cannot()
        {
            // Giving client 1 the reference B002 lets invoice 6 post. Invoice 8 still fails on its
            // line and 20 is a bill, so both must keep an empty number.
            using (var stage = new Stage(halo => halo["clients"][1]["accountsid"] = "B002"))
            {
                stage.Start();
                stage.Click("InvoicesTab", "postAllInvoicesButton");
                // Skip(1) passes over the seeded invoice; the new ones follow in posting order, 5
                // and then 6.
                Assert.Equal(new[] { "A001", "B002" }, stage.Sage["Invoices"].Skip(1).Select(i => (string)i["ACCOUNT_REF"]));
                // Invoice 6's line has no stock code of its own: it comes from the service desk's item.
                Assert.Equal("LAPTOP1", (string)SageInvoice(stage, 1003)["Items"][0]["STOCK_CODE"]);
                var numbers = stage.Halo["invoices"].ToDictionary(i => (int)i["id"], i => (string)i["invoicenumber"]);
                Assert.Equal("1002", numbers[5]);
                Assert.Equal("1003", numbers[6]);
                Assert.Equal("", numbers[8]);
                Assert.Equal("", numbers[20]);
            }
        }

        [Fact]
        public void A_missing_customer_or_a_line_without_a_stock_code_posts_nothing()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                // Without the edit made in the previous test, invoice 6 is refused on its
                // customer. Invoice 8 is refused because its line's code 4010 is not in the
                // inventory.
                Assert.Contains("Invoice not posted, reason is below:\r\n GarneTix Customer Bright Sparks does not exist in Sage", Post(stage, "6"));
                Assert.Contains("Invoice not posted \r\nProduct does not exist in Sage (4010)", Post(stage, "8"));
                Assert.Single(stage.Sage["Invoices"]);
                // Invoice 7 is left out of this check; every other invoice must still read posted
                // false.
                Assert.All(stage.Halo["invoices"].Where(i => (int)i["id"] != 7), i => Assert.False((bool)i["posted"]));
            }
        }

        /// <summary>
        /// Each row pairs the sage50ukinvoicetype setting and the invoice's sales order with the
        /// expected TYPE, INVOICE_TYPE_CODE and line SERVICE_FLAG. Null and 0 give a product
        /// invoice and 1 gives a service invoice. With 2 the sales order decides: a product invoice
        /// when one is set (3 here), a service invoice when none is.
        /// </summary>
        [Theory]
        [InlineData(null, null, "sdoProductInvoice", 0, 0)]
        [InlineData(0, null, "sdoProductInvoice", 0, 0)]
        [InlineData(1, null, "sdoServiceInvoice", 2, 1)]
        [InlineData(2, 3, "sdoProductInvoice", 0, 0)]
        [InlineData(2, null, "sdoServiceInvoice", 2, 1)]
        public void The_invoice_type_follows_the_setting_and_the_sales_order(int? setting, int? salesOrder, string type, int typeCode, int serviceFlag)
        {
            using (var stage = new Stage(halo =>
            {
                // Assigning null stores a JSON null, which is how the first row clears the
                // setting.
                halo["control"]["sage50ukinvoicetype"] = setting;
                halo["invoices"][0]["salesorder_id"] = salesOrder;
            }))
            {
                stage.Start();
                Post(stage, "5");
                var invoice = SageInvoice(stage, 1002);
                Assert.Equal(type, (string)invoice["TYPE"]);
                Assert.Equal(typeCode, (int)invoice["INVOICE_TYPE_CODE"]);
                Assert.Equal(serviceFlag, (int)invoice["Items"][0]["SERVICE_FLAG"]);
            }
        }

        [Fact]
        public void The_invoice_number_is_the_service_desk_id_when_the_setting_says_so()
        {
            using (var stage = new Stage(halo => halo["control"]["usehaloinvoiceidforaccounts"] = true))
            {
                stage.Start();
                // With the setting on, the company invoice is numbered with the service-desk id 5
                // instead of 1002, and 5 is written back to the service desk.
                Assert.Contains("Sage ID is 5", Post(stage, "5"));
                Assert.Equal("A001", (string)SageInvoice(stage, 5)["ACCOUNT_REF"]);
                Assert.Equal("5", (string)stage.Halo["invoices"][0]["invoicenumber"]);
            }
        }

        [Theory]
        [InlineData("1", 9)]   // the tax's code "T9" gives 9
        [InlineData("3", 1)]   // "EX" is not a number: 1
        [InlineData("42", 4)]  // no such tax: the customer's default tax code
        public void The_line_tax_code_comes_from_the_tax_else_the_customer(string taxId, int taxCode)
        {
            using (var stage = new Stage(
                halo => { halo["taxes"][0]["code"] = "T9"; halo["invoices"][0]["lines"][0]["tax_code"] = taxId; },
                sage => sage["SalesRecord"][0]["DEF_TAX_CODE"] = 4))
            {
                stage.Start();
                Post(stage, "5");
                Assert.Equal(taxCode, (int)SageInvoice(stage, 1002)["Items"][0]["TAX_CODE"]);
            }
        }

        [Fact]
        public void Check_payments_of_one_invoice_adds_a_payment_for_each_allocation()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                // Each allocation on invoice 7 must become one payment that carries its reference
                // (11, 12) and amount (100, 20).
                stage.Get<TextBox>("paymentInvoiceSelection").Text = "7";
                stage.Click("InvoicesTab", "checkPaymentsButton");
                string log = stage.Get<TextBox>("invoiceTextBox").Text;
                Assert.Contains("Payment added to Halo - 100", log);
                Assert.Contains("Payment added to Halo - 20", log);
                var payments = stage.Halo["payments"];
                Assert.Equal(new[] { "11", "12" }, payments.Select(p => (string)p["sage50_reference"]));
                Assert.Equal(new[] { 100.0, 20.0 }, payments.Select(p => (double)p["amount"]));
                Assert.All(payments, p => Assert.Equal(7, (int)p["invoice_id"]));
            }
        }

        [Fact]
        public void Check_payments_of_all_invoices_walks_every_invoice_but_not_the_bills()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                // Every invoice is walked, yet only invoice 7 gains payments (two of them), and
                // bill 20 never appears in the log.
                stage.Click("InvoicesTab", "checkAllPaymentsButton");
                string log = stage.Get<TextBox>("invoiceTextBox").Text;
                Assert.Contains("Checking Invoice with GarneTix ID of 5 for Acme Ltd", log);
                Assert.DoesNotContain("ID of 20", log);
                Assert.Equal(new[] { 7, 7 }, stage.Halo["payments"].Select(p => (int)p["invoice_id"]));
            }
        }

        [Fact]
        public void A_line_without_a_stock_code_stops_the_invoice_even_when_a_good_line_follows()
        {
            // The bad line is placed before the good one, so the whole invoice must be refused
            // rather than posted with only the good line.
            using (var stage = new Stage(halo => ((JArray)halo["invoices"][0]["lines"]).AddFirst(JObject.FromObject(new { id = 50, _itemid = 3, nominal_code = "", item_code = "4010", qty_order = 1 }))))
            {
                stage.Start();
                Assert.Contains("Invoice not posted, reason is below:\r\n Product does not exist in Sage (4010)", Post(stage, "5"));
                Assert.Single(stage.Sage["Invoices"]);
                Assert.False((bool)stage.Halo["invoices"][0]["posted"]);
            }
        }

        [Fact]
        public void An_invoice_posted_to_Sage_that_the_service_desk_cannot_record_says_so()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                // The service desk can still answer, but no longer save anything.
                string halo = System.IO.Path.Combine(stage.Dir, "halo.json");
                // Replacing halo.json with a folder of the same name makes the server's writes
                // fail. The posting to the company still succeeds, so the log must report both
                // outcomes.
                System.IO.File.Delete(halo);
                System.IO.Directory.CreateDirectory(halo);
                string log = Post(stage, "5");
                Assert.Contains("Invoice posted successfully, Sage ID is 1002", log);
                Assert.Contains("could not be marked as posted in GarneTix", log);
                Assert.Equal("A001", (string)SageInvoice(stage, 1002)["ACCOUNT_REF"]);
            }
        }
    }
}

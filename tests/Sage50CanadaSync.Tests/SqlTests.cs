/*
 * Covers the buttons that use the SQL connection string Stage writes into the INI, against the TDS
 * server it starts. Stage.Answer closes the message box that a click shows and returns its text.
 */
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Sage50CanadaSync.Tests
{
    public class SqlTests
    {
        [Fact]
        public void Test_the_SQL_connection_says_it_is_open()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                Assert.Equal("Connection Open  !", Stage.Answer(DialogResult.OK, () => stage.Click("InvoicesTab", "testSqlConnectionButton")));
            }
        }

        [Fact]
        public void Test_the_SQL_connection_with_a_wrong_password_throws()
        {
            // Only the INI's password changes and the server still expects halo-sql, so the login
            // fails and the exception escapes the click.
            using (var stage = new Stage(sqlPassword: "wrong"))
            {
                stage.Start();
                Assert.Throws<SqlException>(() => stage.Click("InvoicesTab", "testSqlConnectionButton"));
            }
        }

        [Fact]
        public void Check_charge_rates_lists_those_used_on_invoices_that_the_inventory_lacks()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                string log = null;
                // With alerts off, the unmatched code SUPPORTOOH goes only to the console, while
                // the log lists rate 2.
                string console = Stage.Console(() => log = stage.Run("ItemsTab", "checkChargeRatesButton", "itemLog"));
                Assert.Equal("The following Charge Rate records exist on invoices in GarneTix but do not match an Inventory record in Sage:\r\nOut of hours(ID=2)\r\n\r\n", log);
                Assert.Contains("SUPPORTOOH", console);

                // Turning the alerts checkbox on sends the same message to a dialog instead.
                stage.Get<CheckBox>("SageAlertsCheckbox").Checked = true;
                Assert.Contains("SUPPORTOOH", Stage.Answer(DialogResult.OK, () => stage.Run("ItemsTab", "checkChargeRatesButton", "itemLog")));

                // A company that cannot be opened leaves no rate looking matched.
                File.WriteAllText(Stage.INIFile, File.ReadAllText(Stage.INIFile).Replace("SageDatapath=", "SageDatapath=" + stage.Dir + "/missing"));
                // Pointing the company path at a missing folder makes the open fail, so every rate
                // must be listed, including those that matched before.
                log = stage.Run("ItemsTab", "checkChargeRatesButton", "itemLog");
                Assert.Contains("Standard hour(ID=1) - ", log);
                Assert.Contains("Cabling(ID=4) - ", log);
            }
        }
    }
}

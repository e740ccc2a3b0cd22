/*
 * Drives the customers tab end to end through Stage. Each test opens the window, clicks one
 * button, and reads the customer log box. It then re-reads the service-desk and company JSON from
 * disk to see what the job wrote. Optional edits that Stage applies to the copied data set up the
 * odd cases, such as a renamed client or a company with no accounts.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace Sage50CanadaSync.Tests
{
    public class CustomerTests
    {
        [Fact]
        public void Checks_list_the_customers_found_on_one_side_only()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                // Both check buttons must give the same one-sided list, and neither may mention
                // Acme or Dormant.
                foreach (string button in new[] { "checkAllCustomersButton", "checkInvoicedCustomersButton" })
                {
                    string log = stage.Run("CustomersTab", button, "customerLog");
                    Assert.Contains("Customer not Found in Sage- New Horizons(Halo ID=3)", log);
                    Assert.Contains("Customer not found in Halo - Corner Cafe (Sage ID=C003)", log);
                    Assert.DoesNotContain("Acme", log);
                    Assert.DoesNotContain("Dormant", log);
                }
                // A check only reads, so the company must still hold its four sales accounts
                // afterwards.
                Assert.Equal(4, stage.Sage["SalesRecord"].Count());
            }
        }

        [Fact]
        public void Import_creates_or_updates_service_desk_clients_from_the_active_accounts()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                string log = stage.Run("CustomersTab", "importCustomersButton", "customerLog");
                Assert.Contains("Customer created/updated in Halo - Corner Cafe(Halo ID=4)", log);
                var clients = stage.Halo["clients"];
                // Existing clients keep their order and the new client is appended last, so Corner
                // Cafe sits at index 3 with id 4, matching the log line.
                Assert.Equal(new[] { "Acme Ltd", "Bright Sparks", "New Horizons", "Corner Cafe" }, clients.Select(c => (string)c["name"]));
                Assert.Equal("B002", (string)clients[1]["accountsid"]);
                var cafe = clients[3];
                Assert.Equal("C003", (string)cafe["accountsid"]);
                Assert.Equal("cafe@corner.example", (string)cafe["accountsemailaddress"]);
                Assert.Equal("3 Market Square", (string)cafe["newclient_delivery_address"]["line1"]);
                Assert.Equal("HU1 2BB", (string)cafe["newclient_delivery_address"]["postcode"]);
            }
        }

        [Fact]
        public void Export_creates_an_account_for_each_missing_client_and_writes_the_reference_back()
        {
            // Named to come first, so the clients after it are compared once it has been added.
            using (var stage = new Stage(halo => halo["clients"][2]["name"] = "Aardvark Ltd"))
            {
                stage.Start();
                string log = stage.Run("CustomersTab", "exportCustomersButton", "customerLog");
                Assert.Contains("Customer created in Sage - Aardvark Ltd(ID=3)", log);
                var accounts = stage.Sage["SalesRecord"];
                // The new account's reference is HALO plus the client's id, 3 here, and it is
                // appended after the four existing accounts, so it sits at index 4.
                Assert.Equal(new[] { "A001", "B002", "C003", "D004", "HALO3" }, accounts.Select(a => (string)a["ACCOUNT_REF"]));
                Assert.Equal("Aardvark Ltd", (string)accounts[4]["NAME"]);
                Assert.Equal("4000", (string)accounts[4]["DEF_NOM_CODE"]);
                // Only the client that lacked a reference gets one written back; the two linked
                // clients keep A001 and B002.
                Assert.Equal(new[] { "A001", "B002", "HALO3" }, stage.Halo["clients"].Select(c => (string)c["accountsid"]));
            }
        }

        [Fact]
        public void Export_to_a_company_without_accounts_creates_one_for_every_client()
        {
            // An empty SalesRecord array leaves nothing to match, so each of the three clients has
            // to be exported.
            using (var stage = new Stage(sage: sage => sage["SalesRecord"] = new JArray()))
            {
                stage.Start();
                stage.Run("CustomersTab", "exportCustomersButton", "customerLog");
                // References follow the client ids 1 to 3 in client order, and the same values are
                // written back onto the clients.
                Assert.Equal(new[] { "HALO1", "HALO2", "HALO3" }, stage.Sage["SalesRecord"].Select(a => (string)a["ACCOUNT_REF"]));
                Assert.Equal(new[] { "HALO1", "HALO2", "HALO3" }, stage.Halo["clients"].Select(c => (string)c["accountsid"]));
            }
        }
    }
}

/*
 * Calls HaloClient directly rather than through the window's buttons, against the service-desk
 * server that Stage starts. Program.CreateForm is called first and Utility.haloInstance is read
 * only after it, so the client is built from what creating the form put there. Stage.Result pumps
 * window messages while each task runs. The remaining tests cover token requests: one with a wrong
 * secret, and one with a secret full of form characters.
 */
using System.Linq;
using Selrevik.Sage50CanadaSync;
using Xunit;

namespace Sage50CanadaSync.Tests
{
    public class HaloClientTests
    {
        [Fact]
        public void The_calls_the_window_does_not_make_answer_from_the_service_desk()
        {
            using (var stage = new Stage())
            {
                stage.Form = Program.CreateForm();
                var client = new HaloClient(Utility.haloInstance);
                // getBills is expected to return only record 20, the one the invoice tests treat
                // as a bill.
                Assert.Equal(new int?[] { 20 }, Stage.Result(client.getBills(false, 0)).invoices.Select(i => i.id));
                Assert.Equal(1, Stage.Result(client.GetOnePurchaseOrder(1)).id);
                Assert.Equal("Parts Wholesale", Stage.Result(client.GetVendors()).suppliers.Single().name);
                Assert.Equal("Parts Wholesale", Stage.Result(client.GetOneVendor(1)).name);
                // Each create returns the next id after the seeded records (vendor 2, asset group
                // 3, tax 4). The file checks below confirm that the vendor and asset group were
                // saved.
                Assert.Equal(2, Stage.Result(client.CreateVendor(new Company { name = "Cables Direct" })).id);
                Assert.Equal("Head Office", Stage.Result(client.GetOneSite(1)).name);
                Assert.Equal(3, Stage.Result(client.CreateAssetGroup(new AssetGroup { name = "Licences" })).id);
                Assert.Equal(4, Stage.Result(client.CreateTax(new Tax { code = "T5", value = 5 })).id);
                Assert.Equal(1, Stage.Result(client.UpdateControl(new Control { sage50ukinvoicetype = 1 })).sage50ukinvoicetype);
                Assert.Equal("Service desk stand-in", Stage.Result(client.InstanceInfo()).name);
                // Halo re-parses halo.json, so these checks see what the server stored, not just
                // what the client returned.
                var halo = stage.Halo;
                Assert.Equal("Cables Direct", (string)halo["suppliers"][1]["name"]);
                Assert.Equal("Licences", (string)halo["assetgroups"][2]["name"]);
                Assert.Equal(1, (int)halo["control"]["sage50ukinvoicetype"]);
            }
        }

        [Fact]
        public void A_wrong_secret_gets_no_token_and_the_calls_report_the_refusal()
        {
            // Only the INI gets the wrong secret; the server keeps the seeded one, so the token
            // request is refused.
            using (var stage = new Stage(secret: "wrong"))
            {
                stage.Form = Program.CreateForm();
                var clients = Stage.Result(new HaloClient(Utility.haloInstance).GetClients(0));
                // The refusal is not thrown. The result has null clients and a warning carrying
                // the 401 status, no token is kept, and the reason reaches the log file.
                Assert.Null(clients.clients);
                Assert.Contains("401", clients._warning);
                Assert.Null(Utility.haloInstance.haloToken);
                Assert.Contains("Invalid client id or secret", System.IO.File.ReadAllText(Stage.LogFile));
            }
        }

        [Fact]
        public void A_secret_with_form_characters_still_gets_a_token()
        {
            // The characters +, & and = would change meaning inside a form-encoded body. The
            // server is given this same secret, so a token only comes back if the client encodes
            // them.
            const string secret = "s3cr+t&scope=x=y";
            using (var stage = new Stage(halo => halo["auth"]["client_secret"] = secret, secret: secret))
            {
                stage.Form = Program.CreateForm();
                Assert.Equal(3, Stage.Result(new HaloClient(Utility.haloInstance).GetClients(0)).clients.Count());
            }
        }
    }
}

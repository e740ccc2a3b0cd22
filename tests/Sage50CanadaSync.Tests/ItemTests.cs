/*
 * Exercises the items tab, which checks, imports and exports between service-desk items and the
 * company's stock records. Each test goes through Stage.Run and then reads back both JSON files.
 * Other cases empty the stock records or categories, clear the group choice, or make the service
 * desk refuse mid-run to see the error reported.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Sage50CanadaSync.Tests
{
    public class ItemTests
    {
        [Fact]
        public void Check_lists_the_items_on_one_side_only_and_adds_the_missing_nominal_codes()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                // Each item found on only one side gets its own log line, while the laptop, found
                // on both, is logged as found.
                string log = stage.Run("ItemsTab", "checkItemsButton", "itemLog");
                Assert.Contains("Nominal Code added to Halo - Sales - Services", log);
                Assert.Contains("Item not Found in Sage- Monitor 24 inch(Selrevik ID=2)", log);
                Assert.Contains("Item not found in Selrevik - Support hour (Sage ID=SUPPORT)", log);
                Assert.Contains("Item found in Selrevik - Laptop 14 inch (Sage ID=LAPTOP1)", log);
                Assert.DoesNotContain("Item not Found in Sage- Laptop", log);
                var lookups = stage.Halo["lookups"];
                // Nominal codes missing from the lookups are added, so the list holds all three
                // codes in order, each with lookupid 67 as expected.
                Assert.Equal(new[] { "4000", "4010", "5000" }, lookups.Select(l => (string)l["value2"]));
                Assert.All(lookups, l => Assert.Equal(67, (int)l["lookupid"]));
            }
        }

        [Fact]
        public void Import_puts_new_items_in_the_group_of_their_category_else_the_chosen_one()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                string log = stage.Run("ItemsTab", "importItemsButton", "itemLog");
                Assert.Contains("Item updated in Selrevik - Laptop 14 inch (Selrevik ID=1)", log);
                // Keying by name would throw on a duplicate name; two new items join the three
                // seeded ones.
                var items = stage.Halo["items"].ToDictionary(i => (string)i["name"]);
                Assert.Equal(5, items.Count);
                var support = items["Support hour"];
                // Support hour is expected in group 2 and marked recurring. Network cable lands in
                // the chosen group 1, is not recurring, and gets base price 5.
                Assert.Equal(2, (int)support["assetgroup_id"]);
                Assert.Equal("SUPPORT", (string)support["accountsid"]);
                Assert.True((bool)support["isrecurringitem"]);
                var cable = items["Network cable"];
                Assert.Equal(1, (int)cable["assetgroup_id"]);
                Assert.True((bool)cable["doesnotneedconsigning"]);
                Assert.False((bool)cable["isrecurringitem"]);
                Assert.Equal(5m, (decimal)cable["baseprice"]);
            }
        }

        [Fact]
        public void Import_without_a_chosen_group_asks_for_one()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                // SelectedIndex -1 clears the group choice, so the import must stop at a message
                // and add nothing, leaving three items.
                stage.Get<ComboBox>("itemGroupImportCombo").SelectedIndex = -1;
                Assert.Equal("Please select an Item Group", Stage.Answer(DialogResult.OK, () => stage.Click("ItemsTab", "importItemsButton")));
                Assert.Equal(3, stage.Halo["items"].Count());
            }
        }

        [Fact]
        public void Export_creates_a_stock_record_for_each_missing_item_and_writes_the_code_back()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                stage.Run("ItemsTab", "exportItemsButton", "itemLog");
                var stock = stage.Sage["StockRecord"].ToDictionary(s => (string)s["STOCK_CODE"]);
                // Missing items get SELREVIK plus their id, and the expected order puts 3 before
                // 2.
                Assert.Equal(new[] { "LAPTOP1", "SUPPORT", "CABLE", "SELREVIK3", "SELREVIK2" }, stock.Keys);
                Assert.Equal(0, (int)stock["SELREVIK2"]["ITEM_TYPE"]);
                Assert.Equal(150.0, (double)stock["SELREVIK2"]["SALES_PRICE"]);
                Assert.Equal("Monitor 24 inch", (string)stock["SELREVIK2"]["DESCRIPTION"]);
                Assert.Equal(2, (int)stock["SELREVIK3"]["ITEM_TYPE"]);
                // The new codes are written back, so all three service-desk items end up carrying
                // a code.
                Assert.Equal(new[] { "LAPTOP1", "SELREVIK2", "SELREVIK3" }, stage.Halo["items"].Select(i => (string)i["accountsid"]));
            }
        }

        [Fact]
        public void Items_are_compared_with_the_stock_records_whatever_the_categories_hold()
        {
            // With no stock records at all, every item is exported, item 1 included.
            using (var stage = new Stage(sage: sage => sage["StockRecord"] = new JArray()))
            {
                stage.Start();
                stage.Run("ItemsTab", "exportItemsButton", "itemLog");
                Assert.Equal(new[] { "SELREVIK3", "SELREVIK1", "SELREVIK2" }, stage.Sage["StockRecord"].Select(s => (string)s["STOCK_CODE"]));
            }
            // An empty StockCategory must not change the comparison, which still goes by the stock
            // records.
            using (var stage = new Stage(sage: sage => sage["StockCategory"] = new JArray()))
            {
                stage.Start();
                string log = stage.Run("ItemsTab", "checkItemsButton", "itemLog");
                Assert.Contains("Item found in Selrevik - Laptop 14 inch (Sage ID=LAPTOP1)", log);
                Assert.Contains("Item not Found in Sage- Monitor 24 inch(Selrevik ID=2)", log);
            }
        }

        [Fact]
        public void A_service_desk_that_refuses_during_import_is_reported()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                // Changing the shared instance's secret and dropping its token forces a new token
                // request after the window has connected, and that request is refused.
                Selrevik.Sage50CanadaSync.Utility.haloInstance.secret = "wrong";
                Selrevik.Sage50CanadaSync.Utility.haloInstance.haloToken = null;
                string log = stage.Run("ItemsTab", "importItemsButton", "itemLog");
                // The refusal must show in both the log box and the log file.
                Assert.Contains("Error 3 - ", log);
                Assert.Contains("Error 3 - ", System.IO.File.ReadAllText(Stage.LogFile));
            }
        }
    }
}

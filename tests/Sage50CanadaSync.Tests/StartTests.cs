/*
 * xUnit tests that drive the sync program through a Stage fixture. Stage wraps the main form, a
 * Sage company, the INI and log files and Halo data, and each test disposes it. Interactive tests
 * call Start and read the form's controls by name. Auto-run tests call the program's entry point
 * with "auto". Dialogs are handled by Stage.Answer, which replies with a given result and returns
 * the dialog's text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Selrevik.Sage50CanadaSync;
using Xunit;

namespace Sage50CanadaSync.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_connects_saves_the_full_path_and_loads_the_item_groups()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                Assert.False(stage.Form.IsDisposed);
                // Start must write the connected company path under the SageFullDatapath key,
                // because the auto-run tests read it back from this file.
                Assert.Contains("SageFullDatapath=" + stage.Company, File.ReadAllLines(Stage.INIFile));
                Assert.Equal(new object[] { "Hardware", "Services" }, stage.Get<ComboBox>("itemGroupImportCombo").Items.Cast<object>());
            }
        }

        [Fact]
        public void Start_with_a_wrong_password_says_so_and_closes()
        {
            using (var stage = new Stage(password: "wrong"))
            {
                string text = Stage.Answer(DialogResult.OK, () => stage.Start());
                Assert.Equal("Cannot connect to Sage - ensure that Datapath, Username and Password are correct", text);
                // The form closes after the error box is answered, so Until polls for disposal
                // rather than asserting it at once.
                Stage.Until(() => stage.Form.IsDisposed);
            }
        }
    
        /// <summary>
        /// Program.Main is non-public and static, so it is reached by reflection. The args array is
        /// wrapped in an object array because Invoke takes the parameter list.
        /// </summary>
        private static void Main(params string[] args) => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });

        [Fact]
        public void Auto_run_connects_with_the_saved_path_and_exports_customers_and_items()
        {
            using (var stage = new Stage())
            {
                // Starting and closing once saves the path that the auto run connects with.
                stage.Start().Close();
                Main("auto");
                var sage = stage.Sage;
                Assert.Equal("New Horizons", (string)sage["SalesRecord"].Single(r => (string)r["ACCOUNT_REF"] == "HALO3")["NAME"]);
                Assert.Equal(new[] { "LAPTOP1", "SUPPORT", "CABLE", "SELREVIK3", "SELREVIK2" }, sage["StockRecord"].Select(r => (string)r["STOCK_CODE"]));
                Assert.Equal(new[] { "A001", "B002", "HALO3" }, stage.Halo["clients"].Select(c => (string)c["accountsid"]));
                Assert.DoesNotContain("letmein", File.ReadAllText(Stage.LogFile));
            }
        }

        [Fact]
        public void Auto_run_with_a_wrong_path_logs_the_failure_and_exits()
        {
            using (var stage = new Stage())
            {
                // Replace puts a missing directory in front of the saved value, so the stored path
                // no longer exists.
                File.WriteAllText(Stage.INIFile, File.ReadAllText(Stage.INIFile).Replace("SageFullDatapath=", "SageFullDatapath=" + stage.Dir + "/missing"));
                Main("auto");
                Assert.Contains("Cannot connect to Sage", File.ReadAllText(Stage.LogFile));
                // Four sales records remain, so nothing was exported after the failed connection.
                Assert.Equal(4, stage.Sage["SalesRecord"].Count());
            }
        }

        [Fact]
        public void Closing_the_window_disconnects_the_workspace()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                var workSpace = stage.Get<SageDataObject340.WorkSpace>("sageWorkSpace");
                stage.Form.Close();
                Assert.Throws<InvalidOperationException>(() => workSpace.CreateObject("SalesRecord").MoveFirst());
            }
        }

        [Fact]
        public void SDK_poster_opens_as_a_dialog()
        {
            using (var stage = new Stage())
            {
                stage.Start();
                Assert.Equal("SDK Poster", Stage.Answer(DialogResult.OK, () => stage.Click("InvoicesTab", "sdkPosterButton"), "SDKPosterForm"));
            }
        }
    }
}

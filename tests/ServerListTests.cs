/*
 * Exercises the ServiceConf form's server list: adding, validating, editing and deleting entries
 * through the Add/Edit dialog. Each test opens the form with Ui.Open and registers a dialog answer
 * with Ui.Answer before raising the click handler. The answer has to come first because the
 * handler only returns once the modal dialog closes. Each test then checks both form.serverList
 * and the serverListView rows, which must hold the same string arrays. The constructor's Ui.Reset
 * gives every test an empty config and a stopped service.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalneVex;
using Xunit;

namespace Tests
{
    public class ServerListTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test.
        /// </summary>
        public ServerListTests() => Ui.Reset();

        /// <summary>
        /// Reads a ListView row as the texts of its subitems in column order, so it compares
        /// directly with a serverList entry.
        /// </summary>
        static string[] Row(ListView view, int index) =>
            view.Items[index].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();

        /// <summary>Types into a ServerConf the way a user fills it.</summary>
        static void Fill(Form dialog, string code, string host, string key, string system)
        {
            // Each character of the code goes to its own box, starting at ServerIDCode1; a shorter
            // code leaves the later boxes untouched.
            for (int i = 0; i < code.Length; i++)
                Ui.Get<TextBox>(dialog, "ServerIDCode" + (i + 1)).Text = code[i].ToString();
            Ui.Get<TextBox>(dialog, "GalviLioIDText").Text = host;
            Ui.Get<TextBox>(dialog, "GalviLioAPIKey").Text = key;
            Ui.Get<TextBox>(dialog, "GalviLioSetSys").Text = system;
        }

        [Fact]
        public void AddServerAddsTheDialogsEntryToBothLists()
        {
            using (ServiceConf form = Ui.Open())
            {
                bool focusMoved = false;
                // The dialog timer answers this from inside the dialog's own message loop, while
                // the Click call below is still blocked.
                Ui.Answer(dialog =>
                {
                    Assert.Equal("Add Server", dialog.Text);
                    Fill(dialog, "A", "", "", "");
                    // Typing one character into the first code box is expected to move focus to
                    // the second box.
                    focusMoved = Ui.Get<TextBox>(dialog, "ServerIDCode2").Focused;
                    Fill(dialog, "ABCD", "lc.example.com", "key-1", "other");
                    Ui.Press(dialog, "Confirm");
                });
                Ui.Click(form, "ServerAdd_Click");

                Assert.True(focusMoved);
                Assert.Equal(new[] { "ABCD", "lc.example.com", "key-1", "other" }, form.serverList.Single());
                Assert.Equal(new[] { "ABCD", "lc.example.com", "key-1", "other" }, Row(Ui.Get<ListView>(form, "serverListView"), 0));
                Assert.True(Ui.Get<Button>(form, "buttonSave").Enabled);
            }
        }

        [Fact]
        public void ConfirmWithoutApiKeyKeepsTheDialogOpenAndAddsNothing()
        {
            using (ServiceConf form = Ui.Open())
            {
                bool stayedOpen = false;
                Ui.Answer(dialog =>
                {
                    // An API key of only spaces counts as missing.
                    Fill(dialog, "ab", "lc.example.com", "  ", "");
                    Ui.Press(dialog, "Confirm");
                    stayedOpen = dialog.Visible;
                    // Cancel closes the dialog so that the Click below can return.
                    Ui.Press(dialog, "Cancel");
                });
                Ui.Click(form, "ServerAdd_Click");

                Assert.True(stayedOpen);
                Assert.Empty(form.serverList);
                Assert.Empty(Ui.Get<ListView>(form, "serverListView").Items);
            }
        }

        [Fact]
        public void EditServerPrefillsTheDialogAndReplacesTheSelectedRow()
        {
            using (ServiceConf form = Ui.Open())
            {
                // Entries may have three fields, as here, or four, as in the next entry.
                form.ServerAddNew(new[] { "AAAA", "first.example.com", "k1" });
                form.ServerAddNew(new[] { "AB", "second.example.com", "k2", "sys" });
                var view = Ui.Get<ListView>(form, "serverListView");
                view.Items[1].Selected = true;
                string[] prefilled = null;
                Ui.Answer(dialog =>
                {
                    prefilled = new[] { "ServerIDCode1", "ServerIDCode2", "ServerIDCode3", "ServerIDCode4", "GalviLioIDText", "GalviLioAPIKey", "GalviLioSetSys" }
                        .Select(box => Ui.Get<TextBox>(dialog, box).Text).ToArray();
                    Ui.Get<TextBox>(dialog, "GalviLioIDText").Text = "changed.example.com";
                    Ui.Press(dialog, "Confirm");
                });
                Ui.Click(form, "ServerEdit_Click");

                // The code AB is spread one letter per box, with the last two boxes left empty.
                Assert.Equal(new[] { "A", "B", "", "", "second.example.com", "k2", "sys" }, prefilled);
                Assert.Equal(new[] { "AB", "changed.example.com", "k2", "sys" }, form.serverList[1]);
                Assert.Equal(new[] { "AB", "changed.example.com", "k2", "sys" }, Row(view, 1));
                // Only the selected row is replaced; row 0 keeps its original three fields.
                Assert.Equal(new[] { "AAAA", "first.example.com", "k1" }, form.serverList[0]);
            }
        }

        [Fact]
        public void DeleteServerRemovesTheSelectedRowAndEnablesSave()
        {
            // Writes a two-server config before opening, so the form loads both entries.
            File.WriteAllText(Ui.ConfigFile, "{\"LogLevel\":\"Debug\",\"KeepPrintFiles\":\"N\",\"ServerList\":[[\"AAAA\",\"a\",\"k1\"],[\"BBBB\",\"b\",\"k2\"]]}");
            using (ServiceConf form = Ui.Open())
            {
                var view = Ui.Get<ListView>(form, "serverListView");
                // Save starts disabled after a load and is enabled only by the change that
                // follows.
                Assert.False(Ui.Get<Button>(form, "buttonSave").Enabled);
                view.Items[0].Selected = true;
                Ui.Click(form, "ServerDelete_Click");

                Assert.Equal("BBBB", form.serverList.Single()[0]);
                Assert.Equal(new[] { "BBBB", "b", "k2" }, Row(view, 0));
                Assert.True(Ui.Get<Button>(form, "buttonSave").Enabled);
            }
        }
    }
}

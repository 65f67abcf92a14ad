/*
 * Checks the printer list and tools of the settings window against real CUPS queues. Before each
 * test, lpadmin adds four queues: one with duplex, landscape and colour defaults, one plain, and
 * Fax and OneNote_Desktop, which the list is expected to hide. Dispose deletes all five names in
 * Queues, including Test_Late, which one test adds. The tool test points SystemRoot at a temporary
 * folder of shell scripts that log how they were called.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalneVex;
using Xunit;

namespace Tests
{
    /// <summary>The printer list and tools, with CUPS queues that each test adds and removes.</summary>
    public class PrinterTests : IDisposable
    {
        static readonly string[] Queues = { "Test_Duplex", "Test_Plain", "Fax", "OneNote_Desktop", "Test_Late" };

        public PrinterTests()
        {
            Ui.Reset();
            Lpadmin("-p Test_Duplex -E -v socket://localhost:9100 -o sides-default=two-sided-long-edge -o orientation-requested-default=4 -o print-color-mode-default=color");
            Lpadmin("-p Test_Plain -E -v socket://localhost:9100");
            Lpadmin("-p Fax -E -v socket://localhost:9100");
            Lpadmin("-p OneNote_Desktop -E -v socket://localhost:9100");
        }

        public void Dispose()
        {
            foreach (string queue in Queues)
                Lpadmin("-x " + queue);
        }

        static void Lpadmin(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("lpadmin", arguments) { UseShellExecute = false, RedirectStandardError = true }))
                process.WaitForExit();
        }

        /// <summary>
        /// Gives the cell texts of the row with this name, or null when no row has it; more than
        /// one such row throws.
        /// </summary>
        static string[] Row(ServiceConf form, string name) => Ui.Get<ListView>(form, "printerList").Items.Cast<ListViewItem>()
            .Where(i => i.Text == name).Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).SingleOrDefault();

        static void Select(ServiceConf form, string name)
        {
            Ui.Get<ListView>(form, "printerList").Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
            // DoEvents lets the selection handlers run before the buttons are checked.
            Application.DoEvents();
        }

        [Fact]
        public void PrinterListShowsEachQueueWithDuplexAndOrientation()
        {
            using (ServiceConf form = Ui.Open())
            {
                Assert.Equal(new[] { "Test_Duplex", "True", "Landscape" }, Row(form, "Test_Duplex"));
                Assert.Equal(new[] { "Test_Plain", "False", "Portrait" }, Row(form, "Test_Plain"));
                Assert.Null(Row(form, "Fax"));
                Assert.Null(Row(form, "OneNote_Desktop"));
            }
        }

        [Fact]
        public void RefreshListPicksUpNewQueuesAndClearsTheSelection()
        {
            using (ServiceConf form = Ui.Open())
            {
                Select(form, "Test_Plain");
                Assert.True(Ui.Get<Button>(form, "printerInfoButton").Enabled);
                // It is added after the window opened, so it can only appear through the refresh.
                Lpadmin("-p Test_Late -E -v socket://localhost:9100");
                Ui.Click(form, "RefreshButton_Click");

                Assert.Equal(new[] { "Test_Late", "False", "Portrait" }, Row(form, "Test_Late"));
                // The refresh is expected to drop the selection, which disables all three printer
                // buttons.
                Assert.False(Ui.Get<Button>(form, "printerInfoButton").Enabled);
                Assert.False(Ui.Get<Button>(form, "PrinterQueueButton").Enabled);
                Assert.False(Ui.Get<Button>(form, "PrinterSettingsButton").Enabled);
            }
        }

        [Fact]
        public void CopyPrinterListPutsOneNameALineOnTheClipboard()
        {
            using (ServiceConf form = Ui.Open())
            {
                // The expected text is each row's name followed by a newline, in list order.
                var names = Ui.Get<ListView>(form, "printerList").Items.Cast<ListViewItem>().Select(i => i.Text + "\n");
                Ui.Click(form, "copyprinters_Click");
                Assert.Equal(string.Concat(names), Clipboard.GetText());
                Assert.Contains("Test_Duplex\n", Clipboard.GetText());

                Clipboard.SetText("unchanged");
                Ui.Get<ListView>(form, "printerList").Items.Clear();
                Ui.Click(form, "copyprinters_Click");
                Assert.Equal("unchanged", Clipboard.GetText());
            }
        }

        [Fact]
        public void PrinterInfoListsThePropertiesInWords()
        {
            using (ServiceConf form = Ui.Open())
            {
                string[] shown = null;
                Select(form, "Test_Duplex");
                Ui.Answer(dialog =>
                {
                    // Collects each row of the dialog's only list view as name=value.
                    shown = dialog.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text).ToArray();
                    Ui.Press(dialog, "OK");
                });
                Ui.Click(form, "printerInfoButton_Click");

                Assert.Equal(new[] { "Name=Test_Duplex", "Duplex=True", "Orientation=Landscape", "Color=Supported", "Copies=1" }, shown);
            }
        }

        [Fact]
        public void PrinterToolsStartTheirProgramsWithTheSelectedPrinter()
        {
            string systemRoot = Path.Combine(Path.GetTempPath(), "SystemRoot");
            string calls = Path.Combine(systemRoot, "calls");
            Directory.CreateDirectory(systemRoot + "/system32");
            File.Delete(calls);
            foreach (string program in new[] { "rundll32.exe", "mmc.exe" })
            {
                File.WriteAllText(systemRoot + "/system32/" + program, "#!/bin/sh\necho \"${0##*/} $*\" >> " + calls + "\n");
                Process.Start("chmod", "+x " + systemRoot + "/system32/" + program).WaitForExit();
            }
            string before = Environment.GetEnvironmentVariable("SystemRoot");
            // The form is expected to find rundll32 and mmc in SystemRoot's system32 folder.
            Environment.SetEnvironmentVariable("SystemRoot", systemRoot);
            try
            {
                using (ServiceConf form = Ui.Open())
                {
                    Select(form, "Test_Plain");
                    Ui.Click(form, "PrinterQueueButton_Click");
                    // The test waits here because the programs run on their own; each click adds
                    // one line.
                    Assert.True(Ui.WaitFor(() => File.Exists(calls) && File.ReadAllLines(calls).Length == 1));
                    Ui.Click(form, "PrinterSettingsButton_Click");
                    Assert.True(Ui.WaitFor(() => File.ReadAllLines(calls).Length == 2));
                    Ui.Click(form, "PrintManagement_Click");
                    Assert.True(Ui.WaitFor(() => File.ReadAllLines(calls).Length == 3));
                }
                string[] lines = File.ReadAllLines(calls);
                // printui's /o opens the printer queue and /e its printing preferences.
                Assert.Equal("rundll32.exe printui.dll,PrintUIEntry /o /n Test_Plain", lines[0]);
                Assert.Equal("rundll32.exe printui.dll,PrintUIEntry /e /n Test_Plain", lines[1]);
                Assert.StartsWith("mmc.exe ", lines[2]);
                Assert.EndsWith("printmanagement.msc", lines[2]);
            }
            finally
            {
                // Restores SystemRoot and removes the scripts even when an assertion fails.
                Environment.SetEnvironmentVariable("SystemRoot", before);
                Directory.Delete(systemRoot, true);
            }
        }
    }
}

/*
 * Exercises the ServiceConf form's control of the GalviLioPrint service and its files: status
 * display, start and stop, config load, save and reload, the restart offered on save, the
 * keep-print-files warning, the log tail and the removal of old print files. Tests write the
 * config or log under Ui.Folder before Ui.Open, so the form's Load reads them. Message boxes are
 * answered through Ui.Answer, whose returned list records each box as caption and text. Ui.WaitFor
 * polls wherever the form updates only after Load. Every test begins from Ui.Reset: no config, no
 * log, service stopped.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using CalneVex;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Two servers, the first with four fields and the second with three, plus Info logging and
        /// print files kept.
        /// </summary>
        const string Config = "{\"LogLevel\":\"Info\",\"KeepPrintFiles\":\"Y\",\"ServerList\":[[\"AAAA\",\"a.example.com\",\"k1\",\"sys\"],[\"BBBB\",\"b.example.com\",\"k2\"]]}";

        public ServiceTests() => Ui.Reset();

        /// <summary>
        /// A fresh controller on each call reads the current status rather than a cached one.
        /// </summary>
        static ServiceControllerStatus Status() => new ServiceController { ServiceName = "GalviLioPrint" }.Status;

        [Fact]
        public void StatusShowsTheServiceAndStartAndStopDriveIt()
        {
            File.WriteAllText(Ui.ConfigFile, Config);
            using (ServiceConf form = Ui.Open())
            {
                var label = Ui.Get<Label>(form, "lblPrintServerStatus");
                var start = Ui.Get<Button>(form, "btnPrintServerStart");
                var stop = Ui.Get<Button>(form, "btnPrintServerStop");
                // The label is polled while the message loop runs; Reset left the service stopped.
                Assert.True(Ui.WaitFor(() => label.Text == "Stopped"));
                Assert.True(start.Enabled && !stop.Enabled);

                Ui.Click(form, "btnPrintServerStart_Click");
                Assert.True(Ui.WaitFor(() => label.Text == "Running"));
                // Only the button that fits the current state is enabled.
                Assert.True(stop.Enabled && !start.Enabled);

                Ui.Click(form, "btnPrintServerStop_Click");
                Assert.True(Ui.WaitFor(() => label.Text == "Stopped"));
                // The service itself, not only the label, must end up stopped.
                Assert.Equal(ServiceControllerStatus.Stopped, Status());
            }
        }

        [Fact]
        public void StartWithoutSavedConfigIsRefused()
        {
            // Reset deleted the config, so Start has no saved settings to run with.
            using (ServiceConf form = Ui.Open())
            {
                var messages = Ui.Answer(dialog => Ui.Press(dialog, "OK"));
                Ui.Click(form, "btnPrintServerStart_Click");

                Assert.StartsWith("Error: Please fill in the configuration settings", messages.Single());
                Assert.Equal(ServiceControllerStatus.Stopped, Status());
            }
        }

        [Fact]
        public void ConfigIsLoadedAtStartInEitherFormat()
        {
            File.WriteAllText(Ui.ConfigFile, Config);
            using (ServiceConf form = Ui.Open())
            {
                Assert.Equal(new[] { "AAAA", "BBBB" }, form.serverList.Select(s => s[0]));
                Assert.Equal(2, Ui.Get<ListView>(form, "serverListView").Items.Count);
                Assert.True(Ui.Get<RadioButton>(form, "radioLogInfo").Checked);
                Assert.True(Ui.Get<CheckBox>(form, "KeepPrintFiles").Checked);
            }

            // A flat config holding one server under ServerID, GalviLioID and GalviLioAPIKey is
            // read as a one-entry list of three fields.
            File.WriteAllText(Ui.ConfigFile, "{\"ServerID\":\"OLD1\",\"GalviLioID\":\"old.example.com\",\"GalviLioAPIKey\":\"k\",\"LogLevel\":\"Debug\",\"KeepPrintFiles\":\"N\"}");
            using (ServiceConf form = Ui.Open())
            {
                Assert.Equal(new[] { "OLD1", "old.example.com", "k" }, form.serverList.Single());
                Assert.Single(Ui.Get<ListView>(form, "serverListView").Items);
                Assert.False(Ui.Get<CheckBox>(form, "KeepPrintFiles").Checked);
            }

            // With no config, Reload is disabled, the log level falls back to Debug and the list
            // stays empty.
            File.Delete(Ui.ConfigFile);
            using (ServiceConf form = Ui.Open())
            {
                Assert.False(Ui.Get<Button>(form, "buttonReload").Enabled);
                Assert.True(Ui.Get<RadioButton>(form, "radioLogDebug").Checked);
                Assert.Empty(form.serverList);
            }
        }

        [Fact]
        public void SaveConfigWritesWhatReloadReadsBack()
        {
            using (ServiceConf form = Ui.Open())
            {
                // The empty system field is saved as an empty string rather than dropped.
                form.ServerAddNew(new[] { "CCCC", "c.example.com", "k3", "" });
                Ui.Get<RadioButton>(form, "radioLogInfo").Checked = true;
                Ui.Get<CheckBox>(form, "KeepPrintFiles").Checked = true;
                Ui.Click(form, "buttonSave_Click");

                string saved = File.ReadAllText(Ui.ConfigFile);
                Assert.Contains("\"LogLevel\":\"Info\"", saved);
                Assert.Contains("\"KeepPrintFiles\":\"Y\"", saved);
                Assert.Contains("\"ServerList\":[[\"CCCC\",\"c.example.com\",\"k3\",\"\"]]", saved);

                // These unsaved changes must all be discarded by Reload, which restores exactly
                // what was saved.
                form.ServerAddNew(new[] { "DDDD", "d.example.com", "k4" });
                Ui.Get<RadioButton>(form, "radioLogDebug").Checked = true;
                Ui.Get<CheckBox>(form, "KeepPrintFiles").Checked = false;
                Ui.Click(form, "buttonReload_Click");

                Assert.Equal("CCCC", form.serverList.Single()[0]);
                Assert.Single(Ui.Get<ListView>(form, "serverListView").Items);
                Assert.True(Ui.Get<RadioButton>(form, "radioLogInfo").Checked);
                Assert.True(Ui.Get<CheckBox>(form, "KeepPrintFiles").Checked);
            }
        }

        [Fact]
        public void SaveWhileTheServiceRunsRestartsItWhenAnsweredYes()
        {
            File.WriteAllText(Ui.ConfigFile, Config);
            // It takes four seconds to stop, and Start must wait for that.
            Environment.SetEnvironmentVariable("GALVILIOPRINT_STOP_SECONDS", "4");
            // The service is started outside the form, so the form opens with it already running.
            // The variable is set only for this start and cleared right after.
            new ServiceController { ServiceName = "GalviLioPrint" }.Start();
            Environment.SetEnvironmentVariable("GALVILIOPRINT_STOP_SECONDS", null);
            using (ServiceConf form = Ui.Open())
            {
                // Yes accepts the offer to restart the running service after saving.
                var messages = Ui.Answer(dialog => Ui.Press(dialog, "Yes"));
                Ui.Click(form, "buttonSave_Click");

                Assert.StartsWith("Success: Configuration saved.", messages.Single());
                Assert.Equal(ServiceControllerStatus.Running, Status());
                // The last word of each log line names an event; the log must show the first
                // start, the stop and the restart, in that order.
                Assert.Equal(new[] { "started", "stopped", "started" }, File.ReadAllLines(Ui.LogFile).Select(l => l.Split(' ').Last()));
            }
        }

        [Fact]
        public void KeepPrintFilesIsCheckedOnlyWhenTheWarningIsAccepted()
        {
            using (ServiceConf form = Ui.Open())
            {
                var keep = Ui.Get<CheckBox>(form, "KeepPrintFiles");
                // No declines the warning.
                var messages = Ui.Answer(dialog => Ui.Press(dialog, "No"));
                keep.Checked = true; // a click toggles the box, then raises Click
                Ui.Click(form, "CheckBoxKeepPrintFiles_Click");
                Assert.StartsWith("Warning: Only use this setting", messages.Single());
                // Declining unchecks the box again and leaves Save disabled.
                Assert.False(keep.Checked || Ui.Get<Button>(form, "buttonSave").Enabled);

                Ui.Answer(dialog => Ui.Press(dialog, "Yes"));
                keep.Checked = true; // a click toggles the box, then raises Click
                Ui.Click(form, "CheckBoxKeepPrintFiles_Click");
                Assert.True(keep.Checked && Ui.Get<Button>(form, "buttonSave").Enabled);
            }
        }

        [Fact]
        public void RecentLogActivityShowsTheLastLinesOfTheWorkerLog()
        {
            // Twenty lines are in the log before the form opens.
            File.WriteAllLines(Ui.LogFile, Enumerable.Range(1, 20).Select(i => "line " + i));
            using (ServiceConf form = Ui.Open())
            {
                // The box is expected to hold the last eleven lines, 10 through 20, each ending in
                // a newline.
                string expected = string.Join("\n", Enumerable.Range(10, 11).Select(i => "line " + i)) + "\n";
                Assert.True(Ui.WaitFor(() => Ui.Get<TextBox>(form, "LogFileText").Text == expected));

                File.WriteAllText(Ui.LogFile, "one\ntwo\n");
                // A log shorter than the requested count comes back whole.
                Assert.Equal("one\ntwo\n", Ui.Call(form, "TailLog", 12));
                File.Delete(Ui.LogFile);
                // A missing log yields an empty string rather than an error.
                Assert.Equal("", Ui.Call(form, "TailLog", 12));
            }
        }

        [Fact]
        public void OldPrintFilesAreRemovedAtStart()
        {
            string tmp = "/usr/share/EvteTo/print_tmp";
            Directory.CreateDirectory(tmp);
            File.WriteAllText(tmp + "/old.prn", "x");
            // Both files start with the current time; only the old one is moved three hours back
            // below.
            File.WriteAllText(tmp + "/new.prn", "x");
            // Mono on Linux reports the last write time as the creation time.
            File.SetLastWriteTimeUtc(tmp + "/old.prn", DateTime.UtcNow.AddHours(-3));
            using (ServiceConf form = Ui.Open())
            {
                // The removal may finish after Load, so it is polled; the recent file must
                // survive.
                Assert.True(Ui.WaitFor(() => !File.Exists(tmp + "/old.prn")));
                Assert.True(File.Exists(tmp + "/new.prn"));
            }
            // Ui.Reset does not clean this directory, so the test removes the file it left behind.
            File.Delete(tmp + "/new.prn");
        }

        [Fact]
        public void OpenLogFileWithoutALogSaysSo()
        {
            using (ServiceConf form = Ui.Open())
            {
                // Reset removed the worker log, so the viewer has nothing to open and reports it.
                var messages = Ui.Answer(dialog => Ui.Press(dialog, "OK"));
                Ui.Click(form, "viewLog_Click");
                Assert.Equal("Error: Log file not found!", messages.Single());
            }
        }
    }
}

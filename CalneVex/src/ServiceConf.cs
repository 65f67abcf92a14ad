/*
 * Lets an administrator edit the JSON configuration file of a Windows print service, start and
 * stop that service, inspect installed printers through WMI and printui, and watch the end of the
 * service log. Load sets the config path under the common application data folder, reads the file
 * into serverList and the option controls, fills the printer list, and starts two background
 * loops. One loop posts a log tail and a service status check to the UI thread every 2 seconds,
 * and the other deletes old temporary print files every hour. Server rows are held twice, in
 * serverList and in serverListView, at the same indexes, and the add, edit and delete handlers
 * change both. Edits enable Save, and Save writes serverList, the log level and the keep-files
 * flag back to the same file.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Windows.Forms;
using System.IO;
using System.Windows;
using System.Drawing;
using System.Security.Principal;
using System.Management;
using System.Collections;
using System.Drawing.Printing;
using System.Text.Json;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace CalneVex
{

    public class ServiceConf : Form
    {
        
        /// <summary>
        /// Folder that RemoveOldPrintFiles purges, under the same parent folder as the log folder
        /// from getLogPath rather than inside it.
        /// </summary>
        private const string TEMP_DIR_NAME = "print_tmp";

        /// <summary>
        /// Shape of the JSON config file, where System.Text.Json maps each property to a key of the
        /// same name. Saving fills only ServerList, LogLevel, LogLocation and KeepPrintFiles, so
        /// ServerID, GalviLioID, GalviLioAPIKey and GalviLioSetSys are written as null. ServerID,
        /// GalviLioID and GalviLioAPIKey are read only to build a server row from a file that lacks
        /// ServerList.
        /// </summary>
        public class appConfigFile
        {
            public string? ServerID { get; set; }
            public string? GalviLioID { get; set; }
            public string? GalviLioAPIKey { get; set; }
            public string? LogLevel { get; set; }
            public string? LogLocation { get; set; }
            public string? GalviLioSetSys { get; set; }
            /// <summary>
            /// Stored as the text "Y" or "N" rather than a bool; getAppConfig treats anything but
            /// exactly "Y" as unchecked.
            /// </summary>
            public string? KeepPrintFiles { get; set; }
            /// <summary>
            /// Each entry is one server row as a string array. The first two elements show in the
            /// Server code and Hostname columns, and any further elements are kept and saved but
            /// not displayed.
            /// </summary>
            public List<String[]>? ServerList { get; set; }
        }

        /// <summary>
        /// Working copy of the server rows, kept index-aligned with serverListView so that a
        /// selected list index addresses the same row here.
        /// </summary>
        public List<String[]> serverList = new List<string[]>();
        /// <summary>
        /// Full path of the config file. It stays empty until Load sets it, so getAppConfig,
        /// setAppConfig and the Start check all depend on Load having run.
        /// </summary>
        private string myConfFile = "";
        /// <summary>
        /// Holds "Debug" or "Info"; getAppConfig turns any other stored value into "Debug", and
        /// setAppConfig writes it unchanged.
        /// </summary>
        private string myLoggingLevel = "Debug";
        /// <summary>
        /// Latches true on the first failed status check and is never reset.
        /// </summary>
        private bool badServiceShown = false;
        

        public ServiceConf()
        {
            InitializeComponent();
            // The list columns are added in code, so RefreshButton_Click must add the same three
            // printer columns again, because ListView.Clear also removes columns.
            printerList.Columns.Add("Name", 340);
            printerList.Columns.Add("Duplex", 51);
            printerList.Columns.Add("Orientation", 80);
            serverListView.Columns.Add("Server code", 80);
            serverListView.Columns.Add("Hostname", 222);
            // Replaces the title set in InitializeComponent, so this line must stay after that
            // call; the version comes from the assembly metadata.
            this.Text = "GalviLioPrintService Configurator " + typeof(ServiceConf).Assembly.GetName().Version;
        }

        private void ServiceConf_Load(object sender, EventArgs e)
        {
            // Without administrator rights nothing is loaded and no loops start; the message box
            // blocks until it is dismissed, and then the application exits.
            if (IsAdministrator())
            {
                // The config file sits beside the service log, in the folder from getLogPath.
                myConfFile = getLogPath() + @"\apiprintconf.conf";
                // CreateDirectory does nothing when the folder already exists; it makes sure
                // setAppConfig can write the config file on first use.
                Directory.CreateDirectory(getLogPath());
                getAppConfig();
                PopulateInstalledPrintersList();
                var cts = new CancellationTokenSource();
                // One token stops both loops. It is cancelled when the form is disposed, and each
                // loop sees the cancellation at its next check, after its current delay ends.
                Disposed += (s, a) => cts.Cancel();
                Task.Run(async () => {
                  while(!cts.Token.IsCancellationRequested){
                    // The loop runs on a thread pool thread, so the log read and status check go
                    // to the UI thread through BeginInvoke, which queues the work and returns
                    // without waiting.
                    LogFileText.BeginInvoke((MethodInvoker)delegate { LogFileText.Text = TailLog( 12); checkServiceStatus(); });
                    await Task.Delay(TimeSpan.FromSeconds(2));
                  }
                }, cts.Token);
                // Runs RemoveOldPrintFiles once at start and then hourly, directly on a thread
                // pool thread, since it touches no controls.
                Task.Run(async () => {
                  while(!cts.Token.IsCancellationRequested){
                    RemoveOldPrintFiles();
                    await Task.Delay(TimeSpan.FromHours(1));
                  }
                }, cts.Token);
            }
            else
            {
                string sCaption = "Permissions Denied";
                MessageBox.Show("Reopen this application as Administrator", sCaption);
                Application.Exit();
            }
        }

        /// <summary>
        /// Returns the end of the service log. It steps backwards one byte at a time from the end,
        /// counting line feed bytes until numLines have been seen or the start is reached. For
        /// example, with a file "a\nb\nc\n" and numLines 2, the trailing line feed counts first and
        /// the one after "b" second, and "c\n" is returned. A log that ends in a newline therefore
        /// shows numLines minus one full lines.
        /// </summary>
        private string TailLog(int numLines) {
          int lines = 0;
          string text = "";
          byte[] oneChar = new byte[1];
          bool atStart = false;
          // A missing log gives an empty box rather than an error.
          if (!File.Exists(getLogPath() + @"\GalviLioPrintWorkerService.log" )) return "";
          using (var reader = new FileStream(getLogPath() + @"\GalviLioPrintWorkerService.log", 
            FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
            reader.Seek(0, SeekOrigin.End);
            while (lines < numLines) {
              try {
                // Seeking before the first byte throws IOException, which is how the loop detects
                // the start of the file; an empty file ends here at once and returns "".
                reader.Seek(-1, SeekOrigin.Current);
              }
              catch (IOException) {
                atStart = true;
                break;
              }
              // Read moves the position forward by one byte, so the seek below steps back and
              // leaves the position on the byte just examined.
              reader.Read(oneChar, 0, 1);
              if (oneChar[0] == 0x0A) lines++;
              reader.Seek(-1, SeekOrigin.Current);
            }
            // After numLines line feeds have been counted, the position sits on the last one
            // found, and stepping over it starts the text on the next line. At the start of the
            // file nothing is skipped.
            if (!atStart) reader.Seek(1,SeekOrigin.Current);
            // Disposing the StreamReader also closes the FileStream; ReadToEnd reads from the
            // chosen position to the end of the file.
            using (var sr = new StreamReader(reader)) {
                text = sr.ReadToEnd();
              }
            }
          return text;
        }

        /// <summary>
        /// Adds one row per installed printer, except the names excluded below, with duplex and
        /// orientation read from Win32_PrinterConfiguration.
        /// </summary>
        private void PopulateInstalledPrintersList()
        {
            for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; ++i)
            {
                string printerName = PrinterSettings.InstalledPrinters[i];
                // These exact names, and any name with the given prefix, are left out of the list.
                if (!printerName.Equals("Microsoft Print to PDF") &&
                    !printerName.Equals("Microsoft XPS Document Writer") &&
                    !printerName.StartsWith("OneNote") &&
                    !printerName.Equals("Fax")
                    )
                {
                    ListViewItem item = new ListViewItem(printerName);
                    try
                    {
                            // The name is placed inside a WQL string literal, so backslashes are
                            // doubled and single quotes escaped first. For example, \\hostA\Lab'2
                            // becomes \\\\hostA\\Lab\'2.
                            ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT Duplex,Orientation FROM Win32_PrinterConfiguration WHERE Name = '" + printerName.Replace(@"\", @"\\").Replace("'", @"\'") + "'");
                            foreach (ManagementObject mngntObj in query.Get())
                            {
                                foreach (PropertyData property in mngntObj.Properties)
                                {
                                    string propertyValue = property.Value?.ToString() ?? string.Empty;
                                    if (property.Name.Equals("Orientation"))
                                    {
                                        propertyValue = GetOrientationFromInt(propertyValue);
                                    }
                                    // Each returned property becomes a subitem, in the order the
                                    // result lists them, under the Duplex and Orientation columns;
                                    // Orientation numbers are turned into words first.
                                    item.SubItems.Add(propertyValue);
                                }
                                //should only be 1 printer per result
                                break;
                            }
                    }
                    catch (Exception) {}
                    // A WMI failure leaves the row with only the printer name, and the row is
                    // still listed.
                    printerList.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Folder for the service log and the config file, under the machine-wide common
        /// application data folder, so the path is the same for every user account.
        /// </summary>
        public string getLogPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\EvteTo\GalviLioPrintWorkerService";
        }

        /// <summary>
        /// Reads the config file into serverList, the log level and the keep-files box, then fills
        /// serverListView; when no file exists, the only effect is that Reload is disabled. Any
        /// exception in the outer try shows the error and skips filling the list, for example when
        /// LogLevel or KeepPrintFiles is null and ToString fails. The log level radios are still
        /// set afterwards.
        /// </summary>
        private void getAppConfig()
        {
            //See if the config file exists and open it to display the configuration
            if (File.Exists(myConfFile))
            {
                appConfigFile appConfig = new appConfigFile();
                try
                {
                    // Deserialize matches property names case-sensitively by default, so the keys
                    // must match the appConfigFile names exactly.
                    appConfig = JsonSerializer.Deserialize<appConfigFile>(File.ReadAllText(myConfFile));
                    myLoggingLevel = appConfig.LogLevel.ToString();
                    // Setting Checked from code raises no Click event, so the keep-files warning
                    // is not shown while loading.
                    KeepPrintFiles.Checked = appConfig.KeepPrintFiles.ToString().Equals("Y");
                    // Takes the deserialized list itself, which is null when the file has no
                    // ServerList key.
                    this.serverList = appConfig.ServerList;
                    try
                    {
                        // A config without ServerList is read as a single server built from
                        // ServerID, GalviLioID and GalviLioAPIKey, in that order. After the next save
                        // ServerList is written, so this branch no longer runs for that file.
                        if (serverList == null)
                        {
                            serverList = new List<string[]>();
                            string[] server = { appConfig.ServerID.ToString(), appConfig.GalviLioID.ToString(),appConfig.GalviLioAPIKey.ToString() };
                            serverList.Add(server);
                        }
                    }
                    catch (Exception oldEx)
                    {
                        string sOldCaption = "Read Old Config Failed";
                        MessageBox.Show(oldEx.ToString(), sOldCaption);
                    }
                    // Appends rows to serverListView, so callers must clear the view first, as
                    // buttonReload_Click does.
                    fillServerListView();
                }
                catch (Exception e)
                {
                    string sCaption = "Config Read Failed";
                    MessageBox.Show(e.ToString(), sCaption);
                }
            }
            else
            {
                // config file is not present so disable Reload button as there is nowhere to reload from.
                buttonReload.Enabled = false;
            }

            // myLoggingLevel keeps its previous value when no file was read. Checking a radio that
            // is not yet checked raises CheckedChanged, and radioLog_CheckedChanged then enables
            // Save; buttonReload_Click turns Save off again after this call.
            if (myLoggingLevel == "Info")
            {
                radioLogInfo.Checked = true;
            }
            else
            {
                radioLogDebug.Checked = true;
                myLoggingLevel = "Debug";
            }
        }

        /// <summary>
        /// A ListViewItem built from a string array takes the first element as its text and the
        /// rest as subitems, so element 0 fills Server code and element 1 fills Hostname.
        /// </summary>
        private void fillServerListView()
        {
            for (int i = 0; i < this.serverList.Count;i++)
            {
                ListViewItem item = new ListViewItem(serverList[i]);
                serverListView.Items.Add(item);
            }
        }

        /// <summary>
        /// Writes the current serverList, log level and keep-files flag as JSON, replacing the
        /// config file whole. When serializing or writing fails, it shows the error, disables
        /// Reload and returns false.
        /// </summary>
        private bool setAppConfig()
        {
            string jsonString = "";
            if (!File.Exists(myConfFile))
            {
                File.Delete(myConfFile);
            }

            appConfigFile appConfig = new appConfigFile();
            try
            {
                appConfig.ServerList = serverList;
                appConfig.LogLevel = myLoggingLevel;
                appConfig.LogLocation = "";
                // "Y" and "N" match the exact "Y" test in getAppConfig.
                appConfig.KeepPrintFiles = KeepPrintFiles.Checked ? "Y" : "N";
                // Properties left unset on this new object are written as null keys.
                jsonString = JsonSerializer.Serialize(appConfig);
                File.WriteAllText(myConfFile, jsonString);
                // A file now exists, so Reload has something to read.
                buttonReload.Enabled = true;
            }
            catch (Exception e)
            {
                string sCaption = "Config Write Failed";
                MessageBox.Show(e.ToString(), sCaption);
                buttonReload.Enabled = false;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true only when the current token is in the built-in Administrators role. Under
        /// UAC, a non-elevated process of an administrator account gets false.
        /// </summary>
        public static bool IsAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private void updatePrinterQueue()
        {
            using (var searcher = new ManagementObjectSearcher(new SelectQuery("Win32_PrintJob")))
            using (var results = searcher.Get())
            {
                foreach (ManagementObject result in results)
                {
                    var parts = ((string)result["Name"]).Split(',');
                    var printerName = parts[0];
                    var jobId = parts[1];
                    var documentName = (string)result["Document"];
                    var jobStatus = (string)result["JobStatus"];
                }
            }
        }

        /// <summary>
        /// Refreshes the status label and the Start and Stop buttons from the service state; the
        /// loop started in Load calls it on the UI thread every 2 seconds. A new ServiceController
        /// on each call means the status is read fresh each time.
        /// </summary>
        private void checkServiceStatus()
        {
            try
            {
                using ServiceController sc = new ServiceController { ServiceName = "GalviLioPrint" };
                // Only Running enables Stop and only Stopped enables Start, so neither button can
                // be pressed while a change is pending.
                if (sc.Status.ToString() == "Running")
                {
                    lblPrintServerStatus.Text = sc.Status.ToString();
                    lblPrintServerStatus.ForeColor = System.Drawing.Color.Green;
                    btnPrintServerStop.Enabled = true;
                    btnPrintServerStart.Enabled = false;
                }
                else if (sc.Status.ToString() == "Stopped")
                {
                    lblPrintServerStatus.Text = sc.Status.ToString();
                    lblPrintServerStatus.ForeColor = System.Drawing.Color.Red;
                    btnPrintServerStop.Enabled = false;
                    btnPrintServerStart.Enabled = true;
                }
                else
                {
                    // StopPending and StartPending get a space added for display, and any other
                    // state name is shown as it is; all of these show in orange with both buttons
                    // disabled.
                    string svcstatus = sc.Status.ToString() ;
                    if (svcstatus.Equals("StopPending"))
                    {
                      svcstatus = "Stop Pending";
                    }
                    if (svcstatus.Equals("StartPending"))
                    {
                      svcstatus = "Start Pending";
                    }
                    lblPrintServerStatus.Text = svcstatus;
                    lblPrintServerStatus.ForeColor = System.Drawing.Color.Orange;
                    btnPrintServerStop.Enabled = false;
                    btnPrintServerStart.Enabled = false;
                }
            } catch (Exception e)
            {
                // Any failure reading the service, for example when it is not installed, shows the
                // exception once and closes the tool. Checks posted while the box is open return.
                if (badServiceShown)
                {
                    return;
                }
                // The flag is set before MessageBox.Show because the dialog keeps processing
                // messages, so queued ticks run while it is open and must hit the early return
                // above.
                badServiceShown = true;
                string sCaption = "Bad Service";
                MessageBox.Show(e.ToString(), sCaption);
                Application.Exit();
            }
        }
        
        /// <summary>
        /// Deletes files in the temp print folder whose creation time is more than 2 hours old.
        /// Because it runs hourly, a file created at 10:00 survives the 11:30 run at 1.5 hours and
        /// is removed at 12:30 at 2.5 hours, so a file can last up to about 3 hours.
        /// </summary>
        private void RemoveOldPrintFiles() {
          //Every hour delete print files older than 2 hours
          string tmpPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\EvteTo\" + TEMP_DIR_NAME;
          // A missing folder is not created; the run simply does nothing.
          if (!Directory.Exists(tmpPath)) {
            return;
          }
          var di = new DirectoryInfo(tmpPath);
          // Only files directly in the folder are checked; subfolders are not searched.
          foreach (var file in di.GetFiles("*.*")) {
            if (DateTime.UtcNow - file.CreationTimeUtc > TimeSpan.FromHours(2)) {
              // A file still in use is left for the next run.
              try {
                File.Delete(file.FullName);
              }
              catch (IOException) {
              }
            }
          }
        }

        private void buttonReload_Click(object sender, EventArgs e)
        {
            // clear all the elements on the form, and read the configuration file back in
            // see getAppConfig().
            serverListView.Items.Clear();
            serverList.Clear();
            getAppConfig();
            // After a reload there is nothing unsaved, so both buttons stay off until the next
            // edit.
            buttonReload.Enabled = false;
            buttonSave.Enabled = false;
        }

        /// <summary>
        /// Saves first, and offers a restart only when the write succeeded and the service is
        /// running.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            if (setAppConfig())
            {
                // Save stays off until an edit handler enables it again.
                buttonSave.Enabled = false;
                ServiceController sc = new ServiceController { ServiceName = "GalviLioPrint" };
                if (sc.Status.ToString() == "Running")
                {
                    DialogResult result = MessageBox.Show("Configuration saved.  Would you like to restart the service to apply the new settings?", "Success", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result == DialogResult.Yes)
                    {
                        try
                        {
                            sc.Stop();
                            // Waits, for at most 30 s, until the service has stopped before Start.
                            // The window does not respond during the wait.
                            sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                            sc.Start();
                        }
                        catch (Exception ex)
                        {
                            // Shows the inner exception's message when there is one, otherwise the
                            // outer message.
                            MessageBox.Show(ex.InnerException != null ? ex.InnerException.Message : ex.Message, "Error");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Checks the state again, because the button state can be up to one 2-second tick old. The
        /// stop is requested without waiting, and the next status tick shows the pending state.
        /// </summary>
        private void btnPrintServerStop_Click(object sender, EventArgs e)
        {
            ServiceController sc = new ServiceController { ServiceName = "GalviLioPrint" };
            if (sc.Status.ToString() == "Running")
            {
                try
                {
                    sc.Stop();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.InnerException != null ? ex.InnerException.Message : ex.Message, "Error");
                }
            }
        }
        /// <summary>
        /// Starts the service only from Stopped and without waiting; the status loop shows the
        /// progress.
        /// </summary>
        private void btnPrintServerStart_Click(object sender, EventArgs e)
        {
            ServiceController sc = new ServiceController { ServiceName = "GalviLioPrint" };
            if (sc.Status.ToString() == "Stopped")
            {
                // Refuses to start while no config file exists at myConfFile, so a first start
                // always follows a successful save.
                if (!File.Exists(myConfFile))
                {
                    MessageBox.Show("Please fill in the configuration settings and save them before trying to start the printer service.", "Error");
                    return;
                }
                try
                {
                    sc.Start();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.InnerException != null ? ex.InnerException.Message : ex.Message, "Error");
                }
            }
        }

        /// <summary>
        /// Copies the radio choice into myLoggingLevel, which can only become "Info" or "Debug".
        /// </summary>
        private void updateLogging()
        {
            if (radioLogInfo.Checked)
            {
                myLoggingLevel = "Info";
            }
            else
            {
                myLoggingLevel = "Debug";
            }
        }

        /// <summary>
        /// Both radios share this handler. It fires for the radio being unchecked and for the one
        /// being checked, and either way Save is enabled.
        /// </summary>
        private void radioLog_CheckedChanged(object sender, EventArgs e)
        {
            updateLogging();
            buttonSave.Enabled = true;
        }

        /// <summary>
        /// Copies the printer names, each followed by "\n", without the Duplex and Orientation
        /// columns.
        /// </summary>
        private void copyprinters_Click(object sender, EventArgs e)
        {
            string inst = "";

            for (int x = 0; x < printerList.Items.Count; ++x)
            {
                inst += printerList.Items[x].Text + "\n";
            }
            // Clipboard.SetText rejects an empty string, so an empty list copies nothing.
            if (inst.Length > 0)
            {
                Clipboard.SetText(inst);
            }
        }
        private void viewLog_Click(object sender, EventArgs e)
        {
            if (File.Exists(getLogPath() + @"\GalviLioPrintWorkerService.log"))
            {
                // Opens the same log file that TailLog reads in Notepad and does not wait for it.
                Process.Start("notepad.exe", getLogPath() + @"\GalviLioPrintWorkerService.log");
            }
            else
            {
                MessageBox.Show("Log file not found!", "Error");
            }
        }

        /// <summary>
        /// Click fires after the box has toggled, so Checked already holds the new state. Only
        /// turning the option on asks for confirmation; answering No unchecks it again and turns
        /// Save off.
        /// </summary>
        private void CheckBoxKeepPrintFiles_Click(object sender, EventArgs e)
        {
            buttonSave.Enabled = true;
            if (KeepPrintFiles.Checked)
            {
                DialogResult result = MessageBox.Show("Only use this setting if instructed to do so by EvteTo.  This option will use a ton of disk space and should be turned off after troubleshooting is complete. Still Continue?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.No)
                {
                    KeepPrintFiles.Checked = false;
                    buttonSave.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Starts the Print Management console through mmc. Disposing the Process object only
        /// releases its handle and does not close the console.
        /// </summary>
        private void PrintManagement_Click(object sender, EventArgs e)
        {
            string mmc = System.Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\mmc.exe");
            string path = @"C:\Windows\System32\printmanagement.msc";
            var startInfo = new ProcessStartInfo(mmc, path);
            using (Process process = new Process())
            {
                    process.StartInfo = startInfo;
                    process.Start();
            }
        }

        private void RefreshButton_Click(object sender, EventArgs e)
        {
          // Clear removes columns as well as items, so the three columns are added again with the
          // constructor's widths.
          printerList.Clear();
          printerList.Columns.Add("Name", 340);
          printerList.Columns.Add("Duplex", 51);
          printerList.Columns.Add("Orientation", 80);
          PopulateInstalledPrintersList();
          // The rebuilt list has no selection, so calling the selection handler disables the
          // printer buttons.
          printerList_SelectedIndexChanged(sender,e);

        }
        private void PrinterQueueButton_Click(object sender, EventArgs e)
        {
            // Needs a selected row; the button is enabled only while printerList has a selection.
            string sPrinterName = printerList.Items[printerList.SelectedIndices[0]].Text;
            string rundll32 = System.Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\rundll32.exe");
            string rundllCmd = "printui.dll,PrintUIEntry";
            // /o opens the print queue window for the named printer; the name is quoted because
            // printer names can contain spaces.
            string arguments = "/o /n \"" + sPrinterName + "\"";
            var startInfo = new ProcessStartInfo(rundll32, rundllCmd + " " + arguments);
            using (Process process = new Process())
            {
                    process.StartInfo = startInfo;
                    process.Start();
            }
        }

        private void PrinterSettingsButton_Click(object sender, EventArgs e)
        {
            string sPrinterName = printerList.Items[printerList.SelectedIndices[0]].Text;
            string rundll32 = System.Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\rundll32.exe");
            string rundllCmd = "printui.dll,PrintUIEntry";
            // /e opens the printing preferences of the named printer, quoted the same way as for
            // the queue button.
            string arguments = "/e /n \"" + sPrinterName + "\"";
            var startInfo = new ProcessStartInfo(rundll32, rundllCmd + " " + arguments);
            using (Process process = new Process())
            {
                    process.StartInfo = startInfo;
                    process.Start();
            }
        }

        /// <summary>
        /// Shows every non-empty property of the selected printer's Win32_PrinterConfiguration
        /// entry in a modal dialog built in code.
        /// </summary>
        private void printerInfoButton_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            string printerName = printerList.Items[printerList.SelectedIndices[0]].Text;

            try
            {
                // Uses the same escaping as PopulateInstalledPrintersList; "\\\\" in a regular
                // string literal is two backslash characters.
                ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM Win32_PrinterConfiguration WHERE Name = '" + printerName.Replace(@"\","\\\\").Replace("'", @"\'") + "'");
                foreach (ManagementObject printerProperties in query.Get())
                {
                    using (Form form = new Form())
                    {
                        form.Text = "Printer Info";
                        form.ClientSize = new System.Drawing.Size(500, 420);
                        form.FormBorderStyle = FormBorderStyle.FixedDialog;
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.MinimizeBox = false;
                        form.MaximizeBox = false;
                        ListView propertiesListView = new ListView
                        {
                            View = System.Windows.Forms.View.Details,
                            Bounds = new System.Drawing.Rectangle(10, 10, 480, 360),
                            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
                        };
                        propertiesListView.Columns.Add("Property", 200);
                        propertiesListView.Columns.Add("Value", 300);
                        foreach (PropertyData property in printerProperties.Properties)
                        {
                            ListViewItem propertyItem = new ListViewItem(property.Name);
                            string propertyValue = property.Value?.ToString() ?? string.Empty;
                            // Null and empty values are skipped, so the dialog lists only
                            // properties that have a value.
                            if (!string.IsNullOrEmpty(propertyValue))
                            {
                                if (property.Name.Equals("Orientation"))
                                {
                                    propertyValue = GetOrientationFromInt(propertyValue);
                                }
                                if (property.Name.Equals("Color"))
                                {
                                    // Only the value "2" is shown as Supported; every other value
                                    // reads Not Supported.
                                    propertyValue = propertyValue.Equals("2") ? "Supported" : "Not Supported";
                                }
                                propertyItem.SubItems.Add(propertyValue);
                                propertiesListView.Items.Add(propertyItem);
                            }
                        }
                        Button okButton = new Button
                        {
                            Text = "OK",
                            Bounds = new System.Drawing.Rectangle(400, 385, 75, 23),
                            DialogResult = DialogResult.OK,
                            Anchor = AnchorStyles.Bottom | AnchorStyles.Right
                        };
                        form.Controls.AddRange(new Control[] { propertiesListView, okButton });
                        form.AcceptButton = okButton;
                        Cursor.Current = Cursors.Default;
                        // The wait cursor is reset before the modal dialog opens; the finally
                        // block resets it again on the no-match and error paths.
                        form.ShowDialog();
                    }
                    // Only the first matching configuration is shown.
                    break;
                }
            }
            catch (ManagementException ex)
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show("An error occurred while querying the printer configuration: " + ex.Message, "Error");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Turns a numeric orientation into a name: "2" gives "Landscape", while "7" or a
        /// non-number comes back unchanged.
        /// </summary>
        private string GetOrientationFromInt(string orientation)
        {
            if (int.TryParse(orientation, out int orientationInt))
            {
                switch (orientationInt)
                {
                    case 1:
                        return "Portrait";
                    case 2:
                        return "Landscape";
                    case 3:
                        return "Reverse Portrait";
                    case 4:
                        return "Reverse Landscape";
                }
            }
            // Handle the case where orientation is not a valid integer or does not match any known values
            return orientation;
        }

        /// <summary>
        /// Enables the three printer buttons exactly while a row is selected, which the handlers
        /// that read SelectedIndices[0] rely on.
        /// </summary>
        private void printerList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (printerList.SelectedIndices.Count == 0)
            {
                printerInfoButton.Enabled = false;
                PrinterQueueButton.Enabled = false;
                PrinterSettingsButton.Enabled = false;
            }
            else
            {
                printerInfoButton.Enabled = true;
                PrinterQueueButton.Enabled = true;
                PrinterSettingsButton.Enabled = true;
            }
        }

        /// <summary>
        /// Enables Edit and Delete only while a server row is selected, so their handlers can read
        /// SelectedIndices[0].
        /// </summary>
        private void ServerList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (serverListView.SelectedIndices.Count == 0)
            {
                serverEditButton.Enabled = false;
                serverDeleteButton.Enabled = false;
            }
            else
            {
                serverEditButton.Enabled = true;
                serverDeleteButton.Enabled = true;
            }
        }
 
        private void ServerAdd_Click(object sender, EventArgs e)
        {
            // Opens the server dialog modally and passes this form to it.
            ServerConf childForm = new ServerConf(this);
            childForm.ShowDialog();
        }
        /// <summary>
        /// Appends one row to the view and to serverList at the same index, and enables Save and
        /// Reload.
        /// </summary>
        public void ServerAddNew(String[] row)
        {
            if (serverList == null)
            {
                serverList = new List<string[]>();
            }
            ListViewItem item = new ListViewItem(row);
            serverListView.Items.Add(item);
            // The array itself is stored in both places, not a copy.
            serverList.Add(row);
            buttonReload.Enabled = true;
            buttonSave.Enabled = true;
        }
        private void ServerEdit_Click(object sender, EventArgs e)
        {
            if (serverListView.SelectedItems.Count == 0)
            {
                return;
            }
            var rowNumber = serverListView.Items[serverListView.SelectedIndices[0]].Index;
            // Passes the array from serverList at the index of the selected view row, since both
            // hold rows in the same order.
            ServerConf childForm = new ServerConf(this, serverList[rowNumber] );
            childForm.ShowDialog();
        }
        public void ServerEditOld(String[] row)
        {
            // Finds the row from the current selection of serverListView, so the selection must
            // still be the row being edited when this runs.
            var rowNumber = serverListView.Items[serverListView.SelectedIndices[0]].Index;
            ListViewItem item = new ListViewItem(row);
            // The view item and the serverList entry are both replaced at the same index, which
            // keeps the two aligned.
            serverListView.Items[rowNumber] = item;
            serverList[rowNumber] = row;
            buttonReload.Enabled = true;
            buttonSave.Enabled = true;
        }
        private void ServerDelete_Click(object sender, EventArgs e)
        {
            // Removes the same index from the view and from serverList; Delete is enabled only
            // while a row is selected.
            var rowNumber = serverListView.Items[serverListView.SelectedIndices[0]].Index;
            serverListView.Items.RemoveAt(rowNumber);
            serverList.RemoveAt(rowNumber);
            // Once the list is empty no row can be selected, so Edit and Delete are turned off.
            if (serverListView.Items.Count < 1)
            {
                serverEditButton.Enabled = false;
                serverDeleteButton.Enabled = false;
            }
            serverListView.Focus();
            buttonReload.Enabled = true;
            buttonSave.Enabled = true;
        }
        /// <summary>
        /// Sets Add, Edit and Delete to the same enabled state in one call.
        /// </summary>
        private void EnableServerButtons(bool enable)
        {
            if (enable)
            {
                serverAddButton.Enabled = true;
                serverEditButton.Enabled = true;
                serverDeleteButton.Enabled = true;
            }
            else
            {
                serverAddButton.Enabled = false;
                serverEditButton.Enabled = false;
                serverDeleteButton.Enabled = false;
            }
        }

        private System.Windows.Forms.Label labelGalviLioServerList;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBoxStatus;
        private System.Windows.Forms.Label lblPrintServerStatus;
        private System.Windows.Forms.Button btnPrintServerStart;
        private System.Windows.Forms.Button btnPrintServerStop;
        private System.Windows.Forms.GroupBox groupBoxConfig;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox printerlisttext;
        private System.Windows.Forms.Button copyPrintersButton;
        private System.Windows.Forms.ListView printerList;
        private System.Windows.Forms.Button viewLog;
        private System.Windows.Forms.Label loglevellabel;
        private System.Windows.Forms.RadioButton radioLogDebug;
        private System.Windows.Forms.RadioButton radioLogInfo;
        private System.Windows.Forms.Button buttonReload;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.TextBox GalviLioSetSys;
        private System.Windows.Forms.CheckBox KeepPrintFiles;
        private System.Windows.Forms.Label troubletext;
        private System.Windows.Forms.GroupBox groupBoxLog;
        private System.Windows.Forms.TextBox LogFileText;
        private System.Windows.Forms.Button printerInfoButton;
        private System.Windows.Forms.Button PrintManagementButton;
        private System.Windows.Forms.Button PrinterQueueButton;
        private System.Windows.Forms.Button PrinterSettingsButton;
        private System.Windows.Forms.Button RefreshButton;
        private System.Windows.Forms.ListView serverListView;
        private System.Windows.Forms.Button serverDeleteButton;
        private System.Windows.Forms.Button serverEditButton;
        private System.Windows.Forms.Button serverAddButton;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on the Dispose path, not when called from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceConf));
            this.labelGalviLioServerList = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBoxStatus = new System.Windows.Forms.GroupBox();
            this.lblPrintServerStatus = new System.Windows.Forms.Label();
            this.btnPrintServerStart = new System.Windows.Forms.Button();
            this.btnPrintServerStop = new System.Windows.Forms.Button();
            this.viewLog = new System.Windows.Forms.Button();
            this.groupBoxConfig = new System.Windows.Forms.GroupBox();
            this.serverDeleteButton = new System.Windows.Forms.Button();
            this.serverEditButton = new System.Windows.Forms.Button();
            this.serverAddButton = new System.Windows.Forms.Button();
            this.serverListView = new System.Windows.Forms.ListView();
            this.KeepPrintFiles = new System.Windows.Forms.CheckBox();
            this.troubletext = new System.Windows.Forms.Label();
            this.loglevellabel = new System.Windows.Forms.Label();
            this.radioLogDebug = new System.Windows.Forms.RadioButton();
            this.radioLogInfo = new System.Windows.Forms.RadioButton();
            this.buttonReload = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.printerlisttext = new System.Windows.Forms.GroupBox();
            this.RefreshButton = new System.Windows.Forms.Button();
            this.PrinterSettingsButton = new System.Windows.Forms.Button();
            this.PrinterQueueButton = new System.Windows.Forms.Button();
            this.printerInfoButton = new System.Windows.Forms.Button();
            this.printerList = new System.Windows.Forms.ListView();
            this.PrintManagementButton = new System.Windows.Forms.Button();
            this.copyPrintersButton = new System.Windows.Forms.Button();
            this.groupBoxLog = new System.Windows.Forms.GroupBox();
            this.LogFileText = new System.Windows.Forms.TextBox();
            this.groupBoxStatus.SuspendLayout();
            this.groupBoxConfig.SuspendLayout();
            this.printerlisttext.SuspendLayout();
            this.groupBoxLog.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelGalviLioServerList
            // 
            this.labelGalviLioServerList.AutoSize = true;
            this.labelGalviLioServerList.Location = new System.Drawing.Point(22, 28);
            this.labelGalviLioServerList.Name = "labelGalviLioServerList";
            this.labelGalviLioServerList.Size = new System.Drawing.Size(129, 15);
            this.labelGalviLioServerList.TabIndex = 991;
            this.labelGalviLioServerList.Text = "GalviLio Servers";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 164);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(99, 15);
            this.label5.TabIndex = 9;
            this.label5.Text = "Logging Settings:";
            // 
            // groupBoxStatus
            // 
            this.groupBoxStatus.Controls.Add(this.lblPrintServerStatus);
            this.groupBoxStatus.Controls.Add(this.btnPrintServerStart);
            this.groupBoxStatus.Controls.Add(this.btnPrintServerStop);
            this.groupBoxStatus.Location = new System.Drawing.Point(360, 12);
            this.groupBoxStatus.Name = "groupBoxStatus";
            this.groupBoxStatus.Size = new System.Drawing.Size(261, 120);
            this.groupBoxStatus.TabIndex = 997;
            this.groupBoxStatus.TabStop = false;
            this.groupBoxStatus.Text = "Print Service Status";
            // 
            // lblPrintServerStatus
            // 
            this.lblPrintServerStatus.AutoSize = true;
            this.lblPrintServerStatus.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.lblPrintServerStatus.Location = new System.Drawing.Point(28, 30);
            this.lblPrintServerStatus.Name = "lblPrintServerStatus";
            this.lblPrintServerStatus.Size = new System.Drawing.Size(128, 25);
            this.lblPrintServerStatus.TabIndex = 998;
            this.lblPrintServerStatus.Text = "Not Running";
            // 
            // btnPrintServerStart
            // 
            this.btnPrintServerStart.Enabled = false;
            this.btnPrintServerStart.Location = new System.Drawing.Point(114, 69);
            this.btnPrintServerStart.Name = "btnPrintServerStart";
            this.btnPrintServerStart.Size = new System.Drawing.Size(80, 33);
            this.btnPrintServerStart.TabIndex = 16;
            this.btnPrintServerStart.Text = "Start";
            this.btnPrintServerStart.UseVisualStyleBackColor = true;
            this.btnPrintServerStart.Click += new System.EventHandler(this.btnPrintServerStart_Click);
            // 
            // btnPrintServerStop
            // 
            this.btnPrintServerStop.Enabled = false;
            this.btnPrintServerStop.Location = new System.Drawing.Point(28, 69);
            this.btnPrintServerStop.Name = "btnPrintServerStop";
            this.btnPrintServerStop.Size = new System.Drawing.Size(80, 33);
            this.btnPrintServerStop.TabIndex = 15;
            this.btnPrintServerStop.Text = "Stop";
            this.btnPrintServerStop.UseVisualStyleBackColor = true;
            this.btnPrintServerStop.Click += new System.EventHandler(this.btnPrintServerStop_Click);
            // 
            // viewLog
            // 
            this.viewLog.Location = new System.Drawing.Point(642, 60);
            this.viewLog.Name = "viewLog";
            this.viewLog.Size = new System.Drawing.Size(224, 33);
            this.viewLog.TabIndex = 18;
            this.viewLog.Text = "Open Log File";
            this.viewLog.UseVisualStyleBackColor = true;
            this.viewLog.Click += new System.EventHandler(this.viewLog_Click);
            // 
            // groupBoxConfig
            // 
            this.groupBoxConfig.Controls.Add(this.serverDeleteButton);
            this.groupBoxConfig.Controls.Add(this.serverEditButton);
            this.groupBoxConfig.Controls.Add(this.serverAddButton);
            this.groupBoxConfig.Controls.Add(this.serverListView);
            this.groupBoxConfig.Controls.Add(this.KeepPrintFiles);
            this.groupBoxConfig.Controls.Add(this.troubletext);
            this.groupBoxConfig.Controls.Add(this.labelGalviLioServerList);
            this.groupBoxConfig.Controls.Add(this.loglevellabel);
            this.groupBoxConfig.Controls.Add(this.radioLogDebug);
            this.groupBoxConfig.Controls.Add(this.radioLogInfo);
            this.groupBoxConfig.Controls.Add(this.buttonReload);
            this.groupBoxConfig.Controls.Add(this.buttonSave);
            this.groupBoxConfig.Location = new System.Drawing.Point(12, 12);
            this.groupBoxConfig.Name = "groupBoxConfig";
            this.groupBoxConfig.Size = new System.Drawing.Size(342, 415);
            this.groupBoxConfig.TabIndex = 988;
            this.groupBoxConfig.TabStop = false;
            this.groupBoxConfig.Text = "Configuration";
            // 
            // serverDeleteButton
            // 
            this.serverDeleteButton.Enabled = false;
            this.serverDeleteButton.Location = new System.Drawing.Point(226, 211);
            this.serverDeleteButton.Name = "serverDeleteButton";
            this.serverDeleteButton.Size = new System.Drawing.Size(96, 33);
            this.serverDeleteButton.TabIndex = 1000;
            this.serverDeleteButton.Text = "Delete Server";
            this.serverDeleteButton.UseVisualStyleBackColor = true;
            this.serverDeleteButton.Click += new System.EventHandler(this.ServerDelete_Click);
            // 
            // serverEditButton
            // 
            this.serverEditButton.Enabled = false;
            this.serverEditButton.Location = new System.Drawing.Point(122, 211);
            this.serverEditButton.Name = "serverEditButton";
            this.serverEditButton.Size = new System.Drawing.Size(96, 33);
            this.serverEditButton.TabIndex = 999;
            this.serverEditButton.Text = "Edit Server";
            this.serverEditButton.UseVisualStyleBackColor = true;
            this.serverEditButton.Click += new System.EventHandler(this.ServerEdit_Click);
            // 
            // serverAddButton
            // 
            this.serverAddButton.Location = new System.Drawing.Point(18, 211);
            this.serverAddButton.Name = "serverAddButton";
            this.serverAddButton.Size = new System.Drawing.Size(96, 33);
            this.serverAddButton.TabIndex = 998;
            this.serverAddButton.Text = "Add Server";
            this.serverAddButton.UseVisualStyleBackColor = true;
            this.serverAddButton.Click += new System.EventHandler(this.ServerAdd_Click);
            // 
            // serverListView
            // 
            this.serverListView.FullRowSelect = true;
            this.serverListView.Location = new System.Drawing.Point(17, 48);
            this.serverListView.Name = "serverListView";
            this.serverListView.Size = new System.Drawing.Size(308, 157);
            this.serverListView.TabIndex = 997;
            this.serverListView.UseCompatibleStateImageBehavior = false;
            this.serverListView.View = System.Windows.Forms.View.Details;
            this.serverListView.SelectedIndexChanged += new System.EventHandler(this.ServerList_SelectedIndexChanged);
            // 
            // KeepPrintFiles
            // 
            this.KeepPrintFiles.AutoSize = true;
            this.KeepPrintFiles.Location = new System.Drawing.Point(22, 332);
            this.KeepPrintFiles.Name = "KeepPrintFiles";
            this.KeepPrintFiles.Size = new System.Drawing.Size(104, 19);
            this.KeepPrintFiles.TabIndex = 12;
            this.KeepPrintFiles.Text = "Keep print files";
            this.KeepPrintFiles.UseVisualStyleBackColor = true;
            this.KeepPrintFiles.Click += new System.EventHandler(this.CheckBoxKeepPrintFiles_Click);
            // 
            // troubletext
            // 
            this.troubletext.AutoSize = true;
            this.troubletext.Location = new System.Drawing.Point(20, 310);
            this.troubletext.Name = "troubletext";
            this.troubletext.Size = new System.Drawing.Size(93, 15);
            this.troubletext.TabIndex = 996;
            this.troubletext.Text = "Troubleshooting";
            // 
            // loglevellabel
            // 
            this.loglevellabel.AutoSize = true;
            this.loglevellabel.Location = new System.Drawing.Point(21, 251);
            this.loglevellabel.Name = "loglevellabel";
            this.loglevellabel.Size = new System.Drawing.Size(57, 15);
            this.loglevellabel.TabIndex = 995;
            this.loglevellabel.Text = "Log Level";
            // 
            // radioLogDebug
            // 
            this.radioLogDebug.AutoSize = true;
            this.radioLogDebug.Checked = true;
            this.radioLogDebug.Location = new System.Drawing.Point(22, 272);
            this.radioLogDebug.Name = "radioLogDebug";
            this.radioLogDebug.Size = new System.Drawing.Size(59, 22);
            this.radioLogDebug.TabIndex = 10;
            this.radioLogDebug.TabStop = true;
            this.radioLogDebug.Text = "Debug";
            this.radioLogDebug.UseCompatibleTextRendering = true;
            this.radioLogDebug.UseVisualStyleBackColor = true;
            this.radioLogDebug.CheckedChanged += new System.EventHandler(this.radioLog_CheckedChanged);
            // 
            // radioLogInfo
            // 
            this.radioLogInfo.AutoSize = true;
            this.radioLogInfo.Location = new System.Drawing.Point(87, 272);
            this.radioLogInfo.Name = "radioLogInfo";
            this.radioLogInfo.Size = new System.Drawing.Size(46, 19);
            this.radioLogInfo.TabIndex = 11;
            this.radioLogInfo.Text = "Info";
            this.radioLogInfo.UseVisualStyleBackColor = true;
            this.radioLogInfo.CheckedChanged += new System.EventHandler(this.radioLog_CheckedChanged);
            // 
            // buttonReload
            // 
            this.buttonReload.Enabled = false;
            this.buttonReload.Location = new System.Drawing.Point(146, 365);
            this.buttonReload.Name = "buttonReload";
            this.buttonReload.Size = new System.Drawing.Size(112, 33);
            this.buttonReload.TabIndex = 14;
            this.buttonReload.Text = "Reload Config";
            this.buttonReload.UseVisualStyleBackColor = true;
            this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Enabled = false;
            this.buttonSave.Location = new System.Drawing.Point(22, 365);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(115, 33);
            this.buttonSave.TabIndex = 13;
            this.buttonSave.Text = "Save Config";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // printerlisttext
            // 
            this.printerlisttext.Controls.Add(this.RefreshButton);
            this.printerlisttext.Controls.Add(this.PrinterSettingsButton);
            this.printerlisttext.Controls.Add(this.PrinterQueueButton);
            this.printerlisttext.Controls.Add(this.printerInfoButton);
            this.printerlisttext.Controls.Add(this.printerList);
            this.printerlisttext.Location = new System.Drawing.Point(360, 138);
            this.printerlisttext.Name = "printerlisttext";
            this.printerlisttext.Size = new System.Drawing.Size(512, 289);
            this.printerlisttext.TabIndex = 999;
            this.printerlisttext.TabStop = false;
            this.printerlisttext.Text = "Printers";
            // 
            // RefreshButton
            // 
            this.RefreshButton.Location = new System.Drawing.Point(417, 239);
            this.RefreshButton.Name = "RefreshButton";
            this.RefreshButton.Size = new System.Drawing.Size(88, 33);
            this.RefreshButton.TabIndex = 24;
            this.RefreshButton.Text = "Refresh List";
            this.RefreshButton.UseVisualStyleBackColor = true;
            this.RefreshButton.Click += new System.EventHandler(this.RefreshButton_Click);
            // 
            // PrinterSettingsButton
            // 
            this.PrinterSettingsButton.Enabled = false;
            this.PrinterSettingsButton.Location = new System.Drawing.Point(229, 239);
            this.PrinterSettingsButton.Name = "PrinterSettingsButton";
            this.PrinterSettingsButton.Size = new System.Drawing.Size(103, 33);
            this.PrinterSettingsButton.TabIndex = 23;
            this.PrinterSettingsButton.Text = "Printer Settings";
            this.PrinterSettingsButton.UseVisualStyleBackColor = true;
            this.PrinterSettingsButton.Click += new System.EventHandler(this.PrinterSettingsButton_Click);
            // 
            // PrinterQueueButton
            // 
            this.PrinterQueueButton.Enabled = false;
            this.PrinterQueueButton.Location = new System.Drawing.Point(128, 239);
            this.PrinterQueueButton.Name = "PrinterQueueButton";
            this.PrinterQueueButton.Size = new System.Drawing.Size(96, 33);
            this.PrinterQueueButton.TabIndex = 22;
            this.PrinterQueueButton.Text = "Printer Queue";
            this.PrinterQueueButton.UseVisualStyleBackColor = true;
            this.PrinterQueueButton.Click += new System.EventHandler(this.PrinterQueueButton_Click);
            // 
            // printerInfoButton
            // 
            this.printerInfoButton.Enabled = false;
            this.printerInfoButton.Location = new System.Drawing.Point(25, 239);
            this.printerInfoButton.Name = "printerInfoButton";
            this.printerInfoButton.Size = new System.Drawing.Size(96, 33);
            this.printerInfoButton.TabIndex = 21;
            this.printerInfoButton.Text = "Printer Info";
            this.printerInfoButton.UseVisualStyleBackColor = true;
            this.printerInfoButton.Click += new System.EventHandler(this.printerInfoButton_Click);
            // 
            // printerList
            // 
            this.printerList.FullRowSelect = true;
            this.printerList.Location = new System.Drawing.Point(25, 22);
            this.printerList.Name = "printerList";
            this.printerList.Size = new System.Drawing.Size(481, 199);
            this.printerList.TabIndex = 20;
            this.printerList.UseCompatibleStateImageBehavior = false;
            this.printerList.View = System.Windows.Forms.View.Details;
            this.printerList.SelectedIndexChanged += new System.EventHandler(this.printerList_SelectedIndexChanged);
            // 
            // PrintManagementButton
            // 
            this.PrintManagementButton.Location = new System.Drawing.Point(642, 22);
            this.PrintManagementButton.Name = "PrintManagementButton";
            this.PrintManagementButton.Size = new System.Drawing.Size(224, 33);
            this.PrintManagementButton.TabIndex = 17;
            this.PrintManagementButton.Text = "Print Management";
            this.PrintManagementButton.UseVisualStyleBackColor = true;
            this.PrintManagementButton.Click += new System.EventHandler(this.PrintManagement_Click);
            // 
            // copyPrintersButton
            // 
            this.copyPrintersButton.Location = new System.Drawing.Point(642, 99);
            this.copyPrintersButton.Name = "copyPrintersButton";
            this.copyPrintersButton.Size = new System.Drawing.Size(224, 33);
            this.copyPrintersButton.TabIndex = 19;
            this.copyPrintersButton.Text = "Copy Printer List to Clipboard";
            this.copyPrintersButton.UseVisualStyleBackColor = true;
            this.copyPrintersButton.Click += new System.EventHandler(this.copyprinters_Click);
            // 
            // groupBoxLog
            // 
            this.groupBoxLog.Controls.Add(this.LogFileText);
            this.groupBoxLog.Location = new System.Drawing.Point(6, 433);
            this.groupBoxLog.Name = "groupBoxLog";
            this.groupBoxLog.Size = new System.Drawing.Size(866, 271);
            this.groupBoxLog.TabIndex = 989;
            this.groupBoxLog.TabStop = false;
            this.groupBoxLog.Text = "Recent Log Activity";
            // 
            // LogFileText
            // 
            this.LogFileText.BackColor = System.Drawing.Color.Black;
            this.LogFileText.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.LogFileText.ForeColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.LogFileText.Location = new System.Drawing.Point(10, 22);
            this.LogFileText.Multiline = true;
            this.LogFileText.Name = "LogFileText";
            this.LogFileText.ReadOnly = true;
            this.LogFileText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.LogFileText.Size = new System.Drawing.Size(850, 204);
            this.LogFileText.TabIndex = 25;
            // 
            // ServiceConf
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 676);
            this.Controls.Add(this.PrintManagementButton);
            this.Controls.Add(this.viewLog);
            this.Controls.Add(this.groupBoxLog);
            this.Controls.Add(this.printerlisttext);
            this.Controls.Add(this.copyPrintersButton);
            this.Controls.Add(this.groupBoxConfig);
            this.Controls.Add(this.groupBoxStatus);
            this.Controls.Add(this.label5);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Name = "ServiceConf";
            this.Text = "GalviLioPrintService Configurator";
            this.Load += new System.EventHandler(this.ServiceConf_Load);
            this.groupBoxStatus.ResumeLayout(false);
            this.groupBoxStatus.PerformLayout();
            this.groupBoxConfig.ResumeLayout(false);
            this.groupBoxConfig.PerformLayout();
            this.printerlisttext.ResumeLayout(false);
            this.groupBoxLog.ResumeLayout(false);
            this.groupBoxLog.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CalneVex;

namespace Tests
{
    /// <summary>Drives the configurator's forms as a user would, under Xvfb.</summary>
    static class Ui
    {
        public const string Folder = "/usr/share/EvteTo/GalviLioPrintWorkerService";
        public const string ConfigFile = Folder + "/apiprintconf.conf";
        public const string LogFile = Folder + "/GalviLioPrintWorkerService.log";
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>Each test starts with no config, no worker log and the service stopped.</summary>
        public static void Reset()
        {
            var service = new System.ServiceProcess.ServiceController { ServiceName = "GalviLioPrint" };
            service.Stop();
            service.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
            Directory.CreateDirectory(Folder);
            File.Delete(ConfigFile);
            File.Delete(LogFile);
        }

        /// <summary>Opens the configurator as Program does; its Load runs.</summary>
        public static ServiceConf Open()
        {
            var form = new ServiceConf();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, Members).GetValue(target);

        public static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, Members).Invoke(target, args);

        /// <summary>Raises a private event handler such as buttonSave_Click.</summary>
        public static void Click(object target, string handler) => Call(target, handler, target, EventArgs.Empty);

        static System.Windows.Forms.Timer dialogTimer;
        static Action<Form> answer;
        static List<string> seen;

        /// <summary>
        /// Answers each modal dialog that opens from now on, in place of the last answer given:
        /// answer gets the dialog. A message box is recorded as "caption: text" in the returned list.
        /// </summary>
        public static List<string> Answer(Action<Form> answerDialog)
        {
            answer = answerDialog;
            seen = new List<string>();
            if (dialogTimer == null)
            {
                dialogTimer = new System.Windows.Forms.Timer { Interval = 100 };
                dialogTimer.Tick += (s, e) =>
                {
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Tag == null).ToList())
                    {
                        dialog.Tag = "answered";
                        var text = dialog.GetType().GetField("msgbox_text", Members);
                        if (text != null)
                            seen.Add(dialog.Text + ": " + text.GetValue(dialog));
                        answer(dialog);
                    }
                };
                dialogTimer.Start();
            }
            return seen;
        }

        /// <summary>Clicks the button of that text in a dialog.</summary>
        public static void Press(Form dialog, string button) =>
            dialog.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();

        /// <summary>Keeps the message loop going until the condition holds.</summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 10)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(50))
            {
                Application.DoEvents();
                if (condition())
                    return true;
            }
            return condition();
        }
    }
}

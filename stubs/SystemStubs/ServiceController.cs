// Stand-in for System.ServiceProcess.ServiceController: Mono has no Windows service control
// manager, so the work goes to Debian's own service scripts, /etc/init.d/<ServiceName>.
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController : Component
    {
        private ServiceControllerStatus? status;

        public string ServiceName { get; set; }

        /// <summary>Read once and then kept, as Windows keeps it until Refresh.</summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (status == null)
                    status = RunScript("status") == 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
                return status.Value;
            }
        }

        public void Start()
        {
            if (RunScript("start") != 0)
                throw new InvalidOperationException("Cannot start service " + ServiceName + " on computer '.'.");
        }

        /// <summary>Asks the service to stop and returns at once, as Windows does.</summary>
        public void Stop()
        {
            if (RunScript("stop") != 0)
                throw new InvalidOperationException("Cannot stop " + ServiceName + " service on computer '.'.");
        }

        /// <summary>Reads the status again every 250 ms until it is the one asked for.</summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            for (DateTime end = DateTime.UtcNow + timeout; ; Thread.Sleep(250))
            {
                status = null;
                if (Status == desiredStatus)
                    return;
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
            }
        }

        private int RunScript(string command)
        {
            string script = "/etc/init.d/" + ServiceName;
            if (!File.Exists(script))
                throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
            var startInfo = new ProcessStartInfo(script, command) { UseShellExecute = false };
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}

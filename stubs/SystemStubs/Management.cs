// Stand-in for System.Management: Mono has no WMI. Win32_PrinterConfiguration is answered from
// CUPS (lpstat, lpoptions -p NAME); any other class is an invalid class, as WMI says.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class SelectQuery
    {
        /// <summary>
        /// Any string given here lands after FROM, whereas System.Management's SelectQuery(string)
        /// also accepts a whole WQL query.
        /// </summary>
        public SelectQuery(string className)
        {
            QueryString = "SELECT * FROM " + className;
        }

        public string QueryString { get; }
    }

    public class PropertyData
    {
        public PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }

    public class ManagementObject
    {
        public List<PropertyData> Properties { get; } = new List<PropertyData>();

        /// <summary>
        /// A property that was not selected throws InvalidOperationException here;
        /// System.Management throws ManagementException.
        /// </summary>
        public object this[string propertyName] => Properties.First(p => p.Name == propertyName).Value;
    }

    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        /// <summary>
        /// SELECT * gives only these five, where WMI returns every property of
        /// Win32_PrinterConfiguration.
        /// </summary>
        private static readonly string[] AllProperties = { "Name", "Duplex", "Orientation", "Color", "Copies" };
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectSearcher(SelectQuery query) : this(query.QueryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            Match query = Regex.Match(queryString, @"^\s*SELECT\s+(.+?)\s+FROM\s+(\w+)(?:\s+WHERE\s+Name\s*=\s*'((?:[^'\\]|\\.)*)')?\s*$", RegexOptions.IgnoreCase);
            if (!query.Success || !query.Groups[2].Value.Equals("Win32_PrinterConfiguration", StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Invalid class");
            string[] selected = query.Groups[1].Value.Trim() == "*" ? AllProperties : query.Groups[1].Value.Split(',').Select(p => p.Trim()).ToArray();
            string[] known = (Run("lpstat", "-e") ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<string> printers = query.Groups[3].Success
                ? known.Where(p => p == Regex.Replace(query.Groups[3].Value, @"\\(.)", "$1"))
                : known;
            var collection = new ManagementObjectCollection();
            foreach (string printer in printers)
            {
                Dictionary<string, object> values = PrinterConfiguration(printer);
                var printerConfiguration = new ManagementObject();
                foreach (string name in selected)
                    printerConfiguration.Properties.Add(new PropertyData(name, values.TryGetValue(name, out object value) ? value : null));
                collection.Add(printerConfiguration);
            }
            return collection;
        }

        public void Dispose()
        {
        }

        /// <summary>Maps the printer's CUPS options to Win32_PrinterConfiguration.</summary>
        private static Dictionary<string, object> PrinterConfiguration(string printer)
        {
            string output = Run("lpoptions", "-p \"" + printer.Replace("\"", "\\\"") + "\"") ?? "";
            var options = new Dictionary<string, string>();
            foreach (Match option in Regex.Matches(output, @"([^\s=]+)=('[^']*'|\S*)"))
                options[option.Groups[1].Value] = option.Groups[2].Value.Trim('\'');
            options.TryGetValue("sides", out string sides);
            options.TryGetValue("orientation-requested", out string orientation);
            options.TryGetValue("print-color-mode", out string colorMode);
            options.TryGetValue("copies", out string copies);
            // IPP orientation-requested: 3 portrait, 4 landscape, 5 reverse landscape, 6 reverse portrait.
            int[] ippOrientation = { 3, 4, 6, 5 };
            int.TryParse(orientation, out int ipp);
            // Reverse orientations come out as 3 and 4, which Win32_PrinterConfiguration never
            // reports; WMI gives only 1 for portrait and 2 for landscape.
            return new Dictionary<string, object>
            {
                { "Name", printer },
                { "Duplex", sides != null && sides != "one-sided" },
                { "Orientation", Math.Max(Array.IndexOf(ippOrientation, ipp), 0) + 1 },
                { "Color", colorMode == "monochrome" ? 1 : 2 },
                { "Copies", int.TryParse(copies, out int n) ? n : 1 }
            };
        }

        /// <summary>Runs a CUPS client; its output, or null when it fails.</summary>
        private static string Run(string program, string arguments)
        {
            var startInfo = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode == 0 ? output : null;
            }
        }
    }
}

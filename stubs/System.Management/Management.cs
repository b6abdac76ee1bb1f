// Stand-in for System.Management (WMI), which Mono lacks. Supports only the query
// Select * from Win32_Process Where Name = "X" (answered from the command lines in /proc)
// and the GetOwner method; the event-watcher types exist so callers compile but never fire.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    // Nothing here holds a WMI connection, so Dispose has nothing to release.
    public class ManagementBaseObject : IDisposable
    {
        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        readonly int pid;
        internal ManagementObject(int processId) { pid = processId; }

        public object InvokeMethod(string methodName, object[] args)
        {
            if (!string.Equals(methodName, "GetOwner", StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Method not supported: " + methodName);
            if (args != null && args.Length > 0) args[0] = OwnerName();
            // The second out value is the current user's domain, not the owner's domain that WMI
            // returns for the process.
            if (args != null && args.Length > 1) args[1] = Environment.UserDomainName;
            return 0u;
        }

        string OwnerName()
        {
            try
            {
                string uidLine = File.ReadLines("/proc/" + pid + "/status").FirstOrDefault(l => l.StartsWith("Uid:"));
                string uid = uidLine == null ? null : uidLine.Substring(4).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                foreach (string line in File.ReadLines("/etc/passwd"))
                {
                    string[] f = line.Split(':');
                    if (f.Length > 2 && f[2] == uid) return f[0];
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return Environment.UserName;
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>, IDisposable
    {
        readonly List<ManagementObject> items;
        internal ManagementObjectCollection(List<ManagementObject> list) { items = list; }
        public int Count { get { return items.Count; } }
        public IEnumerator<ManagementObject> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        static readonly Regex ProcessQuery = new Regex(
            @"^\s*select\s+\*\s+from\s+win32_process\s+where\s+name\s*=\s*(?:""((?:\\.|[^""\\])*)""|'((?:\\.|[^'\\])*)')\s*$",
            RegexOptions.IgnoreCase);
        readonly string query;

        public ManagementObjectSearcher(string queryString) { query = queryString ?? ""; }

        public void Dispose() { }

        public ManagementObjectCollection Get()
        {
            Match m = ProcessQuery.Match(query);
            if (!m.Success) throw new ManagementException("Query not supported by this stand-in: " + query);
            string name = Regex.Replace(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value, @"\\(.)", "$1");
            // Dropping a trailing .exe lets Name = "app" and Name = "app.exe" find the same
            // processes, while WMI compares the whole name.
            if (name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) name = name.Substring(0, name.Length - 4);
            var list = new List<ManagementObject>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (name.Length > 0 && int.TryParse(Path.GetFileName(dir), out pid) && string.Equals(ImageName(dir), name, StringComparison.OrdinalIgnoreCase))
                    list.Add(new ManagementObject(pid));
            }
            return new ManagementObjectCollection(list);
        }

        // The program a process runs: its executable, or for Mono the .exe it was given.
        static string ImageName(string procDir)
        {
            try
            {
                string[] argv = File.ReadAllText(procDir + "/cmdline").Split('\0');
                string image = argv.Skip(1).FirstOrDefault(a => Path.GetFileName(argv[0]).StartsWith("mono") && a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) ?? argv[0];
                return Path.GetFileNameWithoutExtension(image.Replace('\\', '/'));
            }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        }
    }

    public class WqlEventQuery
    {
        public WqlEventQuery(string queryText) { QueryString = queryText; }
        public string QueryString { get; private set; }
    }

    public class EventArrivedEventArgs : EventArgs { }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    // No WMI event source exists here, so a started watcher simply never reports an event.
    public class ManagementEventWatcher
    {
        public ManagementEventWatcher(WqlEventQuery query) { Query = query; }
        public WqlEventQuery Query { get; private set; }
        public bool IsStarted { get; private set; }
#pragma warning disable 67
        public event EventArrivedEventHandler EventArrived;
#pragma warning restore 67
        public void Start() { IsStarted = true; }
        public void Stop() { IsStarted = false; }
        /// <summary>
        /// Returns null at once, whereas the real watcher blocks until an event arrives or its
        /// timeout ends.
        /// </summary>
        public ManagementBaseObject WaitForNextEvent() { return null; }
    }
}

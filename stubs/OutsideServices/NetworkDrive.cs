// Stand-in for aejw's NetworkDrive (Windows drive mapping): mappings are recorded as files in
// %TEMP%/stub-network-drives, one per drive letter (e.g. "Z"), holding the share name.
using System;
using System.IO;

namespace aejw.Network
{
    public class NetworkDrive
    {
        static readonly string StoreDir = Path.Combine(Path.GetTempPath(), "stub-network-drives");

        public bool Force { get; set; }
        public bool Persistent { get; set; }
        public bool PromptForCredentials { get; set; }
        public bool SaveCredentials { get; set; }
        public string LocalDrive { get; set; }
        public string ShareName { get; set; }

        string RecordPath()
        {
            string d = (LocalDrive ?? "").Trim();
            if (d.Length == 0 || !char.IsLetter(d[0])) return null;
            return Path.Combine(StoreDir, char.ToUpperInvariant(d[0]).ToString());
        }

        // Returns a Win32-style code: 0 success, 67 bad network name, 1200 bad device, 1202 letter in use.
        public int MapDrive(string username, string password)
        {
            string record = RecordPath();
            if (record == null) return 1200;
            if (string.IsNullOrWhiteSpace(ShareName)) return 67;
            Directory.CreateDirectory(StoreDir);
            try
            {
                using (var w = new StreamWriter(new FileStream(record, FileMode.CreateNew, FileAccess.Write)))
                    w.Write(ShareName);
            }
            catch (IOException) when (File.Exists(record)) { return 1202; }
            return 0;
        }

        public void UnMapDrive()
        {
            string record = RecordPath();
            if (record == null || !File.Exists(record))
                throw new Exception("This network connection does not exist.");
            File.Delete(record);
        }
    }
}

// Stand-in for the CDCommunicator cloud account service client: signs in against accounts.txt
// (next to this assembly) and keeps issued access codes and guest accounts under
// %TEMP%/stub-cloud-service so that later processes can use them.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CDCommunicator.Abstracts;

namespace CDCommunicator.Abstracts
{
    public class GetSecurityAccessCodeResult
    {
        public string ExceptionDetails { get; set; }
        public string SecurityAccessCode { get; set; }
        public string GUID { get; set; }
    }

    public class SetupGuestAccountResult
    {
        public string ExceptionDetails { get; set; }
        public string GuestUserID { get; set; }
        public string GuestUserPwd { get; set; }
    }
}

namespace CDCommunicator.Interfaces
{
    public interface IIWBCommunicator
    {
        GetSecurityAccessCodeResult GetSecurityAccessCode(string userName, string password);
        string GetUserId();
        SetupGuestAccountResult CreateGuestAccount(string securityAccessCode);
    }
}

namespace CDCommunicator.Implementation
{
    public class IWBCommunicator : Interfaces.IIWBCommunicator
    {
        static readonly string StoreDir = Path.Combine(Path.GetTempPath(), "stub-cloud-service");
        static readonly string CodesFile = Path.Combine(StoreDir, "access-codes.txt");
        static readonly string GuestsFile = Path.Combine(StoreDir, "guests.txt");
        string userId = string.Empty;

        static string[] Records(string file)
        {
            if (!File.Exists(file)) return new string[0];
            return File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToArray();
        }

        static string RandomText(string alphabet, int length)
        {
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            var sb = new StringBuilder(length);
            foreach (byte b in bytes) sb.Append(alphabet[b % alphabet.Length]);
            return sb.ToString();
        }

        static void Append(string file, string line)
        {
            Directory.CreateDirectory(StoreDir);
            File.AppendAllText(file, line + Environment.NewLine);
        }

        public GetSecurityAccessCodeResult GetSecurityAccessCode(string userName, string password)
        {
            string accounts = Path.Combine(Path.GetDirectoryName(typeof(IWBCommunicator).Assembly.Location), "accounts.txt");
            var result = new GetSecurityAccessCodeResult();
            string[] account = Records(accounts).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .FirstOrDefault(f => f.Length >= 3 && string.Equals(f[0], userName ?? "", StringComparison.OrdinalIgnoreCase));
            if (account == null) { result.ExceptionDetails = "InvalidUserName"; return result; }
            if (account[1] != password) { result.ExceptionDetails = "Fail"; return result; }
            result.SecurityAccessCode = RandomText("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 24);
            result.GUID = Guid.NewGuid().ToString();
            userId = account[2];
            Append(CodesFile, result.SecurityAccessCode + " " + userId);
            return result;
        }

        public string GetUserId() { return userId; }

        public SetupGuestAccountResult CreateGuestAccount(string securityAccessCode)
        {
            var result = new SetupGuestAccountResult();
            string[] record = string.IsNullOrWhiteSpace(securityAccessCode) ? null : Records(CodesFile)
                .Select(l => l.Split(' ')).FirstOrDefault(f => f.Length >= 2 && f[0] == securityAccessCode.Trim());
            if (record == null) { result.ExceptionDetails = "The access code is not valid."; return result; }
            result.GuestUserID = "guest-" + RandomText("0123456789", 6);
            result.GuestUserPwd = RandomText("abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789", 10);
            Append(GuestsFile, result.GuestUserID + " " + result.GuestUserPwd + " " + record[1]);
            return result;
        }
    }
}

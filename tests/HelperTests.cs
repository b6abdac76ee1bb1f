/*
 * Checks the connector's helpers one at a time: the form count-down timer, mail address
 * verification through the stub mail service, the registry drive label and the drive mapper on top
 * of the stub NetworkDrive. Registry and drive tests begin from a known state, clearing subkeys or
 * Support.ClearStores, because the stores live outside the process and persist between tests.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalvaRa.Utils.Localization;
using DalvaRa.Utils.NetworkDriveMapper.Common;
using DalvaRa.Utils.NetworkDriveMapper.Implementation;
using IWBConnector.Utils.Common;
using Microsoft.Win32;
using Xunit;

namespace DalvaRa.Tests
{
    public class HelperTests
    {
        [Fact]
        public void Count_down_timer_closes_the_form_after_the_configured_seconds()
        {
            using (Form form = new Form())
            {
                form.Show();
                new FormCountDownTimer(form);
                // The form must stay open for 29 seconds and then close within the time
                // Support.WaitFor allows.
                System.DateTime closeAt = System.DateTime.Now.AddSeconds(29);
                while (form.Visible && System.DateTime.Now < closeAt)
                {
                    // A Windows Forms timer only ticks while messages are pumped on this thread.
                    Application.DoEvents();
                }
                Assert.True(form.Visible);
                Assert.True(Support.WaitFor(() => !form.Visible));
            }
        }

        [Fact]
        public void Verified_addresses_are_listed_after_verification()
        {
            using (CDGuestSetup guest = new CDGuestSetup())
            {
                // A random local part keeps addresses left in the stub's file by earlier runs from
                // making the check pass.
                string address = Path.GetRandomFileName().Replace(".", "") + "@example.com";
                Assert.True(guest.VerifyEmailAddress(address));
                Assert.Contains(address, guest.GetVerifiedEmailAddresses());
            }
        }

        [Fact]
        public void Drive_label_is_written_to_the_WebDAV_entries_of_the_site_only()
        {
            string host = Path.GetRandomFileName().Replace(".", "") + ".example.com";
            string subKey = ConfigurationManager.AppSettings["SubKey"];
            // All existing entries are deleted so only the two made below can receive a label.
            using (RegistryKey entries = Registry.CurrentUser.CreateSubKey(subKey))
            {
                foreach (string name in entries.GetSubKeyNames())
                {
                    entries.DeleteSubKeyTree(name);
                }
            }
            // Both entries belong to the same host, but only the one under app1#site should
            // receive the label.
            Registry.CurrentUser.CreateSubKey(subKey + @"\##" + host + "@SSL#DavWWWRoot#app1#site").Close();
            Registry.CurrentUser.CreateSubKey(subKey + @"\##" + host + "@SSL#DavWWWRoot#elsewhere").Close();
            new RenameCloudMappedDrive();
            RenameCloudMappedDrive.CheckDriveName("1001");

            string baseKey = ConfigurationManager.AppSettings["BaseKey"] + @"\##";
            string label = Localization.IWBConnector.CDDriveLabel;
            Assert.Equal(label, Registry.GetValue(baseKey + host + "@SSL#DavWWWRoot#app1#site", "_LabelFromDesktopINI", null));
            // The entry outside app1/site must stay without a label.
            Assert.Null(Registry.GetValue(baseKey + host + "@SSL#DavWWWRoot#elsewhere", "_LabelFromReg", null));
        }

        [Fact]
        public void Drive_mapper_maps_to_the_highest_free_letter_and_unmaps_it()
        {
            Support.ClearStores();
            // As in a new process, no letter was tried before.
            NetworkDriveMapper.Driveletter = string.Empty;
            NetworkDriveMapper mapper = new NetworkDriveMapper();
            MapDriveResult first = mapper.MapWebDAVDrive("demo", "demo-pass", "http://localhost:18765/app1/site");
            // A second mapper instance must not pick the letter the first one took.
            MapDriveResult second = new NetworkDriveMapper().MapWebDAVDrive("demo", "demo-pass", "http://localhost:18765/app1/site");
            Assert.Equal(0, first.MapDriveStatus);
            // The stub stores one file per mapping, named by the upper-case letter: the first
            // mapping took Z and the second Y.
            Assert.Equal(new[] { "Y", "Z" }, Directory.GetFiles(Support.DriveStore).Select(Path.GetFileName).OrderBy(n => n));
            // The mapper reports letters in lower case.
            Assert.Equal("y", second.MappedDriveLetter);

            // Only the first mapping is removed; Y stays until the next ClearStores.
            mapper.UnMapWebDAVDrive(first.MappedDriveLetter);
            Assert.Equal(new[] { "Y" }, Directory.GetFiles(Support.DriveStore).Select(Path.GetFileName));
        }

        [Fact]
        public void Drive_mapper_reports_when_no_letter_is_free()
        {
            Support.ClearStores();
            Directory.CreateDirectory(Support.DriveStore);
            // Every letter from B to Z is recorded as taken in the stub's store.
            for (char letter = 'B'; letter <= 'Z'; letter++)
            {
                File.WriteAllText(Path.Combine(Support.DriveStore, letter.ToString()), "taken");
            }
            // With no free letter, the search throws an ApplicationException that carries the
            // NoDriveAvailable text.
            System.ApplicationException error = Assert.Throws<System.ApplicationException>(() => new NetworkDriveMapper().FindNextAvailableDriveLetter(string.Empty));
            Assert.Equal(IWBConnectorUtils.NoDriveAvailable, error.Message);
            // The 25 fake mappings are removed so they cannot block the mapping tests that follow.
            Support.ClearStores();
        }
    }
}

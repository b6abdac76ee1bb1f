/*
 * Tests the tray helper and the maintenance feed inside this process. Drives are mapped through
 * NetworkDrive, sessions are saved with Support.UseSession, and forms are shown and their handlers
 * called through reflection. A drive counts as mapped while a file named by its upper-case letter
 * exists in Support.DriveStore; Mapped checks that file after logouts and clean-ups. Feed checks
 * start a FeedServer for their duration, and ModalAnswerer closes the message boxes that menu
 * items raise. Expected menu texts come from the tray's own resources, so the checks follow its
 * localization.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using aejw.Network;
using BrideNia;
using DalvaRa.Utils.Common;
using Xunit;

namespace DalvaRa.Tests
{
    public class TrayAndMaintenanceTests
    {
        private static string Tray(string name)
        {
            // Reads the named string from BrideNia's SystemTrayIcon resources for the current UI
            // culture.
            return new System.Resources.ResourceManager("BrideNia.Localization.SystemTrayIcon", typeof(SystemTrayIcon).Assembly).GetString(name);
        }

        private static void Map(string letter)
        {
            Directory.CreateDirectory(Support.DriveStore);
            // Removes any entry left for the letter, so MapDrive starts from an unmapped drive.
            // The upper-case name matches how Mapped looks the file up.
            File.Delete(Path.Combine(Support.DriveStore, letter.ToUpperInvariant()));
            Assert.Equal(0, new NetworkDrive { LocalDrive = letter, ShareName = "http://localhost:18765/app1/site" }.MapDrive("demo", "demo-pass"));
        }

        private static bool Mapped(string letter)
        {
            return File.Exists(Path.Combine(Support.DriveStore, letter.ToUpperInvariant()));
        }

        [Fact]
        public void Logout_releases_the_drive_remembers_it_and_signs_out_this_and_later_processes()
        {
            Map("q");
            Support.UseSession(Support.LoggedIn("code", "q"));
            using (ConnectorHome home = new ConnectorHome())
            {
                home.Show();
                // Calls the logout handler directly. Afterwards the login button is expected to
                // show and the guest setup button to be disabled.
                Support.Click(home, "BtnLogout_Click");
                Assert.True(Support.Get<Control>(home, "BtnLogin").Visible);
                Assert.False(Support.Get<Control>(home, "BtnGuestSetup").Enabled);
            }
            Assert.False(Mapped("q"));
            // The released letter is expected in LastUsedDrive.tmp, written with BinaryFormatter
            // and wrapped in SerializedData.
            using (Stream stream = File.OpenRead(SessionDataSerializer.tempRootFolder + "LastUsedDrive.tmp"))
            {
                Assert.Equal("q", ((SerializedData)new BinaryFormatter().Deserialize(stream)).data);
            }
            Assert.False(CDSessionData.GetCDSessionObject().IsUserLoggedIn);
            // Reloading the saved session, as a later process would, checks that the sign-out was
            // saved and not only held in memory.
            Support.UseSession(SessionDataSerializer.DeSerialize());
            Assert.False(CDSessionData.GetCDSessionObject().IsUserLoggedIn);
        }

        [Fact]
        public void A_drive_letter_left_from_an_earlier_sign_in_is_freed_and_a_free_one_is_left_alone()
        {
            Map("p");
            // On a mapped letter the call releases it. The repeat on the now-free letter and the
            // call with an empty string must both return without throwing.
            SystemTrayIcon.DeleteUnUsedDriveLetter("p");
            Assert.False(Mapped("p"));
            SystemTrayIcon.DeleteUnUsedDriveLetter("p");
            SystemTrayIcon.DeleteUnUsedDriveLetter(string.Empty);
        }

        [Fact]
        public void Maintenance_feed_gives_the_schedule_and_status_and_nothing_when_unreachable()
        {
            // With no FeedServer listening, the request gets no answer and the result reports no
            // maintenance.
            Assert.False(UpcommingMaintenance.UpcommingMaintenanceSchedule().IsUnderMaintanance);
            using (FeedServer feeds = new FeedServer())
            {
                feeds.Pages["/maintenance.xml"] = FeedServer.Maintenance("Maintenance");
                MaintenanceData data = UpcommingMaintenance.UpcommingMaintenanceSchedule();
                Assert.True(data.IsUnderMaintanance);
                Assert.True(data.IsScheduleItemsAvailable);
                Assert.Equal("Cloud drive", data.Service);
                Assert.Equal(new System.DateTime(2026, 12, 21, 2, 0, 0), data.Todate);

                feeds.Pages["/maintenance.xml"] = FeedServer.Maintenance("Online");
                // The same schedule with Status set to Online reports no maintenance.
                Assert.False(UpcommingMaintenance.UpcommingMaintenanceSchedule().IsUnderMaintanance);
            }
        }

        [Fact]
        public void Maintenance_screen_hides_the_screen_behind_when_shown_and_ends_the_program_when_closed()
        {
            System.Collections.Generic.List<string> home = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> login = new System.Collections.Generic.List<string>();
            using (ScheduledMaintenance screen = new ScheduledMaintenance(new MaintenanceData { Status = "Maintenance" }))
            {
                // Each event is expected to fire twice: with an empty string when the screen is
                // shown, and with Schedule_Maintenance_Close when it closes.
                screen.EvenHandlerCloseScreen += home.Add;
                screen.EvenHandlerCloseScreenLogin += login.Add;
                screen.Show();
                screen.Close();
            }
            Assert.Equal(new[] { "", "Schedule_Maintenance_Close" }, home);
            Assert.Equal(home, login);
        }

        [Fact]
        public void Tray_menu_follows_the_session_and_its_items_sign_out_check_updates_and_show_the_version()
        {
            Map("r");
            Support.UseSession(Support.LoggedIn("code", "r"));
            SystemTrayIcon tray = new SystemTrayIcon();
            // trayIcon is a private field, reached through Support.Get.
            NotifyIcon icon = Support.Get<NotifyIcon>(tray, "trayIcon");
            Menu.MenuItemCollection items = icon.ContextMenu.MenuItems;
            Assert.Equal(Tray("TrayIconTooltip"), icon.Text);
            // The later checks rely on this menu order by index: 0 is Login, 2 Logout, 4 SWUpdate,
            // 6 About and 7 Exit.
            Assert.Equal(
                new[] { "Login", "Guest", "Logout", "Notification", "SWUpdate", "Help", "About", "Exit" }.Select(item => Tray("TrayIconMenuitem" + item)),
                items.Cast<MenuItem>().Select(i => i.Text));

            // The Popup handler sets item states from the session: while signed in, Login is
            // disabled and Logout is enabled.
            Support.Click(tray, "trayMenu_Popup");
            Assert.False(items[0].Enabled);
            Assert.True(items[2].Enabled);

            // Logout releases drive r, and after the next popup the two states swap.
            items[2].PerformClick();
            Assert.False(Mapped("r"));
            Support.Click(tray, "trayMenu_Popup");
            Assert.True(items[0].Enabled);
            Assert.False(items[2].Enabled);

            using (FeedServer feeds = new FeedServer())
            using (ModalAnswerer answers = new ModalAnswerer())
            {
                // Served at the path the update check requests; the feed offers version 1.1.0 and
                // a download URL on the local server.
                feeds.Pages["/upgrade/sollerenMeetingRoom/1.0.0/win32"] = "<SoftwareUpgrade><CreationDate>2026-12-01</CreationDate><AppName>Connector</AppName>"
                    + "<DownloadUrl>http://localhost:18765/download</DownloadUrl><Version>1.1.0</Version><Platform>win32</Platform></SoftwareUpgrade>";
                items[4].PerformClick();
                Assert.Equal("http://localhost:18765/download", Support.Get<string>(tray, "downloadUrl"));
                Assert.Equal("1.1.0", UpcommingMaintenance.SoftwareUpgrade().Version);

                // About shows a message box, which ModalAnswerer records and closes.
                items[6].PerformClick();
                Assert.Equal(new[] { "Version 1.0.0" }, answers.Messages);
            }
            // Exit is expected to hide the tray icon.
            items[7].PerformClick();
            Assert.False(icon.Visible);
        }
    }
}

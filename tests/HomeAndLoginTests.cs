/*
 * Runs the home window, the login window, the loading splash and the program entry against the
 * stub services. The session is set through Support.UseSession before each form is built, and a
 * FeedServer serves pages and records posts. ModalAnswerer collects the text of each message box.
 * Checks read the saved session back through SessionDataSerializer and look up registry entries
 * and the stub drive store, so one sign-in is followed through every place it writes to.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using DalvaRa.Utils.Common;
using Microsoft.Win32;
using Xunit;
using Texts = DalvaRa.Localization.IWBConnector;

namespace DalvaRa.Tests
{
    public class HomeAndLoginTests
    {
        /// <summary>
        /// Finds a control on the form by name.
        /// </summary>
        private static Control Control(Form form, string name)
        {
            return Support.Get<Control>(form, name);
        }

        [Fact]
        public void Home_offers_login_when_signed_out_and_logout_with_guest_after_a_sign_in_saved_by_another_process()
        {
            Support.UseSession(null);
            using (ConnectorHome home = new ConnectorHome())
            {
                home.Show();
                Assert.True(Control(home, "BtnLogin").Visible);
                Assert.False(Control(home, "BtnLogout").Visible);
                Assert.False(Control(home, "BtnGuestSetup").Enabled);
            }

            // A new home is built after the session changes, because the first one showed the
            // signed-out state.
            Support.UseSession(Support.LoggedIn("code", "z"));
            using (ConnectorHome home = new ConnectorHome())
            {
                home.Show();
                Assert.False(Control(home, "BtnLogin").Visible);
                Assert.True(Control(home, "BtnLogout").Visible);
                Assert.True(Control(home, "BtnGuestSetup").Enabled);
            }
        }

        /// <summary>
        /// Shows the login and fills both boxes; the caller must dispose the form.
        /// </summary>
        private static CDLogin Login(string user, string password)
        {
            CDLogin login = new CDLogin();
            login.Show();
            Control(login, "UsernameTxtbx").Text = user;
            Control(login, "PasswordTxtbx").Text = password;
            return login;
        }

        [Fact]
        public void Login_maps_the_drive_saves_the_session_labels_the_drive_and_posts_the_event()
        {
            Support.ClearStores();
            Support.UseSession(null);
            using (FeedServer feeds = new FeedServer())
            using (ModalAnswerer answers = new ModalAnswerer())
            using (CDLogin login = Login("demo", "demo-pass"))
            {
                // The maintenance page is set before the click so the sign-in reads an Online
                // status.
                feeds.Pages["/maintenance.xml"] = FeedServer.Maintenance("Online");
                Support.Click(login, "BtnLogin_Click");

                // Mono cannot open the mapped drive: that last step's error is the only message.
                Assert.All(answers.Messages, message => Assert.Equal("Cannot find the specified file", message));
                // Reading the session back from the temp file shows that the login saved it.
                CDSessionData saved = SessionDataSerializer.DeSerialize();
                Assert.True(saved.IsUserLoggedIn);
                Assert.Equal("1001", saved.UID);
                string letter = saved.MapDriveResultData.MappedDriveLetter;
                // The stub names its record after the upper-case letter and stores the share
                // address in it, while MappedDriveLetter may be lower case.
                Assert.Equal("http://localhost:18765/app1/site", File.ReadAllText(Path.Combine(Support.DriveStore, letter.ToUpperInvariant())));
                string entry = ConfigurationManager.AppSettings["BaseKey"] + @"\##localhost@SSL#DavWWWRoot#app1#site";
                Assert.Equal(Texts.CDDriveLabel, Registry.GetValue(entry, "_LabelFromReg", null));
                // At least one post must carry this user agent prefix, tracking ID and event
                // fields.
                Assert.Contains(feeds.Posts, p => p.StartsWith("DalvaRa/1.0 (") && p.Contains("tid=UA-00000000-1") && p.Contains("ea=LoggedIn&ec=UserLoggedIn"));
            }
        }

        [Fact]
        public void Login_with_a_wrong_password_or_empty_fields_says_so_and_stays_signed_out()
        {
            Support.UseSession(null);
            using (ModalAnswerer answers = new ModalAnswerer())
            using (CDLogin login = Login("demo", "wrong"))
            {
                Support.Click(login, "BtnLogin_Click");
                // A wrong password gives exactly one message and clears both boxes.
                Assert.Equal(new[] { Texts.EnterUsernamePwdMsg }, answers.Messages);
                Assert.Equal(string.Empty, Control(login, "UsernameTxtbx").Text);
                Assert.Equal(string.Empty, Control(login, "PasswordTxtbx").Text);

                // Enter in an empty form gives the same message without a sign-in.
                Support.Call(login, "ValidateCredentials", login, new KeyPressEventArgs((char)Keys.Return));
                // A count of 2 means the Enter press added exactly one message.
                Assert.Equal(2, answers.Messages.Count);
                Assert.False(CDSessionData.GetCDSessionObject().IsUserLoggedIn);
            }
        }

        [Fact]
        public void Sign_in_touches_the_splash_and_the_login_only_from_their_own_thread()
        {
            Support.UseSession(null);
            // As under a debugger: the screen may be touched only from the thread that made it.
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (ModalAnswerer answers = new ModalAnswerer())
                using (CDLogin login = Login("demo", "wrong"))
                {
                    // The splash runs the sign-in; with the check turned on, any touch of a
                    // control from another thread throws.
                    LoadingSplash splash = new LoadingSplash(login, "demo", "wrong");
                    splash.Show();
                    Assert.True(Support.WaitFor(() => splash.IsDisposed));
                    // After the failed sign-in the login window must be usable again.
                    Assert.True(login.Enabled);
                    Assert.All(answers.Messages, message => Assert.Equal(Texts.EnterUsernamePwdMsg, message));
                }
            }
            finally
            {
                System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        [Fact]
        public void Call_from_another_program_prints_SUCCESS_and_closes_the_login_without_opening_the_drive()
        {
            Support.UseSession(null);
            StringWriter output = new StringWriter();
            // Console output is captured so the SUCCESS line can be checked.
            TextWriter console = Console.Out;
            Console.SetOut(output);
            // This static flag changes the login's behaviour, so it is reset in finally before the
            // next test.
            CDLogin.isRenbetixCall = true;
            try
            {
                // No using block, since the login is expected to dispose itself.
                CDLogin login = Login("teacher", "board-pass");
                Support.Click(login, "BtnLogin_Click");
                Assert.True(login.IsDisposed);
            }
            finally
            {
                CDLogin.isRenbetixCall = false;
                Console.SetOut(console);
            }
            Assert.Contains("SUCCESS", output.ToString());
            // The session saved for the teacher account must have UID 1002.
            Assert.Equal("1002", SessionDataSerializer.DeSerialize().UID);
        }

        [Fact]
        public void Forgot_password_link_asks_to_open_the_configured_address()
        {
            using (CDLogin login = new CDLogin())
            {
                // Mono cannot shell-open an address, so the request ends in its Win32Exception.
                Assert.Throws<System.ComponentModel.Win32Exception>(() => Support.Call(login, "LnkLblForgotPassword_LinkClicked", null, null));
                // LinkVisited is true even though the open threw, so the handler sets it before
                // opening the address.
                Assert.True(Support.Get<LinkLabel>(login, "LnkLblForgotPassword").LinkVisited);
            }
        }

        [Fact]
        public void A_second_launch_hands_over_to_the_open_home_which_comes_forward()
        {
            Directory.CreateDirectory(SessionDataSerializer.tempRootFolder);
            // A marker holding the ID of a running process, this one, makes Main return 0 without
            // starting a second home.
            File.WriteAllText(SessionDataSerializer.tempSingleInstanceFile, System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
            Assert.Equal(0, Program.Main(new string[0]));

            // A marker left by a crashed process names no running home.
            File.WriteAllText(SessionDataSerializer.tempSingleInstanceFile, int.MaxValue.ToString());
            Assert.False((bool)Support.Call(typeof(Program), "IsHomeOpen"));
            // The marker is removed so later launches in other tests see no open home.
            SessionDataSerializer.ClearOneInstanceData();

            using (ConnectorHome home = new ConnectorHome())
            {
                home.Show();
                home.WindowState = FormWindowState.Minimized;
                // WM_SHOWME is read by reflection from the program's NativeMethods type, and
                // WndProc, which is not public, is called directly with it.
                object[] message = { Message.Create(home.Handle, (int)typeof(Program).Assembly.GetType("DalvaRa.Common.NativeMethods").GetField("WM_SHOWME").GetValue(null), IntPtr.Zero, IntPtr.Zero) };
                typeof(ConnectorHome).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(home, message);
                // Receiving the message brings the minimized home back to the Normal state.
                Assert.Equal(FormWindowState.Normal, home.WindowState);
            }
        }
    }
}

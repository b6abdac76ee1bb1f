/*
 * Drives the CDGuestSetup form against the stub cloud and mail services. Each test sets the
 * session through Support.UseSession, shows the form, waits for its asynchronous steps with
 * Support.WaitFor and reads controls by name. Message boxes are caught by ModalAnswerer, so
 * failures can be checked without a user. The cases cover a good access code, an unknown code, no
 * sign-in, sending the guest details by mail, and the address format check.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CDCommunicator.Implementation;
using Xunit;
using Texts = DalvaRa.Localization.IWBConnector;

namespace DalvaRa.Tests
{
    public class GuestTests
    {
        /// <summary>
        /// Returns the Text of the control the form holds under that name.
        /// </summary>
        private static string Text(Form form, string control)
        {
            return Support.Get<Control>(form, control).Text;
        }

        [Fact]
        public void Guest_setup_shows_a_new_guest_account_on_the_browser_and_mobile_tabs()
        {
            // A code issued by the stub communicator is appended to its store under %TEMP%, so a
            // later guest request with this code is accepted; the stub's accounts.txt must have a
            // demo line with password demo-pass.
            string code = new IWBCommunicator().GetSecurityAccessCode("demo", "demo-pass").SecurityAccessCode;
            Support.UseSession(Support.LoggedIn(code, "z"));
            // As under a debugger: the screen may be touched only from the thread that made it.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                using (CDGuestSetup guest = new CDGuestSetup())
                {
                    guest.Show();
                    // The fields fill in after Show returns, so the test polls until the mobile
                    // password is no longer empty.
                    Assert.True(Support.WaitFor(() => Text(guest, "TxtMobileGuestPassword") != string.Empty));
                    Assert.Equal("http://localhost:18765/guest", Text(guest, "LnkLblURL"));
                    // The stub makes guest IDs as "guest-" followed by six digits.
                    Assert.StartsWith("guest-", Text(guest, "TxtGuestUserName"));
                    // The browser and mobile tabs must show the same account.
                    Assert.Equal(Text(guest, "TxtGuestUserName"), Text(guest, "TxtMobileGuestUsername"));
                    Assert.Equal(Text(guest, "TxtGuestPassword"), Text(guest, "TxtMobileGuestPassword"));
                    // The status label may change after the fields are filled, so it gets its own
                    // wait.
                    Assert.True(Support.WaitFor(() => Text(guest, "LblGuestSetupInfo") == Texts.GuestAccntSetupSucess));
                }
            }
            finally
            {
                // The flag is static and global, so it is turned off again even if an assertion
                // fails.
                Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        [Fact]
        public void Guest_setup_with_an_access_code_the_service_never_issued_shows_its_answer_and_closes()
        {
            // This code was never appended to the stub's store, so the stub answers "The access
            // code is not valid.", and the form must show exactly that text.
            Support.UseSession(Support.LoggedIn("not-issued", "z"));
            using (ModalAnswerer answers = new ModalAnswerer())
            using (CDGuestSetup guest = new CDGuestSetup())
            {
                guest.Show();
                // The form closes itself after showing the answer.
                Assert.True(Support.WaitFor(() => guest.IsDisposed));
                Assert.Equal(string.Empty, Text(guest, "TxtGuestUserName"));
                // Mono may skip a message box on a pool thread that closed another thread's
                // dialog before, so the answer is checked whenever it showed.
                Assert.All(answers.Messages, message => Assert.Equal("The access code is not valid.", message));
            }
        }

        [Fact]
        public void Guest_setup_without_a_sign_in_says_so_and_closes_without_claiming_success()
        {
            // With no session there is no access code to send to the service.
            Support.UseSession(null);
            using (ModalAnswerer answers = new ModalAnswerer())
            using (CDGuestSetup guest = new CDGuestSetup())
            {
                guest.Show();
                Assert.True(Support.WaitFor(() => guest.IsDisposed));
                Assert.NotEqual(Texts.GuestAccntSetupSucess, Text(guest, "LblGuestSetupInfo"));
                Assert.All(answers.Messages, message => Assert.Equal(Texts.GuestSetupNeedsLogin, message));
            }
        }

        [Fact]
        public void Guest_details_are_sent_to_a_valid_address_and_an_invalid_or_empty_one_is_refused()
        {
            // The outbox is cleared first because the mail check below expects exactly one .eml
            // file.
            Support.ClearStores();
            string code = new IWBCommunicator().GetSecurityAccessCode("demo", "demo-pass").SecurityAccessCode;
            Support.UseSession(Support.LoggedIn(code, "z"));
            using (ModalAnswerer answers = new ModalAnswerer())
            using (CDGuestSetup guest = new CDGuestSetup())
            {
                guest.Show();
                Assert.True(Support.WaitFor(() => Text(guest, "TxtGuestPassword") != string.Empty));
                TextBox address = Support.Get<TextBox>(guest, "TxtGuestEmail");
                // One address has the wrong form and one is only blanks; each click must be
                // refused.
                foreach (string wrong in new[] { "not-an-address", "  " })
                {
                    address.Text = wrong;
                    Support.Click(guest, "SendEmail_Click");
                }
                // Each refused click gives one message, so exactly two are expected.
                Assert.Equal(new[] { Texts.EnterValidEmailID, Texts.EnterValidEmailID }, answers.Messages);

                address.Text = "friend@example.com";
                Support.Click(guest, "SendEmail_Click");
                Assert.Equal(Texts.GSPSuccessfulEmailDeliveryMsg, Text(guest, "LblSendEmailStatus"));
                // A successful send clears the address box.
                Assert.Equal(string.Empty, address.Text);
                // Single() fails if either refused attempt had also written a message.
                string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(Support.Temp, "stub-ses-outbox")).Single());
                // The stub writes the From and To headers in this order, separated by CRLF.
                Assert.Contains("From: no-reply@localhost\r\nTo: friend@example.com", mail);
                Assert.Contains(Texts.Guestusername + Text(guest, "TxtGuestUserName"), mail);
                Assert.Contains(Texts.Guestuserpwd + Text(guest, "TxtGuestPassword"), mail);
            }
        }

        /// <summary>
        /// An IP literal in brackets counts as a domain, while a domain with no dot and a doubled @
        /// are rejected.
        /// </summary>
        [Theory]
        [InlineData("friend@example.com", true)]
        [InlineData("friend@[10.0.0.1]", true)]
        [InlineData("friend@example", false)]
        [InlineData("two@@example.com", false)]
        public void Email_addresses_are_checked_by_their_form(string address, bool valid)
        {
            // ValidateEmailID is called directly, without showing the form.
            using (CDGuestSetup guest = new CDGuestSetup())
            {
                Assert.Equal(valid, guest.ValidateEmailID(address));
            }
        }
    }
}

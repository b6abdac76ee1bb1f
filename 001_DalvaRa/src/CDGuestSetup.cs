/*
 * Creates a guest account for the logged-in session, shows its address and credentials on three
 * tabs, and emails them through Amazon SES. Load wires a BackgroundWorker that starts when the
 * form is shown. DoWork switches the screen to the progress panel, asks the communicator for an
 * account and stores the user name, password and access address in fields. RunWorkerCompleted then
 * shows the results or an error. SendEmail_Click later reads those fields to build the mail, and
 * falls back to a hand-signed HTTPS POST when the SDK call throws an SES service exception.
 */
using Amazon.SimpleEmail;
using Amazon.SimpleEmail.Model;
using CDCommunicator.Abstracts;
using CDCommunicator.Implementation;
using CDCommunicator.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace DalvaRa
{
    public class CDGuestSetup : Form
    {
        #region Attributes

        /// <summary>
        /// Entries are logged under the Program type's logger name rather than this form's.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Program));
        /// <summary>
        /// Created afresh in each Load and started from the Shown event, so DoWork can reach the
        /// controls through Invoke.
        /// </summary>
        private BackgroundWorker backgroundWorkerGuest;
        /// <summary>
        /// Null until the first send or verify call; CreateAmazonClientInstance replaces it on
        /// every such call.
        /// </summary>
        private AmazonSimpleEmailServiceClient amzClient = null;

        #region Custom Events
        // Custom Event Handlers's
        public delegate void ClosePreviousScreendelegate();

        /// <summary>
        /// Backing delegate for EvenHandlerCloseScreen; null means no subscriber, which is why
        /// every raise uses ?.Invoke.
        /// </summary>
        private ClosePreviousScreendelegate h = null;
        /// <summary>
        /// The accessors update h without a lock: each loop reads h, builds a new delegate list and
        /// swaps it in only if h still holds what was read, retrying otherwise, so two threads
        /// adding or removing at once cannot drop each other's handler.
        /// </summary>
        public event ClosePreviousScreendelegate EvenHandlerCloseScreen
        {
            add
            {
                ClosePreviousScreendelegate priorHandler;
                ClosePreviousScreendelegate newHandler;

                do
                {
                    priorHandler = this.h;
                    // Delegates are immutable, so Combine returns a new list and priorHandler
                    // stays untouched for the comparison below.
                    newHandler = (ClosePreviousScreendelegate)Delegate.Combine(priorHandler, value);
                } while (priorHandler != System.Threading.Interlocked.CompareExchange(ref this.h, newHandler, priorHandler));
            }
            remove
            {
                ClosePreviousScreendelegate priorHandler;
                ClosePreviousScreendelegate newHandler;

                do
                {
                    priorHandler = this.h;
                    // Removing a handler that is not in the list returns the list unchanged, so
                    // the loop still ends after one pass.
                    newHandler = (ClosePreviousScreendelegate)Delegate.Remove(priorHandler, value);
                } while (priorHandler != System.Threading.Interlocked.CompareExchange(ref this.h, newHandler, priorHandler));
            }
        }
        #endregion

        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// The three guest fields stay empty until DoWork succeeds; RunWorkerCompleted, both mail
        /// builders and the link handler read them afterwards.
        /// </summary>
        private string guestUserName = string.Empty;
        private string guestPassword = string.Empty;
        private string guestAccessURL = string.Empty;
        /// <summary>
        /// Key passed to every credential and sender-address lookup in this form.
        /// </summary>
        private string ServerName = string.Empty;
        #endregion
        #region Constructor & Events

        public CDGuestSetup()
        {
            InitializeComponent();
            // The ServerName app setting must exist: a missing key yields null and ToString
            // throws, so the form cannot be built.
            ServerName = ConfigurationManager.AppSettings["ServerName"].ToString();
            // Owner-drawn, double-buffered painting for a form that draws a background image under
            // its controls.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
            // log4net reads its settings from the application configuration file here.
            log4net.Config.XmlConfigurator.Configure();
        }
        private void CDGuestSetup_Load(object sender, EventArgs e)
        {
            // Handlers are attached before the Shown hook below can start the worker, so neither
            // completion nor work is missed.
            backgroundWorkerGuest = new BackgroundWorker();
            backgroundWorkerGuest.DoWork += new DoWorkEventHandler(backgroundWorkerGuest_DoWork);
            backgroundWorkerGuest.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerGuest_RunWorkerCompleted);
            // The worker starts once the screen is shown, so the screen it reaches through Invoke
            // is ready for it.
            Shown += (shownSender, shownArgs) => backgroundWorkerGuest.RunWorkerAsync();
            // Subscribers have to be attached before Load runs to receive the call below.
            log.Info("Progressbar got initiated!");

            //Notify the subscribers so that the previous screen gets closed
            h?.Invoke();
        }
        /// <summary>
        /// Runs after DoWork ends. When an account was created it swaps the progress panel for the
        /// results; otherwise it says why and closes the screen, unless DoWork already closed it.
        /// </summary>
        private void backgroundWorkerGuest_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (IsDisposed || !Visible)
            {
                return;
            }
            // guestUserName stays empty when the session was not logged in or had no access code,
            // because DoWork then skips account creation, and also when the result carried no user
            // ID. In those cases GuestSetupNeedsLogin is shown; an exception thrown in DoWork
            // shows its own message instead.
            if (e.Error != null || string.IsNullOrEmpty(guestUserName))
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(e.Error != null ? e.Error.Message : Localization.IWBConnector.GuestSetupNeedsLogin,
                    Localization.IWBConnector.TitleGuestSetupError,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Close();
                return;
            }
            // Success path: the progress panel is swapped for the results, mirroring what DoWork
            // hid before the call.
            Text = Localization.IWBConnector.GuestSetupTitle;
            GusetAccProvisioned.Visible = true;
            LblGuestSetupInfo.Visible = true;
            GuestAccountTabctrl.Visible = true;
            GuestProgressbarPanel.Visible = false;
            LblGuestSetupInfo.Text = Localization.IWBConnector.GuestAccntSetupSucess;
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Runs on a worker thread, so every change to the screen goes through Invoke.
        /// </summary>
        private void backgroundWorkerGuest_DoWork(object sender, DoWorkEventArgs e)
        {
            // Invoke blocks the worker until the UI thread has applied these changes, so the
            // progress panel is visible before the slow call starts.
            Invoke((MethodInvoker)delegate
            {
                Cursor.Current = Cursors.WaitCursor;
                Text = Localization.IWBConnector.GuestSetupTitle;
                GusetAccProvisioned.Visible = false;
                LblGuestSetupInfo.Visible = false;
                GuestAccountTabctrl.Visible = false;
                GuestProgressbarPanel.Visible = true;
            });
            Utils.Common.CDSessionData sessionObj = Utils.Common.CDSessionData.GetCDSessionObject();
            // Both a logged-in flag and a non-empty access code are required; otherwise the fields
            // stay empty and RunWorkerCompleted reports that a login is needed.
            if (sessionObj.IsUserLoggedIn && !string.IsNullOrEmpty(sessionObj.SecurityAccessCode))
            {
                //1. Create Guest using IIWB
                IIWBCommunicator communicator = new IWBCommunicator();
                // Blocks this worker thread until the account call returns; an empty
                // ExceptionDetails is the only sign of success checked here.
                SetupGuestAccountResult guestResult = communicator.CreateGuestAccount(sessionObj.SecurityAccessCode);
                if (String.IsNullOrEmpty(guestResult.ExceptionDetails))
                {

                    guestUserName = guestResult.GuestUserID;
                    guestPassword = guestResult.GuestUserPwd;
                    // A missing GuestAccessURL setting leaves the address null, which the link
                    // handler treats as no address.
                    guestAccessURL = ConfigurationManager.AppSettings["GuestAccessURL"];
                    // The text boxes on the browser and mobile tabs show the same user name and
                    // password.
                    Invoke((MethodInvoker)delegate
                    {
                        LnkLblURL.Text = guestAccessURL;
                        TxtGuestUserName.Text = guestUserName;
                        TxtGuestPassword.Text = guestPassword;
                        TxtMobileGuestUsername.Text = guestUserName;
                        TxtMobileGuestPassword.Text = guestPassword;
                    });
                    log.Info("GuestAccess screen Loaded Successfully!");
                }
                else
                {
                    // The message box and Close run on the UI thread. Once closed,
                    // RunWorkerCompleted finds the form hidden or disposed and returns without a
                    // second message.
                    Invoke((MethodInvoker)delegate
                    {
                        MessageBox.Show(guestResult.ExceptionDetails,
                            Localization.IWBConnector.TitleGuestSetupError,
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        log.Info("Error accessing Guest Setup credentials : " + guestResult.ExceptionDetails);
                        timer.Stop();
                        Close();
                    });
                }
            }
        }

        private void OnTimerElapsed(object sender, EventArgs e)
        {
            GusetAccProvisioned.Visible = true;
            LblGuestSetupInfo.Visible = true;
            GuestAccountTabctrl.Visible = true;
            GuestProgressbarPanel.Visible = false;
        }
        private void SendEmail_Click(object sender, System.EventArgs e)
        {
            log.Info("Sending Email initiated!");
            string emailAddress = string.Empty;
            List<string> lstEmailAddress = new List<string>();
            try
            {
                // The client is rebuilt before the address is checked, so a click with an invalid
                // address still replaces it.
                CreateAmazonClientInstance();
                emailAddress = TxtGuestEmail.Text.Trim();
                lstEmailAddress.Add(emailAddress);

                // The empty check spares the regex. Example: "  " trims to "" and stops here with
                // the invalid-address message and focus back in the box.
                if (string.IsNullOrEmpty(emailAddress) || !ValidateEmailID(emailAddress))
                {
                    MessageBox.Show(Localization.IWBConnector.EnterValidEmailID,
                        Localization.IWBConnector.TitleEmailNotValid,
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    TxtGuestEmail.Focus();
                }
                else
                {
                    LblSendEmailStatus.Text = Localization.IWBConnector.GSPSendingEmailStatusMsg;
                    log.Info("Sending Email to ..." + emailAddress.Trim());
                    /* Prepare Email*/
                    Destination dest = new Destination();
                    dest.ToAddresses = lstEmailAddress;

                    // The body includes LblGuestSetupInfo.Text, which RunWorkerCompleted set to
                    // the success text.
                    string emailbodystr = GetMailBody();
                    string subjectstr = Localization.IWBConnector.GuestEmailSubject;

                    Body bodyobj = new Body();
                    bodyobj.Text = new Content(emailbodystr);

                    Content subject = new Content(subjectstr);
                    Amazon.SimpleEmail.Model.Message messageobj = new Amazon.SimpleEmail.Model.Message(subject, bodyobj);

                    // The sender address is looked up per ServerName, the same lookup the REST
                    // fallback uses.
                    SendEmailRequest emailRequest = new SendEmailRequest(Common.StaticData.GetFromAddress(ServerName), dest, messageobj);
                    SendEmailResponse response = amzClient.SendEmail(emailRequest);

                    // Only a non-empty MessageId counts as delivered; without one the status keeps
                    // the sending message and the address stays in the box.
                    if (!string.IsNullOrEmpty(response.MessageId))
                    {
                        LblSendEmailStatus.Text = Localization.IWBConnector.GSPSuccessfulEmailDeliveryMsg;
                        log.Info("Email sent successfully to " + emailAddress.Trim());
                        TxtGuestEmail.Text = string.Empty;
                    }
                }
            }
            catch (AmazonSimpleEmailServiceException AmazonSimpleEmailex)
            {
                log.Error("Sending Email Amazon.SimpleEmail.AmazonSimpleEmailServiceException:" + AmazonSimpleEmailex.Message);
                // If the fallback also fails, it has already logged the error, and the user gets
                // the same message as for any other failed send.
                if (SendAWSEmailREST(emailAddress))
                {
                    LblSendEmailStatus.Text = Localization.IWBConnector.GSPSuccessfulEmailDeliveryMsg;
                    log.Info("Email sent successfully to " + emailAddress.Trim());
                    TxtGuestEmail.Text = string.Empty;
                }
                else
                {
                    MessageBox.Show(Localization.IWBConnector.ErrorSendingEMail,
                        Localization.IWBConnector.TitleEmailNotValid,
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            catch (Amazon.Runtime.AmazonServiceException AmazonRuntimeex)
            {
                log.Error("Sending Email Amazon.Runtime.AmazonServiceException:" + AmazonRuntimeex.Message);
                MessageBox.Show(Localization.IWBConnector.ErrorSendingEMail,
                    Localization.IWBConnector.TitleEmailNotValid,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception ex)
            {
                log.Error("Sending Email General Exception:" + ex.Message);
                MessageBox.Show(Localization.IWBConnector.ErrorSendingEMail,
                    Localization.IWBConnector.TitleEmailNotValid,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);

            }
        }

        /// <summary>
        /// Disposes and replaces amzClient on each call. Credentials are looked up per ServerName,
        /// and the endpoint is fixed to the same region as the direct request.
        /// </summary>
        private void CreateAmazonClientInstance()
        {
            AmazonSimpleEmailServiceConfig amzconfig = new AmazonSimpleEmailServiceConfig();
            // The endpoint matches the one SendAWSEmailREST posts to, so both paths send through
            // the same service.
            amzconfig.ServiceURL = "https://email.us-east-1.amazonaws.com";
            // Disposing the previous client first keeps repeated sends from leaving earlier
            // clients open.
            amzClient?.Dispose();
            amzClient = new AmazonSimpleEmailServiceClient(
                                            Common.StaticData.GetAmazonAccessID(ServerName),
                                            Common.StaticData.GetAmazonAccessSecurityCode(ServerName),                                          
                                            amzconfig);
        }

        /// <summary>
        /// Asks SES to start verifying the address. True means the request raised no exception; any
        /// exception is shown in a message box and gives false.
        /// </summary>
        public bool VerifyEmailAddress(string EmailAddress)
        {
            CreateAmazonClientInstance();
            VerifyEmailAddressRequest verifyRequest = new VerifyEmailAddressRequest();
            verifyRequest.EmailAddress = EmailAddress;
            try
            {
                amzClient.VerifyEmailAddress(verifyRequest);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns the addresses SES lists as verified. Any exception is written to the console and
        /// gives an empty list, the same result as having no verified addresses.
        /// </summary>
        public List<string> GetVerifiedEmailAddresses()
        {
            var sesClient = Amazon.AWSClientFactory.CreateAmazonSimpleEmailServiceClient("YOUR_AWS_ACCESS_KEY_ID",
      "YOUR_AWS_SECRET_ACCESS_KEY");

            ListVerifiedEmailAddressesRequest listVerifiedEmailAddressRequest = new ListVerifiedEmailAddressesRequest();
            try
            {
                ListVerifiedEmailAddressesResponse Emailresponse = sesClient.ListVerifiedEmailAddresses(listVerifiedEmailAddressRequest);
                List<string> lstVerifiedEmailAddr = Emailresponse.VerifiedEmailAddresses;
                return lstVerifiedEmailAddr;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return new List<string>();
            }




        }
        public bool ValidateEmailID(string emailAddress)
        {
            string patternStrict = @"^(([^<>()[\]\\.,;:\s@\""]+"
              + @"(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@"
              + @"((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}"
              + @"\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+"
              + @"[a-zA-Z]{2,}))$";
            Regex reStrict = new Regex(patternStrict);
            bool isStrictMatch = reStrict.IsMatch(emailAddress);
            return isStrictMatch;
        }
       

        
        /// <summary>
        /// Body for the SDK path. AppendLine("\n") writes "\n" plus Environment.NewLine, so on
        /// Windows each separator leaves two blank lines between the entries. Must run on the UI
        /// thread because it reads a label's text.
        /// </summary>
        public string GetMailBody()
        {
            var mailBuilder = new StringBuilder();
            mailBuilder.AppendLine(LblGuestSetupInfo.Text);
            mailBuilder.AppendLine("\n");
            mailBuilder.AppendLine(Localization.IWBConnector.GuestAccessurl + " " + guestAccessURL);
            mailBuilder.AppendLine("\n");
            mailBuilder.AppendLine(Localization.IWBConnector.Guestusername + guestUserName);
            mailBuilder.AppendLine("\n");
            mailBuilder.AppendLine(Localization.IWBConnector.Guestuserpwd + guestPassword);
            mailBuilder.AppendLine("\n");
            mailBuilder.AppendLine(Localization.IWBConnector.RegardsCloudTeam);
            return mailBuilder.ToString();
        }





        /// <summary>
        /// Fallback send through a form-encoded POST signed with the AWS3-HTTPS scheme. It returns
        /// true only when the date fetch, the post and the response read all finish without an
        /// exception; any failure is logged and gives false.
        /// </summary>
        public bool SendAWSEmailREST(string guestEmailAddress)
        {

            log.Info("CDGuestSetup ==> Inside SendAWSEmailREST Method ...");
            string endpoint = "https://email.us-east-1.amazonaws.com";

            string authorizationHeaderString = string.Empty;
            string targetFromAddress = Common.StaticData.GetFromAddress(ServerName); ;
          
            try
            {
                #region "Prepare Amazon Date and create SHA1 for Auth Header"
                // The server's Date header is used instead of the local clock, so the signed date
                // is the one the mail service compares against its own time.
                System.Net.HttpWebRequest amzwebrequest = (HttpWebRequest)WebRequest.Create("https://route53.amazonaws.com/date");
                System.Net.WebResponse amzwebresponse = amzwebrequest.GetResponse();
                string amazondate = amzwebresponse.Headers["Date"];
                byte[] bytes_amzdate = System.Text.Encoding.Default.GetBytes(amazondate);
                byte[] bytes_secretkey = System.Text.Encoding.Default.GetBytes(Common.StaticData.GetAmazonAccessSecurityCode(ServerName));
                HMACSHA1 sha1HMAC = new HMACSHA1(bytes_secretkey);
                // Logs the local clock next to the server date; only the server value goes into
                // the signature and the x-amz-date header.
                log.Info("CDGuestSetup ==> Inside SendAWSEmailREST : Actual Date Value : " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssZ"));
                log.Info("CDGuestSetup ==> Inside SendAWSEmailREST : Amazon Server Date Value : " + amazondate);
                // The signature is the Base64 of HMAC-SHA1 over the exact date string that is sent
                // in x-amz-date, keyed with the secret for ServerName; the two must match byte for
                // byte.
                string base64 = Convert.ToBase64String(sha1HMAC.ComputeHash(bytes_amzdate));

                authorizationHeaderString = String.Format("AWS3-HTTPS AWSAccessKeyId={0},Signature={1},Algorithm=HmacSHA1", Common.StaticData.GetAmazonAccessID(ServerName), base64);
                #endregion

                #region 1) Sending Guest Account URL Email
               
                string toAddress = guestEmailAddress;
                string subject = Localization.IWBConnector.GuestEmailSubject;

                //Build the request parameters including the email body

                StringBuilder sbParameters = new StringBuilder();
                sbParameters.Append("Action=SendEmail");
                sbParameters.Append("&Source=" + EncodeParameter(targetFromAddress));
                // Recipients use indexed member names; member.1 is the single address passed in.
                sbParameters.Append("&Destination.ToAddresses.member.1=" + EncodeParameter(toAddress));
                sbParameters.Append("&Message.Subject.Data=" + EncodeParameter(subject));
                // This path uses GetRawMailBody, whose spacing differs from GetMailBody's.
                sbParameters.Append("&Message.Body.Text.Data=" + EncodeParameter(GetRawMailBody()));
                HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(endpoint);
                // Each value was encoded on its own, so an = or & inside the subject or body stays
                // part of its value.
                string encodedMessage = sbParameters.ToString();
                byte[] bytes_to_be_sent = System.Text.Encoding.UTF8.GetBytes(encodedMessage);
                webrequest.Method = "POST";
                webrequest.Host = "email.us-east-1.amazonaws.com";
                webrequest.ContentType = "application/x-www-form-urlencoded";
                webrequest.Headers["x-amz-date"] = amazondate;
                webrequest.Headers["X-Amzn-Authorization"] = authorizationHeaderString;
                // ContentLength counts UTF-8 bytes, not characters: a body holding "é" adds two
                // bytes for that one character.
                webrequest.ContentLength = bytes_to_be_sent.Length;
                using (var dataStream = webrequest.GetRequestStream())
                    dataStream.Write(bytes_to_be_sent, 0, bytes_to_be_sent.Length);

                // HttpWebRequest throws WebException for an error status, so a rejected send lands
                // in the catch and returns false.
                using (var webresponse = (HttpWebResponse)webrequest.GetResponse())
                {
                    log.Info("CDGuestSetup ==> Inside SendAWSEmailREST : Sending EMail ...");
                    // The response body is read to the end and discarded; reaching this point is
                    // what counts as success.
                    new StreamReader(webresponse.GetResponseStream()).ReadToEnd();
                }
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                log.Error("Sending Email from SendAWSEmailREST Exception:" + ex.Message);
                return false;
            }
            
        }

        /// <summary>
        /// Percent-encodes one request value. HttpUtility.UrlEncode leaves ' ( ) * ! unescaped,
        /// writes spaces as + and uses lowercase hex; this chain converts that output to the
        /// stricter percent form. Example: "a=b c&d" leaves here as "a%3db%20c%26d".
        /// </summary>
        private static string EncodeParameter(string value)
        {
            // The Replace order matters: a literal + in the input is already %2b after UrlEncode,
            // so only the + that stands for a space becomes %20. "%7e" is turned back into a plain
            // ~.
            return HttpUtility.UrlEncode(value, System.Text.Encoding.UTF8).Replace("'", "%27").Replace("(", "%28").Replace(")", "%29").Replace("*", "%2A").Replace("!", "%21").Replace("%7e", "~").Replace("+", "%20");
        }

        /// <summary>
        /// Same entries as GetMailBody, but with no space after the URL label, and each "\n\n"
        /// separator plus the line break leaves three blank lines on Windows.
        /// </summary>
        public string GetRawMailBody()
        {
            log.Info("CDGuestSetup ==> Inside GetRawMailBody");
            var mailBuilder = new StringBuilder();
            mailBuilder.AppendLine(LblGuestSetupInfo.Text);
            mailBuilder.AppendLine("\n\n");
            mailBuilder.AppendLine(Localization.IWBConnector.GuestAccessurl + guestAccessURL);
            mailBuilder.AppendLine("\n\n");
            mailBuilder.AppendLine(Localization.IWBConnector.Guestusername + guestUserName);
            mailBuilder.AppendLine("\n\n");
            mailBuilder.AppendLine(Localization.IWBConnector.Guestuserpwd + guestPassword);
            mailBuilder.AppendLine("\n\n");
            mailBuilder.AppendLine(Localization.IWBConnector.RegardsCloudTeam);
            return mailBuilder.ToString();
        }
        private void LnkLblURL_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            log.Info("Requesting to Guest URL!");
            // Without a created account there is no address to open.
            if (string.IsNullOrEmpty(guestAccessURL))
            {
                return;
            }
            LnkLblURL.LinkVisited = true;
            // Process.Start with an address hands it to the shell, which opens the default
            // handler.
            System.Diagnostics.Process.Start(guestAccessURL);
        }
        private void GuestAccountTabctrl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clears the last send status so it does not carry over to another tab.
            LblSendEmailStatus.Text = string.Empty;
        }

        private void CDGuestSetup_FormClosing(object sender, FormClosingEventArgs e)
        {
            DalvaRa.Utils.Common.SessionDataSerializer.ClearOneInstanceData();
            // Raises the same event as Load, so each subscriber runs once when the form loads and
            // again when it closes.
            h?.Invoke();
        }

        private void CDGuestSetup_FormClosed(object sender, FormClosedEventArgs e)
        {
        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl GuestAccountTabctrl;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label LblGuestPassword;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox TxtGuestEmail;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label GusetAccProvisioned;
        private System.Windows.Forms.Label LblGuestSetupInfo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ProgressBar progressBar1;
        /// <summary>
        /// Holds the marquee progress bar shown while DoWork runs; the results controls are hidden
        /// during that time.
        /// </summary>
        private System.Windows.Forms.Panel GuestProgressbarPanel;
        private System.Windows.Forms.Label LblGuestAccessUrl;
        private System.Windows.Forms.Label LblGuestUserName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox TxtGuestUserName;
        private System.Windows.Forms.TextBox TxtGuestPassword;
        private System.Windows.Forms.TextBox TxtGuestAccessUrl;
        private System.Windows.Forms.TextBox TxtMobileGuestPassword;
        private System.Windows.Forms.TextBox TxtMobileGuestUsername;
        private System.Windows.Forms.LinkLabel LnkLblURL;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label LblSendEmailStatus;

        /// <summary>
        /// Disposing the designer container also frees imageList1, which was created with
        /// this.components as its owner.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls from the form's resource file and attaches the Load, FormClosing,
        /// tab change, link click and send button handlers. The tab icons come from imageList1, and
        /// TxtGuestAccessUrl is added to no container, so only LnkLblURL shows the address.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CDGuestSetup));
            this.GuestAccountTabctrl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.LnkLblURL = new System.Windows.Forms.LinkLabel();
            this.TxtGuestPassword = new System.Windows.Forms.TextBox();
            this.TxtGuestUserName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.LblGuestUserName = new System.Windows.Forms.Label();
            this.LblGuestAccessUrl = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.LblGuestPassword = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.TxtMobileGuestPassword = new System.Windows.Forms.TextBox();
            this.TxtMobileGuestUsername = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.LblSendEmailStatus = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.TxtGuestEmail = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.GuestProgressbarPanel = new System.Windows.Forms.Panel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.TxtGuestAccessUrl = new System.Windows.Forms.TextBox();
            this.GusetAccProvisioned = new System.Windows.Forms.Label();
            this.LblGuestSetupInfo = new System.Windows.Forms.Label();
            this.GuestAccountTabctrl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.GuestProgressbarPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // GuestAccountTabctrl
            // 
            resources.ApplyResources(this.GuestAccountTabctrl, "GuestAccountTabctrl");
            this.GuestAccountTabctrl.AccessibleRole = System.Windows.Forms.AccessibleRole.MenuBar;
            this.GuestAccountTabctrl.Controls.Add(this.tabPage1);
            this.GuestAccountTabctrl.Controls.Add(this.tabPage2);
            this.GuestAccountTabctrl.Controls.Add(this.tabPage3);
            this.GuestAccountTabctrl.HotTrack = true;
            this.GuestAccountTabctrl.ImageList = this.imageList1;
            this.GuestAccountTabctrl.Name = "GuestAccountTabctrl";
            this.GuestAccountTabctrl.SelectedIndex = 0;
            this.GuestAccountTabctrl.SelectedIndexChanged += new System.EventHandler(this.GuestAccountTabctrl_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.BackColor = System.Drawing.Color.LightSkyBlue;
            this.tabPage1.Controls.Add(this.LnkLblURL);
            this.tabPage1.Controls.Add(this.TxtGuestPassword);
            this.tabPage1.Controls.Add(this.TxtGuestUserName);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.LblGuestUserName);
            this.tabPage1.Controls.Add(this.LblGuestAccessUrl);
            this.tabPage1.Controls.Add(this.label8);
            this.tabPage1.Controls.Add(this.LblGuestPassword);
            this.tabPage1.Controls.Add(this.label6);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.ForeColor = System.Drawing.Color.Black;
            this.tabPage1.Name = "tabPage1";
            // 
            // LnkLblURL
            // 
            resources.ApplyResources(this.LnkLblURL, "LnkLblURL");
            this.LnkLblURL.BackColor = System.Drawing.Color.Transparent;
            this.LnkLblURL.LinkColor = System.Drawing.Color.FromArgb(2, 84, 123);
            this.LnkLblURL.Name = "LnkLblURL";
            this.LnkLblURL.TabStop = true;
            this.LnkLblURL.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LnkLblURL_LinkClicked);
            // 
            // TxtGuestPassword
            // 
            resources.ApplyResources(this.TxtGuestPassword, "TxtGuestPassword");
            this.TxtGuestPassword.BackColor = System.Drawing.Color.LightSkyBlue;
            this.TxtGuestPassword.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TxtGuestPassword.Name = "TxtGuestPassword";
            this.TxtGuestPassword.ReadOnly = true;
            // 
            // TxtGuestUserName
            // 
            resources.ApplyResources(this.TxtGuestUserName, "TxtGuestUserName");
            this.TxtGuestUserName.BackColor = System.Drawing.Color.LightSkyBlue;
            this.TxtGuestUserName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TxtGuestUserName.Name = "TxtGuestUserName";
            this.TxtGuestUserName.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // LblGuestUserName
            // 
            resources.ApplyResources(this.LblGuestUserName, "LblGuestUserName");
            this.LblGuestUserName.Name = "LblGuestUserName";
            // 
            // LblGuestAccessUrl
            // 
            resources.ApplyResources(this.LblGuestAccessUrl, "LblGuestAccessUrl");
            this.LblGuestAccessUrl.Name = "LblGuestAccessUrl";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // LblGuestPassword
            // 
            resources.ApplyResources(this.LblGuestPassword, "LblGuestPassword");
            this.LblGuestPassword.Name = "LblGuestPassword";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.BackColor = System.Drawing.Color.LightSkyBlue;
            this.tabPage2.Controls.Add(this.TxtMobileGuestPassword);
            this.tabPage2.Controls.Add(this.TxtMobileGuestUsername);
            this.tabPage2.Controls.Add(this.label15);
            this.tabPage2.Controls.Add(this.label14);
            this.tabPage2.Controls.Add(this.label13);
            this.tabPage2.Controls.Add(this.label12);
            this.tabPage2.Controls.Add(this.label11);
            this.tabPage2.Controls.Add(this.label10);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Name = "tabPage2";
            // 
            // TxtMobileGuestPassword
            // 
            resources.ApplyResources(this.TxtMobileGuestPassword, "TxtMobileGuestPassword");
            this.TxtMobileGuestPassword.BackColor = System.Drawing.Color.LightSkyBlue;
            this.TxtMobileGuestPassword.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TxtMobileGuestPassword.Name = "TxtMobileGuestPassword";
            this.TxtMobileGuestPassword.ReadOnly = true;
            // 
            // TxtMobileGuestUsername
            // 
            resources.ApplyResources(this.TxtMobileGuestUsername, "TxtMobileGuestUsername");
            this.TxtMobileGuestUsername.BackColor = System.Drawing.Color.LightSkyBlue;
            this.TxtMobileGuestUsername.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TxtMobileGuestUsername.Name = "TxtMobileGuestUsername";
            this.TxtMobileGuestUsername.ReadOnly = true;
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // tabPage3
            // 
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.BackColor = System.Drawing.Color.LightSkyBlue;
            this.tabPage3.Controls.Add(this.LblSendEmailStatus);
            this.tabPage3.Controls.Add(this.button1);
            this.tabPage3.Controls.Add(this.TxtGuestEmail);
            this.tabPage3.Controls.Add(this.label18);
            this.tabPage3.Controls.Add(this.label17);
            this.tabPage3.Controls.Add(this.label16);
            this.tabPage3.Name = "tabPage3";
            // 
            // LblSendEmailStatus
            // 
            resources.ApplyResources(this.LblSendEmailStatus, "LblSendEmailStatus");
            this.LblSendEmailStatus.Name = "LblSendEmailStatus";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.SendEmail_Click);
            // 
            // TxtGuestEmail
            // 
            resources.ApplyResources(this.TxtGuestEmail, "TxtGuestEmail");
            this.TxtGuestEmail.Name = "TxtGuestEmail";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Browse.png");
            this.imageList1.Images.SetKeyName(1, "Email.png");
            this.imageList1.Images.SetKeyName(2, "Mobile.png");
            // 
            // GuestProgressbarPanel
            // 
            resources.ApplyResources(this.GuestProgressbarPanel, "GuestProgressbarPanel");
            this.GuestProgressbarPanel.BackColor = System.Drawing.Color.Transparent;
            this.GuestProgressbarPanel.Controls.Add(this.progressBar1);
            this.GuestProgressbarPanel.Controls.Add(this.label2);
            this.GuestProgressbarPanel.Name = "GuestProgressbarPanel";
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.Value = 1;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Name = "label2";
            // 
            // TxtGuestAccessUrl
            // 
            resources.ApplyResources(this.TxtGuestAccessUrl, "TxtGuestAccessUrl");
            this.TxtGuestAccessUrl.BackColor = System.Drawing.Color.LightSkyBlue;
            this.TxtGuestAccessUrl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TxtGuestAccessUrl.Name = "TxtGuestAccessUrl";
            this.TxtGuestAccessUrl.ReadOnly = true;
            // 
            // GusetAccProvisioned
            // 
            resources.ApplyResources(this.GusetAccProvisioned, "GusetAccProvisioned");
            this.GusetAccProvisioned.BackColor = System.Drawing.Color.Transparent;
            this.GusetAccProvisioned.Name = "GusetAccProvisioned";
            // 
            // LblGuestSetupInfo
            // 
            resources.ApplyResources(this.LblGuestSetupInfo, "LblGuestSetupInfo");
            this.LblGuestSetupInfo.BackColor = System.Drawing.Color.Transparent;
            this.LblGuestSetupInfo.Name = "LblGuestSetupInfo";
            // 
            // CDGuestSetup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::DalvaRa.Properties.Resources.BG_Screen;
            this.Controls.Add(this.LblGuestSetupInfo);
            this.Controls.Add(this.GusetAccProvisioned);
            this.Controls.Add(this.GuestProgressbarPanel);
            this.Controls.Add(this.GuestAccountTabctrl);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CDGuestSetup";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CDGuestSetup_FormClosing);
            this.Load += new System.EventHandler(this.CDGuestSetup_Load);
            this.GuestAccountTabctrl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.GuestProgressbarPanel.ResumeLayout(false);
            this.GuestProgressbarPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}

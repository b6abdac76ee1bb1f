/*
 * Shared helpers for the suite. The assembly attribute runs tests one at a time because they share
 * process-wide state: PATH, the saved session file, the registry and folders under the temp
 * directory. The static constructor finds the folder holding stubs/bin, records it as Root and
 * puts stubs/bin first on PATH before any helper runs. The reflection helpers reach private fields
 * and handlers; ModalAnswerer closes message boxes from a background thread and records their
 * text; FeedServer serves pages from a table and records POST bodies. WaitFor pumps Windows Forms
 * messages, so UI code on the test thread keeps running while a condition is polled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DalvaRa.Utils.Common;
using DalvaRa.Utils.NetworkDriveMapper.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalvaRa.Tests
{
    /// <summary>
    /// Shared steps: session state, private members, settings, the stand-ins' stores on this
    /// machine, and the feed server the configuration points at.
    /// </summary>
    internal static class Support
    {
        /// <summary>
        /// Public and private, static and instance are all included, so this one set of flags
        /// serves every reflection lookup below.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static readonly string Temp = Path.GetTempPath();
        public static readonly string DriveStore = Path.Combine(Temp, "stub-network-drives");
        public static readonly string Root;

        static Support()
        {
            // The cmd stand-in answers "net use" for NetworkDriveMapper.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test assembly's folder until a parent holding stubs/bin is found.
            // That parent becomes Root, which Start also uses to locate bin/.
            while (!Directory.Exists(Path.Combine(dir, "stubs", "bin")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            Root = dir;
            // Prepending makes programs started by name resolve in stubs/bin before the system's
            // own copies.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(dir, "stubs", "bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// Saves the session as a sign-in would (null: nothing saved) and makes this process read
        /// it again, as a new process does.
        /// </summary>
        public static void UseSession(CDSessionData session)
        {
            // Deleting first means a null session leaves no saved file at all.
            File.Delete(SessionDataSerializer.tempRootFolder + "SessionData.tmp");
            if (session != null)
            {
                SessionDataSerializer.Serialize(session);
            }
            // The field is static, so a null target is passed. Clearing it drops the session
            // object this process already holds.
            typeof(CDSessionData).GetField("sessionObject", Any).SetValue(null, null);
        }

        public static CDSessionData LoggedIn(string code, string driveLetter)
        {
            return new CDSessionData
            {
                IsUserLoggedIn = true,
                SecurityAccessCode = code,
                UID = "1001",
                MapDriveResultData = new MapDriveResult { MappedDriveLetter = driveLetter }
            };
        }

        /// <summary>
        /// Starts a program of bin/ as a user does.
        /// </summary>
        public static Process Start(string program, string arguments)
        {
            // The program path is quoted so spaces in Root survive. The arguments are appended as
            // given, so a caller must quote any argument that contains spaces.
            return Process.Start("mono", "\"" + Path.Combine(Root, "bin", program) + "\" " + arguments);
        }

        /// <summary>
        /// Acts on the screen as a person would; returns xdotool's exit code.
        /// </summary>
        public static int Xdotool(string arguments)
        {
            using (Process xdotool = Process.Start("xdotool", arguments))
            {
                // Fails the test if xdotool has not exited within thirty seconds, for example when
                // --sync is still waiting for a window that never appears.
                Assert.True(xdotool.WaitForExit(30000));
                return xdotool.ExitCode;
            }
        }

        public static void StopTrayHelpers()
        {
            // pkill -f matches the full command line, so BrideNia.exe running under mono is found
            // even though the process is named mono. Waiting ensures the kill has finished before
            // the caller continues.
            Process.Start("pkill", "-f BrideNia.exe").WaitForExit();
        }

        public static T Get<T>(object target, string field)
        {
            // Looks the field up on the object's runtime type. A private field declared only on a
            // base class is not found with these flags, and the cast throws if T does not match
            // the field's value.
            return (T)target.GetType().GetField(field, Any).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            // A Type argument selects a static method of that type, called with a null target. Any
            // other object selects an instance method on its runtime type.
            Type type = target as Type ?? target.GetType();
            try
            {
                return type.GetMethod(method, Any).Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrowing the inner exception lets tests see the handler's own exception type
                // rather than the reflection wrapper. The rethrow starts a new stack trace here.
                throw ex.InnerException;
            }
        }

        public static void Click(object form, string handler)
        {
            // Passes a null sender and EventArgs.Empty to fit the usual (object, EventArgs)
            // handler signature.
            Call(form, handler, null, EventArgs.Empty);
        }

        public static void ClearStores()
        {
            foreach (string dir in new[] { DriveStore, Path.Combine(Temp, "stub-ses-outbox") })
            {
                if (Directory.Exists(dir))
                {
                    // Deletes each folder recursively, so files left by earlier tests are gone
                    // before the next one runs.
                    Directory.Delete(dir, true);
                }
            }
            // The subkey name comes from the SubKey app setting. The false argument means a key
            // that does not exist is not an error.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(System.Configuration.ConfigurationManager.AppSettings["SubKey"], false);
        }

        /// <summary>
        /// Pumps this thread's messages until the condition holds or ten seconds pass.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            // DoEvents runs the messages queued for this thread, so handlers and timers on it make
            // progress between checks. The 50 ms sleep keeps polling light.
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            // The condition is checked once more after the deadline, so a change at the last
            // moment still counts as success.
            return condition();
        }
    }

    /// <summary>
    /// Answers message boxes as a person would: records each one's text and closes it.
    /// </summary>
    internal sealed class ModalAnswerer : IDisposable
    {
        /// <summary>
        /// Filled on the watcher thread while it holds a lock on the list. The entries follow the
        /// order in which the boxes were found.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Remembers the boxes already handled, so a box still closing on the next pass is not
        /// recorded twice. HashSet.Add returns false for a box seen before.
        /// </summary>
        private readonly HashSet<Form> seen = new HashSet<Form>();
        /// <summary>
        /// volatile so the watcher thread sees the flag that Dispose sets on another thread.
        /// </summary>
        private volatile bool stopped;

        public ModalAnswerer()
        {
            // A background thread does not keep the process alive while it sleeps between passes.
            new Thread(Watch) { IsBackground = true }.Start();
        }

        private void Watch()
        {
            while (!stopped)
            {
                Thread.Sleep(200);
                // A stopped answerer leaves the next test's message boxes alone.
                if (stopped)
                {
                    break;
                }
                Form[] forms;
                try
                {
                    // Copying OpenForms can throw InvalidOperationException when a form opens or
                    // closes during the enumeration. That pass is skipped and retried after the
                    // next 200 ms sleep.
                    forms = Application.OpenForms.Cast<Form>().ToArray();
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                // Picks out message box forms by type name, but only once they are visible and
                // have a handle. seen.Add is tested last, so a box is marked as seen only when it
                // already qualifies.
                foreach (Form form in forms.Where(f => f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated && f.Visible && seen.Add(f)))
                {
                    lock (Messages)
                    {
                        // msgbox_text is a non-public instance field of that form type, so it is
                        // read through reflection.
                        Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                    }
                    // BeginInvoke runs Close on the form's own UI thread without making the
                    // watcher wait for it.
                    form.BeginInvoke((MethodInvoker)form.Close);
                }
            }
        }

        public void Dispose()
        {
            // The watcher notices the flag at its next check, within about 200 ms, and exits.
            stopped = true;
        }
    }

    /// <summary>
    /// The maintenance and upgrade feeds and the analytics collector, on the address the
    /// configuration names.
    /// </summary>
    internal sealed class FeedServer : IDisposable
    {
        /// <summary>
        /// Maps a URL path such as /maintenance.xml to its response body. Tests change entries
        /// while the server is running.
        /// </summary>
        public readonly Dictionary<string, string> Pages = new Dictionary<string, string>();
        /// <summary>
        /// Each POST is stored as its User-Agent, a space, and then the request body.
        /// </summary>
        public readonly List<string> Posts = new List<string>();
        private readonly HttpListener listener = new HttpListener();

        public FeedServer()
        {
            // A fixed local port, which the program's configuration must name for its requests to
            // arrive here.
            listener.Prefixes.Add("http://localhost:18765/");
            listener.Start();
            // One request is awaited at a time; Answer queues the next wait before it serves the
            // current request.
            listener.BeginGetContext(Answer, null);
        }

        private void Answer(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                // Queuing the next wait before replying keeps the listener ready during this
                // reply. After Dispose closes the listener, EndGetContext throws and the callback
                // simply returns.
                listener.BeginGetContext(Answer, null);
            }
            catch (Exception)
            {
                return;
            }
            string page;
            if (context.Request.HttpMethod == "POST")
            {
                lock (Posts)
                {
                    Posts.Add(context.Request.UserAgent + " " + new StreamReader(context.Request.InputStream).ReadToEnd());
                }
                page = string.Empty;
            }
            else if (!Pages.TryGetValue(context.Request.Url.AbsolutePath, out page))
            {
                context.Response.StatusCode = 404;
                page = string.Empty;
            }
            byte[] body = Encoding.UTF8.GetBytes(page);
            context.Response.OutputStream.Write(body, 0, body.Length);
            // The response is closed even when its body is empty, so the client's request
            // completes.
            context.Response.Close();
        }

        public static string Maintenance(string status)
        {
            // Builds one schedule entry with fixed service and times. Only the Status element
            // varies, and the tests use it to switch maintenance on or off.
            return "<MaintenanceInfo><ScheduleItems><ScheduleItem><CreationDate>2026-12-01T09:00:00</CreationDate>"
                + "<FromDate>2026-12-20T22:00:00</FromDate><Service>Cloud drive</Service><Target>All users</Target>"
                + "<ToDate>2026-12-21T02:00:00</ToDate></ScheduleItem></ScheduleItems><Status>" + status + "</Status></MaintenanceInfo>";
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}

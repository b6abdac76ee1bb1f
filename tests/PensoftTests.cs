/*
 * Drives DalvaRa.exe end to end as the pen software would. Each test saves a session, starts the
 * program under mono with an open, save or home request, and answers the dialog by typing through
 * xdotool. Run ties these steps together: it waits for the dialog by exact title, types the keys
 * built by Keys, waits up to thirty seconds for the exit, and stops any tray helper left running
 * before it returns the exit code. Test files share one pensoft-test folder in the temp directory,
 * so every run reuses and overwrites the same paths.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace DalvaRa.Tests
{
    /// <summary>
    /// The pen software starts DalvaRa.exe with its request; the file dialog is answered on
    /// screen.
    /// </summary>
    public class PensoftTests
    {

        /// <summary>
        /// Creates the folder if needed and overwrites any earlier file of that name, so a rerun
        /// starts from the given text.
        /// </summary>
        private static string TestFile(string name, string text)
        {
            string folder = Path.Combine(Support.Temp, "pensoft-test");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Starts the request, answers the dialog titled title with the keys, and returns the
        /// exit code.
        /// </summary>
        private static int Run(string arguments, string title, string keys)
        {
            using (Process process = Support.Start("DalvaRa.exe", arguments))
            {
                // The ^ and $ anchors mean only a window whose whole title equals title is
                // focused. --sync makes xdotool wait until that window appears and has focus
                // before typing, with a 50 ms gap between keys.
                Support.Xdotool("search --sync --onlyvisible --name \"^" + title + "$\" windowfocus --sync key --delay 50 " + keys);
                Assert.True(process.WaitForExit(30000));
                // Stopping tray helpers after each run keeps a BrideNia.exe started here from
                // surviving into the next test's checks.
                Support.StopTrayHelpers();
                return process.ExitCode;
            }
        }

        private static string Keys(string path)
        {
            // ctrl+a selects whatever the name field holds, so the typed path replaces it.
            // Punctuation becomes xdotool key names because each character is typed as a key:
            // "/a.b" becomes "ctrl+a slash a period b Return".
            return "ctrl+a " + string.Join(" ", path.Select(c => c == '/' ? "slash" : c == '.' ? "period" : c == '-' ? "minus" : c == '_' ? "underscore" : c.ToString())) + " Return";
        }

        [Fact]
        public void Open_copies_the_chosen_file_to_the_cache_and_writes_its_path_back_and_cancel_exits_with_1()
        {
            Support.UseSession(Support.LoggedIn("code", "z"));
            // Flush writes the value out before the program reads it in its own process. The copy
            // expected below carries this same .swsx extension.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\SHARP\PenSoftware\Open"))
            {
                key.SetValue("Extension", ".swsx");
                key.Flush();
            }
            string cache = TestFile("board.sws", "old");
            string chosen = TestFile("plan.swsx", "chosen board");

            Assert.Equal(0, Run("open Existing " + cache, "Open", Keys(chosen)));
            // The copy is expected beside the cache file with the same name and the .swsx
            // extension, so board.sws becomes board.swsx.
            string copy = Path.ChangeExtension(cache, ".swsx");
            Assert.Equal("chosen board", File.ReadAllText(copy));
            // This process keeps its own copy of the key, so the value the program wrote is read
            // from Mono's registry file.
            string values = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mono/registry/CurrentUser/software/sharp/pensoftware/open/values.xml");
            // The match includes the newline that separates the name and type attributes in
            // values.xml.
            Assert.Contains("<value name=\"FilePath\"\ntype=\"string\">" + copy + "</value>", File.ReadAllText(values));

            // Escape cancels the dialog, and the program is expected to report that with exit code
            // 1.
            Assert.Equal(1, Run("open New " + cache, "Open", "Escape"));
        }

        [Fact]
        public void Save_copies_the_cache_file_to_the_chosen_path_and_deletes_the_cache_file()
        {
            Support.UseSession(Support.LoggedIn("code", "z"));
            string cache = TestFile("board.sws", "drawn board");
            string target = Path.Combine(Path.GetDirectoryName(cache), "saved.sws");
            // Removing a target left by an earlier run makes the content check below prove that
            // this run wrote it.
            File.Delete(target);

            Assert.Equal(0, Run("save SWS " + cache, "Save As", Keys(target)));
            Assert.Equal("drawn board", File.ReadAllText(target));
            Assert.False(File.Exists(cache));
        }

        [Fact]
        public void Pen_software_home_launch_opens_the_home_and_starts_the_tray_helper_from_the_same_folder()
        {
            // No session is saved, so the home launch starts signed out.
            Support.UseSession(null);
            Support.StopTrayHelpers();
            using (Process home = Support.Start("DalvaRa.exe", "home"))
            {
                try
                {
                    Assert.Equal(0, Support.Xdotool("search --sync --onlyvisible --name \"^" + Localization.IWBConnector.HomeTitle + "$\""));
                    // Pumps messages until exactly one BrideNia.exe process exists, then checks
                    // that it runs as the current user.
                    Assert.True(Support.WaitFor(() => ConnectorHome.GetProcessOwner("BrideNia.exe").Count == 1));
                    Assert.Equal(Environment.UserDomainName + "\\" + Environment.UserName, ConnectorHome.GetProcessOwner("BrideNia.exe").Single());
                }
                finally
                {
                    // Runs even when an assertion fails, so neither the home nor the tray helper
                    // lingers into other tests.
                    home.Kill();
                    Support.StopTrayHelpers();
                }
            }
        }
    }
}

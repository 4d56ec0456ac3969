/*
 * Runs UpdateRunner end to end against a local HTTP update server that is started once for the
 * test class, with each test in a fresh folder made current for the process. Run drives the update
 * window from a WinForms timer: each tick reads the window's log and passes the window to the next
 * step until that step returns true. Tests therefore script button clicks as a queue of steps, and
 * When holds a click back until a text appears in the log. Tests then check the log, the recorded
 * button texts and the files left in the folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace RentaZo.UpdateRunner.Tests
{
    // Serves the update server's stand-in (stubs/updateserver) on the port of the UpdatePath setting
    public class UpdateServer : IDisposable
    {
        /// <summary>
        /// Killed in Dispose, which xUnit calls once after the last test of the class because the
        /// server is a class fixture.
        /// </summary>
        private Process server;

        public UpdateServer()
        {
            Uri path = new Uri(ConfigurationManager.AppSettings["UpdatePath"]);
            ProcessStartInfo info = new ProcessStartInfo("python3", "-m http.server " + path.Port + " --bind 127.0.0.1 --directory updateserver");
            // The updateserver directory resolves against the test output folder, not the per-test
            // folder that tests make current.
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            info.UseShellExecute = false;
            // Error output is read asynchronously so the server's request log cannot fill the pipe
            // and stall the server.
            info.RedirectStandardError = true;
            server = Process.Start(info);
            server.BeginErrorReadLine();
            // Polls up to 100 times, 100 ms apart (about 10 seconds), until a known file is
            // served, so tests don't start before the server listens.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new WebClient().DownloadString(path + "1.0.1/UpdateConfig.xml");
                    return;
                }
                catch (WebException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            server.Kill();
        }
    }

    // Each test runs the program in its own folder, which holds the AUClient stand-in and ClientUpdateStatus.xml at 1.0.0
    public class UpdateRunnerTests : IClassFixture<UpdateServer>, IDisposable
    {
        /// <summary>
        /// A random folder under the temp path; the program runs in its app subfolder, so root is a
        /// parent folder that tests can also write to.
        /// </summary>
        private string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Text of the window's rtbLog control as of the latest timer tick; it stays empty when no
        /// window opened.
        /// </summary>
        private string log = "";
        /// <summary>
        /// Button texts at click time, so one button that reads differently in each state is
        /// recorded under each label.
        /// </summary>
        private List<string> clicked = new List<string>();

        public UpdateRunnerTests(UpdateServer server)
        {
            Directory.CreateDirectory(Path.Combine(root, "app"));
            // Relative paths such as AUClient.exe and ClientUpdateStatus.xml resolve here; the
            // current directory is process-wide state.
            Environment.CurrentDirectory = Path.Combine(root, "app");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AUClient.exe"), "AUClient.exe");
            // The client gets the test's own config file, so it reads the same UpdatePath as the
            // server fixture.
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, "AUClient.exe.config");
            File.WriteAllText("ClientUpdateStatus.xml", "<ClientUpdateStatus><ApplicationVersion>1.0.0</ApplicationVersion></ClientUpdateStatus>");
        }

        public void Dispose()
        {
            // Leaves the folder first, because Windows won't delete a directory that is current
            // for a running process.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(root, true);
        }

        // Starts the program as Program.Main does; every 50 ms the open window goes to the current step until it says it is done.
        // Returns whether a window opened; fails when the window is still open after a minute.
        private bool Run(string args, params Func<Form, bool>[] steps)
        {
            bool shown = false;
            bool timedOut = false;
            int next = 0;
            Stopwatch watch = Stopwatch.StartNew();
            // A WinForms timer ticks through this thread's message loop, so steps run only while
            // Update is pumping messages.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                if (Application.OpenForms.Count == 0)
                {
                    return;
                }
                // Only the first open form is driven.
                Form form = Application.OpenForms[0];
                shown = true;
                // The log is read before the step runs, so When tests the text as of this tick.
                log = form.Controls["rtbLog"].Text;
                // After 60 s the window is closed so that Update can return and the assert below
                // fails the test instead of hanging.
                if (watch.Elapsed.TotalSeconds > 60)
                {
                    timedOut = true;
                    form.Close();
                }
                else if (next < steps.Length && steps[next](form))
                {
                    // A step that returns false is retried on the next tick; once all steps have
                    // run, ticks only refresh the log.
                    next++;
                }
            };
            timer.Start();
            // Splitting on spaces gives the arguments, e.g. "en 1.0.0" becomes ["en", "1.0.0"];
            // Run waits here until Update returns.
            new UpdateRunner(args.Split(' ')).Update();
            timer.Dispose();
            Assert.False(timedOut, "the window was still open after a minute");
            return shown;
        }

        private Func<Form, bool> Click(string button)
        {
            return delegate(Form form)
            {
                // The text is recorded before the click, which may change it.
                clicked.Add(form.Controls[button].Text);
                ((Button)form.Controls[button]).PerformClick();
                return true;
            };
        }

        private Func<Form, bool> When(string logged, string button)
        {
            return delegate(Form form)
            {
                // && short-circuits, so the button is clicked only once the text is logged; until
                // then the step returns false and is retried.
                return log.Contains(logged) && Click(button)(form);
            };
        }

        [Fact]
        public void NoNewerBuildOpensNoWindow()
        {
            // Starting from 1.0.2, the server offers no newer build, so no window may open.
            Assert.False(Run("en 1.0.2"));
        }

        [Fact]
        public void ListsEachBuildFoundWithItsSize()
        {
            // The step closes the window on the first tick; the log was already read on that same
            // tick.
            Assert.True(Run("en 1.0.0", delegate(Form form) { form.Close(); return true; }));
            Assert.StartsWith("Searching for updates...\n\nUpdate found: version 1.0.1, 93 bytes\nUpdate found: version 1.0.2, 299 bytes\n", log);
        }

        [Fact]
        public void HungarianWindowTextsComeFromTheHungarianTable()
        {
            string title = null;
            Run("hu 1.0.0", delegate(Form form) { title = form.Text; form.Close(); return true; });
            Assert.Equal("RentaZo automatikus frissítés", title);
            Assert.StartsWith("Frissítések keresése...", log);
        }

        [Fact]
        public void RemindMeLaterClosesTheWindowAndInstallsNothing()
        {
            // Before an install, btnClose reads "Remind me later", and clicking it must leave the
            // version at 1.0.0.
            Run("en 1.0.0", Click("btnClose"));
            Assert.Equal(new string[] { "Remind me later" }, clicked);
            Assert.Contains(">1.0.0<", File.ReadAllText("ClientUpdateStatus.xml"));
            Assert.False(File.Exists("notes-1.0.1.txt"));
        }

        [Fact]
        public void InstallsEachBuildInOrder()
        {
            // This file sits in root, outside the app folder; the served .dif names it, and it
            // must survive the install.
            File.WriteAllText(Path.Combine(root, "kept.txt"), "named by the .dif outside the folder");
            // btnClose is clicked only after the final "Current version" line is logged, when its
            // text is "Close".
            Run("en 1.0.0", Click("btnUpdate"), When("Current version", "btnClose"));
            Assert.Equal(new string[] { "Install updates", "Close" }, clicked);
            Assert.Matches("(?s)Updating to version 1.0.1.*Updating to version 1.0.2.*The updates are installed.\n\nCurrent version: 1.0.2", log);
            Assert.Contains(">1.0.2<", File.ReadAllText("ClientUpdateStatus.xml"));
            Assert.True(File.Exists("notes-1.0.1.txt") && File.Exists("notes-1.0.2.txt"));
            Assert.False(File.Exists("old.txt") || File.Exists("1.0.2.dif"));
            Assert.True(File.Exists(Path.Combine(root, "kept.txt")));
            // The served 1.0.2 client must have replaced the folder's AUClient.exe, not stayed in
            // Temp.
            Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updateserver", "1.0.2", "AUClient.exe")), File.ReadAllText("AUClient.exe"));
            Assert.False(File.Exists("dummy.exe"));
        }

        [Fact]
        public void CloseOnFinishClosesTheWindowAfterTheInstall()
        {
            // The checkbox is set on the first tick, before the install starts; no Close click
            // follows, so the window has to close itself within the minute.
            Run("en 1.0.0", delegate(Form form) { ((CheckBox)form.Controls["cbCloseOnFinish"]).Checked = true; return true; }, Click("btnUpdate"));
            Assert.Contains(">1.0.2<", File.ReadAllText("ClientUpdateStatus.xml"));
        }

        // Without a client, when the version does not move on before the last update (no ClientUpdateStatus.xml for the client to read),
        // or when a .dif names an unknown folder type after the client installed 1.0.1
        [Theory]
        [InlineData("AUClient.exe", null, "1.0.0")]
        [InlineData("ClientUpdateStatus.xml", null, "1.0.0")]
        [InlineData("unknown.dif", "<files><filedir type=\"Unknown\"><file name=\"a.txt\" path=\"\"/></filedir></files>", "1.0.1")]
        public void FailedInstallLogsTheErrorAndTheCurrentVersion(string file, string content, string version)
        {
            // A null content deletes the named file; otherwise the file is written into the app
            // folder.
            if (content == null)
            {
                File.Delete(file);
            }
            else
            {
                File.WriteAllText(file, content);
            }
            Run("en 1.0.0", Click("btnUpdate"), When("Current version", "btnClose"));
            Assert.Equal(new string[] { "Install updates", "Close" }, clicked);
            Assert.Contains("An error occurred during the update.\n\nCurrent version: " + version, log);
        }

        [Fact]
        public void CancelStopsTheInstall()
        {
            // While 1.0.1 installs, btnClose reads "Cancel"; clicking it must stop the install
            // before 1.0.2 is recorded.
            Run("en 1.0.0", Click("btnUpdate"), When("Updating to version 1.0.1", "btnClose"), When("Current version", "btnClose"));
            Assert.Equal(new string[] { "Install updates", "Cancel", "Close" }, clicked);
            Assert.Contains("The update was cancelled.", log);
            Assert.DoesNotContain(">1.0.2<", File.ReadAllText("ClientUpdateStatus.xml"));
        }
    }
}

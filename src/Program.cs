/*
 * Runs the setup program and chooses a mode from the command-line flags: a self-test, a payload
 * extraction check, or the setup window. A per-user named mutex stops a second window from opening
 * and is released after the window closes. An uninstall with no target copies the executable to
 * the temp folder, starts that copy with the install folder as its target, and exits. Any
 * exception is written to a log file in the temp folder and returns exit code 1.
 */
using System;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Web.Script.Serialization;

namespace RenriMex
{
    internal static class Program
    {
        /// <summary>
        /// Created already owned in Main and held for the whole run, so later instances see it as
        /// taken.
        /// </summary>
        private static Mutex installMutex;

        [STAThread]
        private static int Main(string[] args)
        {
            try
            {
                if (args.Length == 2 && args[0] == "--self-test") { Tests.Run(args[1]); return 0; }
                if (args.Length == 2 && args[0] == "--verify-payload")
                {
                    // The progress callback does nothing; an extraction failure goes to the catch
                    // block and returns 1.
                    using (Stream p = Payload()) Engine.Extract(p, args[1], delegate(int v, string m) {}, null);
                    return 0;
                }
                Application.EnableVisualStyles(); Application.SetCompatibleTextRenderingDefault(false);
                // created is false when this user's mutex already exists, meaning another instance
                // owns it.
                bool created; installMutex = new Mutex(true, "Local\\RalroNia-Setup-" + Environment.UserName, out created);
                if (!created) { MessageBox.Show(Appearance.T("RalroNia Setup is already open."), "RalroNia"); installMutex.Dispose(); return 1; }
                bool uninstall = Array.Exists(args, delegate(string a) { return a == "--uninstall"; }); string target = Engine.RememberedTarget();
                if (uninstall)
                {
                    // Without --target, the default is this executable's folder with any trailing
                    // backslash removed, so "C:\App\" becomes "C:\App".
                    int i = Array.IndexOf(args, "--target"); target = i >= 0 && i + 1 < args.Length ? Path.GetFullPath(args[i + 1]) : AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                    if (i < 0)
                    {
                        string copy = Path.Combine(Path.GetTempPath(), "RalroNia-Uninstall-" + Guid.NewGuid().ToString("N") + ".exe");
                        File.Copy(Application.ExecutablePath, copy);
                        // Released before the copy starts, so the copy can take the mutex itself
                        // and pass the check.
                        installMutex.ReleaseMutex();
                        installMutex.Dispose();
                        // Because the copy gets --target, it skips this branch and opens the form
                        // instead of copying again.
                        Process.Start(new ProcessStartInfo(copy, "--uninstall --target \"" + target + "\"") { UseShellExecute = true, WorkingDirectory = Path.GetTempPath() });
                        return 0;
                    }
                }
                Application.Run(new SetupForm(uninstall, target, Array.Exists(args, delegate(string a) { return a == "--preview"; }), Array.Exists(args, delegate(string a) { return a == "--manage-connectors"; })));
                installMutex.ReleaseMutex();
                installMutex.Dispose(); return 0;
            }
            catch (Exception ex)
            {
                string log = Path.Combine(Path.GetTempPath(), "RalroNia-Setup-error.txt"); File.WriteAllText(log, ex.ToString());
                // Self-test and verify modes skip the dialog and report failure only through the
                // log and exit code.
                if (!Array.Exists(args, delegate(string x) { return x.StartsWith("--self-test") || x == "--verify-payload"; })) MessageBox.Show(Appearance.T(ex.Message) + "\n\n" + Appearance.T("Details: ") + log, "RalroNia", MessageBoxButtons.OK, MessageBoxIcon.Error); return 1;
            }
        }

        internal static Stream Payload()
        {
            Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("RalroNia.Payload");
            // Callers get either a non-null stream or this exception.
            if (s == null) throw new InvalidOperationException("This file does not contain the installation package.");
            return s;
        }
    }
}

/*
 * Installs, updates and removes a desktop application and its companion extension folder for the
 * current user. Install extracts a hash-checked zip into a staging folder beside the target and
 * moves the live folders aside to `.previous-<id>` names. It then moves the staged folders into
 * place and, in system mode, adds shortcuts and an uninstall entry; any exception moves everything
 * back. Ownership is tracked by a marker file that lists installed files, so removal deletes only
 * listed files and then any folders left empty. Uninstall follows the same order: move aside, run
 * the commit steps, then delete the backups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using Microsoft.Win32;

namespace RenriMex {
    internal static class Engine {
        /// <summary>
        /// Uninstall key under the current user: RememberedTarget reads its InstallLocation,
        /// Register writes it and Uninstall deletes the whole key.
        /// </summary>
        internal static string RegPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\RalroNia";
        internal static readonly string DefaultTarget = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "RalroNia");
        internal static readonly string DefaultConnector = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Adobe", "CEP", "extensions", "com.ralronia.connector");
        internal static string StartShortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "RalroNia.lnk");
        internal static string DesktopShortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "RalroNia.lnk");
        /// <summary>
        /// Marker file name: its first line must equal Product, and every later line is a path
        /// relative to the folder holding it.
        /// </summary>
        internal const string Marker = ".ralronia-install-files";
        internal const string Product = "RalroNia installation v1";
        /// <summary>
        /// Falls back to DefaultTarget when the key or value is missing, blank, or rejected by
        /// NormalizeTarget with an IOException.
        /// </summary>
        internal static string RememberedTarget() {
            using (var key = Registry.CurrentUser.OpenSubKey(RegPath)) {
                var location = key == null ? null : key.GetValue("InstallLocation") as string;
                if (!String.IsNullOrWhiteSpace(location)) { try { return NormalizeTarget(location); } catch (IOException) { } }
            }
            return DefaultTarget;
        }
        internal static string NormalizeTarget(string path) {
            // Only drive-letter absolute paths pass: "D:\Apps\X" is accepted, while "C:relative",
            // "C:" and UNC paths such as "\\server\share" are rejected.
            if (String.IsNullOrWhiteSpace(path) || path.Trim().Length < 3 || path.Trim()[1] != ':' || (path.Trim()[2] != '\\' && path.Trim()[2] != '/') || !Char.IsLetter(path.Trim()[0])) throw new IOException("Choose an absolute local installation folder.");
            string full; try { full = Path.GetFullPath(path.Trim()).TrimEnd('\\', '/'); } catch (Exception exception) { throw new IOException("Invalid installation folder.", exception); }
            // GetFullPath("C:\") trimmed of separators leaves "C:", length 2, so drive roots fail
            // here along with existing files.
            if (full.Length <= 3 || File.Exists(full)) throw new IOException("Choose a folder, not a file or drive root.");
            // Skips the "X:\" prefix so each remaining folder name can be checked on its own.
            var segments = full.Substring(3).Split('\\', '/');
            foreach (var segment in segments) {
                // Only the part before the first dot is compared with reserved device names, so
                // "nul.txt" and "com1.log" are rejected, while "COM0" is allowed because the digit
                // must be 1 to 9.
                var name = segment.Split('.')[0].ToUpperInvariant();
                if (segment.Length == 0 || segment.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || segment.EndsWith(".") || segment.EndsWith(" ") ||
                    new[] { "CON", "PRN", "AUX", "NUL" }.Contains(name) ||
                    (name.Length == 4 && (name.StartsWith("COM") || name.StartsWith("LPT")) && name[3] >= '1' && name[3] <= '9')) throw new IOException("Invalid installation folder.");
            }
            CheckLinks(full);
            return full;
        }
        /// <summary>
        /// Walks up to the nearest existing ancestor and proves it is writable. For "D:\A\B\C"
        /// where only "D:\A" exists, the probe file is created in "D:\A"; if not even the drive
        /// root exists, GetDirectoryName returns null.
        /// </summary>
        internal static string ValidateTarget(string path) {
            var full = NormalizeTarget(path);
            var probe = full;
            while (!Directory.Exists(probe)) { probe = Path.GetDirectoryName(probe); if (probe == null) throw new IOException("The destination drive is unavailable."); }
            var test = Path.Combine(probe, ".ralronia-write-test-" + Guid.NewGuid().ToString("N"));
            // CreateNew with a random name means the probe can never overwrite an existing file.
            try { using (var x = new FileStream(test, FileMode.CreateNew, FileAccess.Write)) x.WriteByte(0); File.Delete(test); } catch (Exception exception) { throw new IOException("The installation folder is not writable. Choose another folder.", exception); }
            return full;
        }
        /// <summary>
        /// Resolves a package-relative path under root and rejects anything that leaves it. A colon
        /// rejects drive-relative forms, and after ".." is resolved the result must start with root
        /// plus a separator. With root "C:\r", "a/../../x" becomes "C:\x" and fails, and "."
        /// resolves to root itself and also fails.
        /// </summary>
        internal static string Under(string root, string relative) {
            if (String.IsNullOrWhiteSpace(relative) || Path.IsPathRooted(relative) || relative.Contains(":")) throw new IOException("Unsafe package path.");
            root = Path.GetFullPath(root).TrimEnd('\\', '/');
            var full = Path.GetFullPath(Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar)));
            if (!full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) throw new IOException("Package path escapes its destination.");
            CheckLinks(full);
            return full;
        }
        /// <summary>
        /// Walks from the path up to the drive root and throws on any existing component marked as
        /// a reparse point. Components that do not exist yet are skipped, so it can run before
        /// folders are created.
        /// </summary>
        internal static void CheckLinks(string path) {
            for (var item = Path.GetFullPath(path); item != null; item = Path.GetDirectoryName(item))
                if (File.Exists(item) || Directory.Exists(item)) if ((File.GetAttributes(item) & FileAttributes.ReparsePoint) != 0) throw new IOException("Installation through symbolic links or junctions is not supported.");
        }
        /// <summary>
        /// Lowercase hex SHA-256, always 64 characters, which matches the hash length Extract
        /// requires in the manifest.
        /// </summary>
        internal static string Hash(string file) { using (var sha = SHA256.Create()) using (var stream = File.OpenRead(file)) return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "").ToLowerInvariant(); }
        /// <summary>
        /// Needs root missing or empty and a hashes.txt entry whose lines are "&lt;64-char
        /// hash&gt;\t&lt;relative path&gt;". Every other entry must be listed exactly once, and
        /// every listed path must appear. Progress runs from 0 to 65, and checkpoint may throw to
        /// abort between entries or chunks.
        /// </summary>
        internal static void Extract(Stream source, string root, Action<int, string> progress, Action checkpoint = null) {
            if (Directory.Exists(root) && Directory.EnumerateFileSystemEntries(root).Any()) throw new IOException("The extraction folder must be empty.");
            CheckLinks(root);
            Directory.CreateDirectory(root);
            using (var archive = new ZipArchive(source, ZipArchiveMode.Read, true)) {
                var manifest = archive.GetEntry("hashes.txt"); if (manifest == null) throw new IOException("Package manifest is missing.");
                var expected = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // Every manifest path is checked with Under before anything is written. A blank
                // line or a path repeated in any letter case makes the manifest invalid.
                using (var reader = new StreamReader(manifest.Open())) { string line; while ((line = reader.ReadLine()) != null) { var tab = line.Split('\t'); if (tab.Length != 2 || tab[0].Length != 64 || expected.ContainsKey(tab[1])) throw new IOException("Invalid package manifest."); Under(root, tab[1]); expected.Add(tab[1], tab[0]); } }
                var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // Uncompressed bytes of all payload entries, used as the denominator for progress.
                var total = archive.Entries.Where(x => x.FullName != "hashes.txt").Sum(x => x.Length); long done = 0;
                foreach (var entry in archive.Entries) {
                    if (checkpoint != null) checkpoint();
                    if (entry.FullName == "hashes.txt") continue;
                    // The seen set rejects a path that appears twice in the zip even though the
                    // manifest lists it once.
                    string hash; if (!expected.TryGetValue(entry.FullName, out hash) || !seen.Add(entry.FullName)) throw new IOException("Unexpected package entry.");
                    var target = Under(root, entry.FullName); Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // CreateNew makes a second entry that maps to an existing file fail instead of
                    // overwriting it. The checkpoint runs once per 64 KB chunk so a caller can
                    // stop inside a large file.
                    using (var input = entry.Open()) using (var output = new FileStream(target, FileMode.CreateNew)) { var buffer = new byte[65536]; int count; while ((count = input.Read(buffer, 0, buffer.Length)) > 0) { if (checkpoint != null) checkpoint(); output.Write(buffer, 0, count); } }
                    // The file is hashed from disk after writing, so the check covers what was
                    // actually stored.
                    if (!String.Equals(Hash(target), hash, StringComparison.OrdinalIgnoreCase)) throw new IOException("The installation package is damaged: " + entry.FullName);
                    // With 200 MB in total and 100 MB done, this reports 100*65/200 = 32. Math.Max
                    // avoids division by zero when every entry is empty.
                    done += entry.Length; progress((int)(done * 65 / Math.Max(total, 1)), "Unpacking and verifying files");
                }
                // Fewer seen than expected means the manifest lists files the zip does not
                // contain.
                if (seen.Count != expected.Count) throw new IOException("Package files are missing.");
            }
        }
        /// <summary>
        /// Rewrites the marker with every file currently under root except the marker itself, each
        /// validated with Under. Anything written before Mark is therefore owned and will be
        /// removed by RemoveOwned.
        /// </summary>
        internal static void Mark(string root) { CheckLinks(root); var items = Directory.GetFiles(root, "*", SearchOption.AllDirectories).Where(x => !String.Equals(x, Path.Combine(root, Marker), StringComparison.OrdinalIgnoreCase)).Select(x => x.Substring(root.TrimEnd('\\').Length + 1)).ToArray(); foreach (var relative in items) Under(root, relative); File.WriteAllLines(Path.Combine(root, Marker), new[] { Product }.Concat(items)); }
        /// <summary>
        /// Only the first line is checked; the file list itself is not compared with the folder
        /// contents.
        /// </summary>
        internal static bool Owned(string root) { var marker = Path.Combine(root, Marker); return File.Exists(marker) && File.ReadLines(marker).FirstOrDefault() == Product; }
        /// <summary>
        /// Deletes only listed files that still exist, then the marker, then empty folders.
        /// Unlisted files stay, and so do the folders that contain them.
        /// </summary>
        internal static void RemoveOwned(string root) {
            CheckLinks(root); if (!Owned(root)) throw new IOException("This folder is not a RalroNia installation: " + root);
            // ToArray validates every listed path before the first delete, so a bad line aborts
            // with nothing removed.
            foreach (var path in File.ReadAllLines(Path.Combine(root, Marker)).Skip(1).Select(x => Under(root, x)).ToArray()) if (File.Exists(path)) File.Delete(path);
            File.Delete(Path.Combine(root, Marker)); RemoveEmpty(root);
        }
        /// <summary>
        /// Post-order: children are emptied first, so a chain of empty folders disappears, and root
        /// itself is deleted if nothing is left.
        /// </summary>
        static void RemoveEmpty(string root) { CheckLinks(root); foreach (var dir in Directory.GetDirectories(root)) RemoveEmpty(dir); if (!Directory.EnumerateFileSystemEntries(root).Any()) Directory.Delete(root); }
        /// <summary>
        /// Accepts only a folder directly inside parent whose name carries the staging prefix.
        /// Marking it first makes everything inside owned, so RemoveOwned clears it entirely.
        /// </summary>
        internal static void RemoveScratch(string root, string parent) { var path = Under(parent, Path.GetFileName(root)); if (!String.Equals(path, Path.GetFullPath(root), StringComparison.OrdinalIgnoreCase) || !Path.GetFileName(root).StartsWith(".ralronia-stage-")) throw new IOException("Unsafe temporary folder."); if (Directory.Exists(root)) { Mark(root); RemoveOwned(root); } }
        internal static bool WebViewPresent() {
            var guid = @"Software\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"; Version runtime;
            foreach (var hive in new[] { RegistryHive.CurrentUser, RegistryHive.LocalMachine }) foreach (var view in new[] { RegistryView.Registry32, RegistryView.Registry64 }) using (var root = RegistryKey.OpenBaseKey(hive, view)) using (var key = root.OpenSubKey(guid)) if (key != null && Version.TryParse(key.GetValue("pv", "").ToString(), out runtime) && runtime > new Version(0, 0, 0, 0)) return true;
            return false;
        }
        /// <summary>
        /// Throws if a process with either name is running; the check is repeated just before the
        /// folders are swapped.
        /// </summary>
        internal static void EnsureClosed() { if (Process.GetProcessesByName("RalroNia").Length > 0 || Process.GetProcessesByName("Adobe Premiere Pro").Length > 0) throw new IOException("Save your project and close Premiere Pro and RalroNia, then try again."); }
        internal static void Requirements(string target) {
            if (!Environment.Is64BitOperatingSystem || Environment.OSVersion.Version.Major < 10) throw new IOException("RalroNia requires Windows 10 or 11 (64-bit).");
            // A missing key or a Release value below 528040 fails the check.
            using (var dotnet = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full")) if (dotnet == null || Convert.ToInt32(dotnet.GetValue("Release", 0)) < 528040) throw new IOException("Update Windows before installing RalroNia. Microsoft .NET Framework 4.8 or newer is required.");
            // The 2 GiB check applies to the drive holding the target.
            if (new DriveInfo(Path.GetPathRoot(target)).AvailableFreeSpace < 2L * 1024 * 1024 * 1024) throw new IOException("At least 2 GB of free disk space is required for installation.");
        }
        /// <summary>
        /// Folders "Adobe Premiere Pro 2023" and "Adobe Premiere Pro 2024" yield "2023 / 2024".
        /// With no matching folder, or no parent folder, it returns the requirement text instead.
        /// </summary>
        internal static string PremiereInfo() { var adobe = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Adobe"); if (!Directory.Exists(adobe)) return "Premiere Pro 2022 or newer required"; var item = Directory.GetDirectories(adobe, "Adobe Premiere Pro *").Select(Path.GetFileName).ToArray(); return item.Length > 0 ? String.Join(" / ", item).Replace("Adobe Premiere Pro ", "") : "Premiere Pro 2022 or newer required"; }
        /// <summary>
        /// With system false, validation, requirements, process checks, WebView2, shortcuts,
        /// registry and shell restore are skipped. An exception from any callback, including
        /// checkpoint, triggers the rollback in the catch block.
        /// </summary>
        internal static void Install(Stream payload, string target, string connector, bool desktop, Action<int, string> progress, bool system, Action afterAppSwap = null, Action afterConnectorSwap = null, bool installSharedConnector = true, Action checkpoint = null, Action beforeCommit = null) {
            target = Path.GetFullPath(target); connector = Path.GetFullPath(connector); CheckLinks(target); CheckLinks(connector);
            if (system) { target = ValidateTarget(target); Requirements(target); EnsureClosed();
                var previous = RememberedTarget();
                // Refuses to install to a new location while an owned installation still exists at
                // the registered one.
                if (!String.Equals(previous, target, StringComparison.OrdinalIgnoreCase) && Owned(previous)) throw new IOException("Update in the existing folder, or uninstall RalroNia before changing its location.");
            }
            // A non-empty target without a valid marker is refused, so foreign files are never
            // moved aside and adopted.
            if (Directory.Exists(target) && Directory.EnumerateFileSystemEntries(target).Any() && !Owned(target)) throw new IOException("The destination contains files from another installation. Move them before installing RalroNia.");
            // An existing connector folder is accepted if it is owned or its manifest names the
            // expected bundle id.
            if (installSharedConnector && Directory.Exists(connector) && !Owned(connector)) {
                var manifest = Path.Combine(connector, "CSXS", "manifest.xml");
                if (!File.Exists(manifest) || !File.ReadAllText(manifest).Contains("ExtensionBundleId=\"com.ralronia.connector\"")) throw new IOException("An unrecognized connector occupies the installation folder.");
            }
            // Staging sits beside the target so the later Directory.Move calls stay on one volume;
            // Directory.Move cannot cross volumes.
            var parent = Path.GetDirectoryName(target); var id = Guid.NewGuid().ToString("N"); Directory.CreateDirectory(parent);
            var staging = Path.Combine(parent, ".ralronia-stage-" + id);
            var oldApp = target + ".previous-" + id; var oldConnector = connector + ".previous-" + id;
            // The flags record which moves have completed so the catch block reverses only those.
            bool hadApp = false, hadConnector = false, appSwapped = false, connectorSwapped = false; var preservedFiles = new List<string>(); var shell = system ? new ShellState() : null;
            try {
                if (checkpoint != null) checkpoint();
                Extract(payload, staging, progress, checkpoint);
                var app = Path.Combine(staging, "app"); var embeddedConnector = Path.Combine(staging, "connector"); if (!File.Exists(Path.Combine(app, "RalroNia.exe")) || !File.Exists(Path.Combine(app, "Uninstall.exe"))) throw new IOException("The desktop application is missing.");
                // The copied connector must already carry its own marker, because rollback and
                // later updates remove it through RemoveOwned.
                var bundledConnector = Path.Combine(app, "_internal", "connector-signed"); if (installSharedConnector) { CopyTree(bundledConnector, embeddedConnector); if (!Owned(embeddedConnector)) throw new IOException("The signed connector is missing its installation file list. Rebuild the package."); }
                // Mark runs after WriteVersion so anything written into app is listed. User files
                // are only carried over when updating an owned installation, and the returned list
                // drives both rollback and final cleanup.
                Maintenance.WriteVersion(app); Mark(app); if (Owned(target)) preservedFiles = Maintenance.PreserveUserFiles(target, app, checkpoint);
                // Waits up to 600000 ms, 10 minutes, then re-reads the registry. The exit code
                // appears only in the error message.
                if (system && !WebViewPresent()) { progress(68, "Installing Microsoft Edge WebView2 Runtime"); var webView = Process.Start(new ProcessStartInfo(Path.Combine(staging, "runtime", "WebView2.exe"), "/silent /install") { UseShellExecute = false, CreateNoWindow = true }); if (!webView.WaitForExit(600000)) throw new IOException("WebView2 installation is still running. Wait for it to finish, then try again."); if (!WebViewPresent()) throw new IOException("WebView2 could not be installed (code " + webView.ExitCode + "). Restart Windows and try again."); }
                if (system) EnsureClosed();
                if (checkpoint != null) checkpoint();
                progress(85, "Installing RalroNia and the Premiere connector");
                // Swap order: the live folder moves aside before the staged one moves in, so at
                // each point exactly one copy sits at the target path.
                if (Directory.Exists(target)) { Directory.Move(target, oldApp); hadApp = true; }
                Directory.Move(app, target); appSwapped = true;
                if (afterAppSwap != null) afterAppSwap();
                if (installSharedConnector) { Directory.CreateDirectory(Path.GetDirectoryName(connector)); if (Directory.Exists(connector)) { Directory.Move(connector, oldConnector); hadConnector = true; } Directory.Move(embeddedConnector, connector); connectorSwapped = true; if (afterConnectorSwap != null) afterConnectorSwap(); }
                if (system) { progress(94, "Adding shortcuts and uninstall support"); Register(target, desktop); }
                if (checkpoint != null) checkpoint();
                if (beforeCommit != null) beforeCommit();
                if (checkpoint != null) checkpoint();
            } catch (Exception exception) {
                var failures = new List<Exception>();
                if (shell != null) { try { shell.Restore(); } catch (Exception inner) { failures.Add(inner); } }
                // The new connector is removed through its marker before the old one moves back,
                // because Directory.Move fails if the destination still exists.
                try { if (connectorSwapped) RemoveOwned(connector); if (hadConnector) Directory.Move(oldConnector, connector); } catch (Exception inner) { failures.Add(inner); }
                try { if (appSwapped) { Maintenance.RemovePreserved(target, oldApp, preservedFiles); RemoveOwned(target); } if (hadApp) Directory.Move(oldApp, target); } catch (Exception inner) { failures.Add(inner); }
                if (failures.Count > 0) throw new AggregateException("Setup failed and could not restore every file. Previous files are preserved in .previous folders next to the installation.", new[] { exception }.Concat(failures));
                throw;
            } finally { try { RemoveScratch(staging, parent); } catch { } }
            // Runs only after commit. Backup removal is best effort, so a failure leaves a
            // .previous folder but the new installation stays.
            if (hadApp && Owned(oldApp)) { try { Maintenance.RemovePreserved(oldApp, target, preservedFiles); RemoveOwned(oldApp); } catch { } }
            if (hadConnector && Owned(oldConnector)) { try { RemoveOwned(oldConnector); } catch { } }
            progress(100, "RalroNia is installed");
        }
        /// <summary>
        /// File.Copy without overwrite makes an existing destination file throw rather than be
        /// replaced.
        /// </summary>
        internal static void CopyTree(string source, string dest) {
            CheckLinks(source); Directory.CreateDirectory(dest);
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) { var relative = file.Substring(source.TrimEnd('\\').Length + 1); CheckLinks(file); var target = Under(dest, relative); Directory.CreateDirectory(Path.GetDirectoryName(target)); File.Copy(file, target); }
        }
        /// <summary>
        /// Uses the WScript.Shell COM object through late-bound dynamic calls to write the .lnk
        /// file.
        /// </summary>
        static void Shortcut(string path, string exe, string target) { Directory.CreateDirectory(Path.GetDirectoryName(path)); dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell")); dynamic link = shell.CreateShortcut(path); link.TargetPath = exe; link.WorkingDirectory = target; link.IconLocation = exe + ",0"; link.Description = "RalroNia"; link.Save(); }
        internal static void Register(string target, bool desktop) {
            var exe = Path.Combine(target, "RalroNia.exe"); Shortcut(StartShortcut, exe, target); if (desktop) Shortcut(DesktopShortcut, exe, target);
            // EstimatedSize is in KB: 300 MB of files gives 314572800 / 1024 = 307200.
            using (var key = Registry.CurrentUser.CreateSubKey(RegPath)) { key.SetValue("DisplayName", "RalroNia"); key.SetValue("DisplayVersion", Maintenance.IncomingVersion); key.SetValue("Publisher", "RalroNia"); key.SetValue("InstallLocation", target); key.SetValue("DisplayIcon", exe); key.SetValue("UninstallString", "\"" + Path.Combine(target, "Uninstall.exe") + "\" --uninstall"); key.SetValue("NoModify", 1); key.SetValue("NoRepair", 1); key.SetValue("EstimatedSize", (int)(Directory.GetFiles(target, "*", SearchOption.AllDirectories).Sum(x => new FileInfo(x).Length) / 1024)); }
        }
        /// <summary>
        /// Moves the installation aside, lets Maintenance copy user files back to the original
        /// path, and moves an owned connector aside. Registry and shortcut removal run last, so any
        /// earlier exception can still move everything back.
        /// </summary>
        internal static void Uninstall(string target, string connector, bool system, Action checkpoint = null, Action beforeCommit = null) {
            CheckLinks(target); CheckLinks(connector); if (!Owned(target)) throw new IOException("The selected folder is not a RalroNia installation.");
            // In system mode the normalized target must match the registered location exactly,
            // ignoring case.
            if (system) { if (!String.Equals(NormalizeTarget(target), RememberedTarget(), StringComparison.OrdinalIgnoreCase)) throw new IOException("The installation location could not be verified."); EnsureClosed(); }
            var old = target + ".previous-" + Guid.NewGuid().ToString("N"); var oldConnector = connector + ".previous-" + Guid.NewGuid().ToString("N"); var preservedFiles = new List<string>(); bool appSwapped = false, connectorSwapped = false; var shell = system ? new ShellState() : null;
            try {
                if (checkpoint != null) checkpoint();
                // The list from UserFiles is taken from the moved folder, and rollback and final
                // cleanup pass it to RemovePreserved.
                Directory.Move(target, old); appSwapped = true; preservedFiles = Maintenance.UserFiles(old); Maintenance.PreserveUserFiles(old, target, checkpoint);
                // A connector without a marker is left in place untouched.
                if (Owned(connector)) { Directory.Move(connector, oldConnector); connectorSwapped = true; }
                if (checkpoint != null) checkpoint();
                if (beforeCommit != null) beforeCommit();
                if (checkpoint != null) checkpoint();
                // The stored InstallLocation is compared with target as passed, not normalized. A
                // shortcut is deleted only when its TargetPath is this installation's executable,
                // and DeleteSubKeyTree with false does not throw if the key is gone.
                if (system) { using (var key = Registry.CurrentUser.OpenSubKey(RegPath)) if (key != null && !String.Equals(key.GetValue("InstallLocation", "").ToString(), target, StringComparison.OrdinalIgnoreCase)) throw new IOException("The installation location could not be verified."); Registry.CurrentUser.DeleteSubKeyTree(RegPath, false); foreach (var file in new[] { StartShortcut, DesktopShortcut }) if (File.Exists(file)) { dynamic scripting = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell")); dynamic link = scripting.CreateShortcut(file); if (String.Equals((string)link.TargetPath, Path.Combine(target, "RalroNia.exe"), StringComparison.OrdinalIgnoreCase)) File.Delete(file); } }
            } catch (Exception exception) {
                var failures = new List<Exception>();
                if (shell != null) { try { shell.Restore(); } catch (Exception inner) { failures.Add(inner); } }
                try { if (connectorSwapped) Directory.Move(oldConnector, connector); } catch (Exception inner) { failures.Add(inner); }
                // Files copied back into target are removed and empty folders cleared before the
                // old folder returns. Anything else left in target makes the move fail and is
                // reported in the aggregate.
                try { if (appSwapped) { Maintenance.RemovePreserved(target, old, preservedFiles); if (Directory.Exists(target)) RemoveEmpty(target); Directory.Move(old, target); } } catch (Exception inner) { failures.Add(inner); }
                if (failures.Count > 0) throw new AggregateException("Setup failed and could not restore every file. Previous files are preserved in .previous folders next to the installation.", new[] { exception }.Concat(failures));
                throw;
            }
            try { Maintenance.RemovePreserved(old, target, preservedFiles); RemoveOwned(old); } catch { /* The committed uninstall remains safe. */ }
            // The old connector is removed through its marker, so unlisted files in it remain.
            if (connectorSwapped) { try { RemoveOwned(oldConnector); } catch { } }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace RenriMex
{
    sealed class PremiereSelection : Panel
    {
        internal readonly PremiereVersion[] Versions;
        internal readonly SetupButton RemoveSelected;
        readonly CheckBox[] boxes;
        readonly Label[] statuses;
        readonly string[] states;
        readonly bool[] failures;
        readonly Label hint;
        internal PremiereVersion[] Selected
        {
            get { return Versions.Where((version, i) => boxes[i].Checked).ToArray(); }
        }
        internal PremiereSelection()
        {
            Size = new Size(744, 242);
            Versions = Enumerable.Range(22, 5).Select(Detect).ToArray();
            boxes = new CheckBox[Versions.Length];
            statuses = new Label[Versions.Length];
            states = new string[Versions.Length];
            failures = new bool[Versions.Length];
            Add(new Label(), "Choose your Premiere versions", 0, 0, 744, 28, 13, true);
            Add(new Label { Name = "muted" }, "The connector can be prepared before Premiere is installed.", 0, 30, 744, 24, 10, false);
            for (int i = 0; i < Versions.Length; i++)
            {
                int row = i, y = 62 + i * 30;
                boxes[i] = Add(new CheckBox { Checked = Versions[i].Folder != "", FlatStyle = FlatStyle.Flat }, "Premiere Pro " + Versions[i].Year, 0, y, 240, 28, 10, false);
                statuses[i] = Add(new Label { Name = "muted", TextAlign = ContentAlignment.MiddleLeft }, null, 250, y, 330, 28, 10, false);
                Add(new SetupButton { Quiet = true }, "Folder…", 600, y, 144, 28, 9, false).Click += delegate { Choose(row); };
                states[i] = Status(Versions[i]);
            }
            hint = Add(new Label { Visible = false }, "Check the result for each version. Open the log for details.", 0, 216, 470, 26, 9, false);
            RemoveSelected = Add(new SetupButton(), "Remove selected connectors", 484, 212, 260, 30, 9, false);
            Translate();
        }
        T Add<T>(T control, string text, int x, int y, int w, int h, float size, bool bold) where T : Control
        {
            control.Text = text;
            control.Tag = text;
            control.Bounds = new Rectangle(x, y, w, h);
            control.Font = new Font(Font.FontFamily, size, bold ? FontStyle.Bold : FontStyle.Regular);
            Controls.Add(control);
            return control;
        }
        static PremiereVersion Detect(int major)
        {
            PremiereVersion version = new PremiereVersion { Major = major };
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Adobe", "Adobe Premiere Pro " + version.Year);
            if (File.Exists(Path.Combine(folder, "Adobe Premiere Pro.exe"))) { version.Folder = folder; version.Version = ReadVersion(folder); }
            return version;
        }
        static string ReadVersion(string folder)
        {
            Version parsed;
            string text = FileVersionInfo.GetVersionInfo(Path.Combine(folder, "Adobe Premiere Pro.exe")).ProductVersion;
            return Version.TryParse((text ?? "").Trim(), out parsed) ? parsed.ToString() : "";
        }
        static string Status(PremiereVersion version)
        {
            return version.Folder == "" ? "Not detected" : version.Version == "" ? "Not verified" : "Detected";
        }
        void Choose(int row)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { Description = InstallerText.T("Choose the Premiere installation folder.") })
            {
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK) return;
                try { Locate(row, dialog.SelectedPath); }
                catch (IOException ex) { MessageBox.Show(FindForm(), InstallerText.T(ex.Message), "RalroNia"); }
            }
        }
        internal void Locate(int row, string folder)
        {
            if (!File.Exists(Path.Combine(folder, "Adobe Premiere Pro.exe"))) throw new IOException("The selected folder does not contain Adobe Premiere Pro.exe.");
            Version parsed;
            string version = ReadVersion(folder);
            if (Version.TryParse(version, out parsed) && (parsed.Major < 22 || parsed.Major > 26)) throw new IOException("This preview supports Premiere Pro 2022 through 2026 only.");
            if (parsed != null && parsed.Major != Versions[row].Major) throw new IOException("The selected folder belongs to a different Premiere version.");
            Versions[row].Folder = folder;
            Versions[row].Version = version;
            boxes[row].Checked = true;
            states[row] = Status(Versions[row]);
            failures[row] = false;
            Translate();
            RefreshText();
        }
        internal void SelectVersions(PremiereVersion[] versions)
        {
            for (int i = 0; i < Versions.Length; i++) boxes[i].Checked = versions.Any(x => x.Id == Versions[i].Id);
        }
        internal void Translate()
        {
            for (int i = 0; i < Versions.Length; i++) statuses[i].Text = InstallerText.T(states[i]);
        }
        internal void RefreshText()
        {
            for (int i = 0; i < Versions.Length; i++) statuses[i].ForeColor = Appearance.C(failures[i] ? "error" : "muted");
        }
        internal void ShowResults(List<Dictionary<string, object>> results)
        {
            foreach (Dictionary<string, object> result in results)
            {
                int row = Array.FindIndex(Versions, x => x.Year == Convert.ToInt32(result["premiere"]));
                if (row < 0) continue;
                states[row] = (string)result["result"];
                failures[row] = !(bool)result["success"];
            }
            hint.Visible = results.Any(x => !(bool)x["success"]);
            Translate();
            RefreshText();
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RenriMex {
public class WindowTests : IDisposable {
    /// <summary>
    /// Each instance gets its own temporary folder, and the starting directory is kept so Dispose
    /// can restore it.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "ralronia-window-" + Guid.NewGuid().ToString("N")), start = Environment.CurrentDirectory;
    public WindowTests() {
        // This is the only install folder created, so the premiere-page test expects just this
        // year to be preselected and marked "Not verified".
        string premiere = Path.Combine(folder, "Adobe", "Adobe Premiere Pro 2025"); Directory.CreateDirectory(premiere);
        File.WriteAllText(Path.Combine(premiere, "Adobe Premiere Pro.exe"), "stand-in with no version");
        Environment.CurrentDirectory = folder; Environment.SetEnvironmentVariable("RALRONIA_REDUCED_MOTION", "1");
    }
    /// <summary>
    /// The Appearance flags are static and would carry language and theme choices into later tests.
    /// </summary>
    public void Dispose() { Environment.CurrentDirectory = start; Appearance.Portuguese = Appearance.Spanish = Appearance.Light = false; Directory.Delete(folder, true); }

    /// <summary>
    /// DoEvents lets pending messages run so Visible reflects the shown page before anything is
    /// asserted.
    /// </summary>
    static SetupForm Open(bool preview, bool manageConnectors) { var form = new SetupForm(false, Engine.RememberedTarget(), preview, manageConnectors); form.Show(); Application.DoEvents(); return form; }
    static IEnumerable<Control> Children(Control parent) { return parent.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Children(x))); }
    /// <summary>
    /// Single throws unless exactly one control in the whole tree has this text.
    /// </summary>
    static T Find<T>(Control parent, string text) where T : Control { return Children(parent).OfType<T>().Single(x => x.Text == text); }
    static SetupButton Action(SetupForm form) { return form.Controls.OfType<SetupButton>().Single(x => x.Primary); }
    /// <summary>
    /// Combos are told apart only by item count: two for appearance, three for language.
    /// </summary>
    static ThemeComboBox Combo(SetupForm form, int items) { return Children(form).OfType<ThemeComboBox>().First(x => x.Items.Count == items); }
    /// <summary>
    /// Status labels are the ones with no Tag, in control order, one per version.
    /// </summary>
    static string[] Statuses(PremiereSelection premiere) { return premiere.Controls.OfType<Label>().Where(x => x.Tag == null).Select(x => x.Text).ToArray(); }
    static Dictionary<string, object> Result(int year, bool success, string result) { return new Dictionary<string, object> { { "premiere", year }, { "success", success }, { "result", result } }; }

    [Fact] public void TheWindowOpensOnTheLanguagePageAndFollowsLanguageAndAppearance() {
        using (var form = Open(false, false)) {
            Assert.True(Find<Label>(form, "Make yourself at home.").Visible);
            Find<SetupButton>(form, "Português").PerformClick();
            Assert.True(Find<Label>(form, "Fique à vontade.").Visible);
            Action(form).PerformClick(); Find<SetupButton>(form, "Aparência").PerformClick();
            Combo(form, 2).SelectedIndex = 1;
            Assert.Equal(Appearance.PaletteColor("bg", true, "warm").ToArgb(), form.BackColor.ToArgb());
        }
    }

    [Fact] public void PreviewOpensThePreparePageWithTheActionDisabled() {
        using (var form = Open(true, false)) {
            Action(form).PerformClick();
            Assert.True(Find<Label>(form, "Your next edit starts here.").Visible);
            Assert.False(Action(form).Enabled);
        }
    }

    [Fact] public void ThePremierePageDetectsSelectsShowsResultsAndChecksFolders() {
        using (var form = Open(false, true)) {
            Action(form).PerformClick();
            var premiere = Children(form).OfType<PremiereSelection>().Single();
            Assert.True(premiere.Visible);
            Assert.Equal(new[] { 2022, 2023, 2024, 2025, 2026 }, premiere.Versions.Select(x => x.Year));
            Assert.Equal(new[] { 2025 }, premiere.Selected.Select(x => x.Year));
            Assert.Equal(new[] { "Not detected", "Not detected", "Not detected", "Not verified", "Not detected" }, Statuses(premiere));
            premiere.SelectVersions(premiere.Versions.Where(x => x.Major == 22 || x.Major == 26).ToArray());
            Assert.Equal(new[] { 2022, 2026 }, premiere.Selected.Select(x => x.Year));
            premiere.ShowResults(new List<Dictionary<string, object>> { Result(2022, true, "Installed"), Result(2026, false, "The connector signature is incomplete.") });
            Assert.True(Find<Label>(premiere, "Check the result for each version. Open the log for details.").Visible);
            Combo(form, 3).SelectedIndex = 1;
            // Index 1 of the language combo switches to Portuguese, and the status labels keep the
            // results shown above.
            Assert.Equal(new[] { "Instalado", "Não encontrado", "Não encontrado", "Não verificado", "A assinatura do connector está incompleta." }, Statuses(premiere));
            // The executable sits two levels down, not directly in this folder, so Locate must
            // reject it.
            Assert.Equal("The selected folder does not contain Adobe Premiere Pro.exe.", Assert.Throws<IOException>(() => premiere.Locate(0, folder)).Message);
        }
    }
}
}

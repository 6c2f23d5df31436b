using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
namespace RenriMex {
/// <summary>
/// Each instance works in its own temp root, deleted on Dispose; tests in this assembly run one at
/// a time.
/// </summary>
public class EngineTests : IDisposable {
    /// <summary>
    /// Majors 22 to 26; uninstall reports one result per version in this order.
    /// </summary>
    static readonly PremiereVersion[] All = Enumerable.Range(22, 5).Select(x => new PremiereVersion { Major = x }).ToArray();
    readonly string root = Path.Combine(Path.GetTempPath(), "ralronia-tests-" + Guid.NewGuid().ToString("N"));
    readonly string target, cep; string backup;
    public EngineTests() { target = Path.Combine(root, "RalroNia"); cep = Path.Combine(root, "CEP", "extensions"); Directory.CreateDirectory(cep); }
    public void Dispose() { Directory.Delete(root, true); }

    /// <summary>
    /// Program.Main is non-public and static, so it is reached through reflection; its return value
    /// is the exit code.
    /// </summary>
    internal static int Main(params string[] args) { return (int)typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args }); }
    static PremiereVersion[] Pick(params int[] majors) { return All.Where(x => majors.Contains(x.Major)).ToArray(); }
    /// <summary>
    /// Every call makes a fresh backup folder, and the field keeps the latest one for assertions.
    /// </summary>
    string NewBackup() { return backup = Path.Combine(root, "backup-" + Guid.NewGuid().ToString("N")); }
    List<Dictionary<string, object>> Install(Func<bool> cancelled, params int[] majors) { using (Stream payload = Program.Payload()) return Maintenance.Install(payload, target, false, (p, m) => { }, false, Pick(majors), All, new[] { cep }, NewBackup(), cancelled); }
    List<Dictionary<string, object>> Apply(string packages, bool remove, params int[] majors) { return PremiereConnectors.Apply(packages, Pick(majors), new[] { cep }, NewBackup(), remove); }
    string[] Connectors() { return Directory.GetDirectories(cep).Select(Path.GetFileName).OrderBy(x => x).ToArray(); }
    static string[] Ids(params int[] majors) { return Pick(majors).Select(x => x.Id).ToArray(); }
    static IEnumerable<string> Results(List<Dictionary<string, object>> results) { return results.Select(x => (string)x["result"]); }
    string Personal() { string file = Path.Combine(target, "project.prproj"); File.WriteAllText(file, "keep"); return file; }
    /// <summary>
    /// Creates the old shared connector, a single folder holding only a manifest.
    /// </summary>
    void Legacy() { string folder = Path.Combine(cep, "com.ralronia.connector", "CSXS"); Directory.CreateDirectory(folder); File.WriteAllText(Path.Combine(folder, "manifest.xml"), "<ExtensionManifest ExtensionBundleId=\"com.ralronia.connector\"/>"); }

    [Fact] public void VerifyPayloadExtractsEveryPackedFileAndRefusesADamagedCopy() {
        string verified = Path.Combine(root, "verified");
        Assert.Equal(0, Main("--verify-payload", verified));
        var damaged = new MemoryStream();
        using (Stream payload = Program.Payload()) payload.CopyTo(damaged);
        using (var archive = new ZipArchive(damaged, ZipArchiveMode.Update, true)) {
            Assert.All(archive.Entries.Where(x => x.FullName != "hashes.txt"), x => Assert.True(File.Exists(Path.Combine(verified, x.FullName)), x.FullName));
            archive.GetEntry("app/Uninstall.exe").Delete();
            using (var writer = new StreamWriter(archive.CreateEntry("app/Uninstall.exe").Open())) writer.Write("tampered");
        }
        damaged.Position = 0;
        // The message names the entry whose hash failed.
        Assert.Equal("The installation package is damaged: app/Uninstall.exe", Assert.Throws<IOException>(() => Engine.Extract(damaged, Path.Combine(root, "damaged"), (p, m) => { })).Message);
    }

    [Fact] public void SelfTestBeginsWithTheWindowsDriveLetterCheck() {
        string folder = Path.Combine(root, "self-test");
        int code = Main("--self-test", folder);
        // Off Windows, the self-test fails at path validation with exit code 1 and writes its
        // error to the temp file.
        if (Environment.OSVersion.Platform == PlatformID.Win32NT) Assert.True(code == 0 && File.Exists(Path.Combine(folder, "PASS.txt")));
        else Assert.True(code == 1 && File.ReadAllText(Path.Combine(Path.GetTempPath(), "RalroNia-Setup-error.txt")).Contains("Choose an absolute local installation folder."));
    }

    [Fact] public void InstallPutsTheAppAndOnlyTheSelectedConnectorsInPlace() {
        // The shared connector is present before the install, which must move it into exactly one
        // legacy-install-* backup.
        Legacy();
        var results = Install(null, 22, 25);
        Assert.True(File.Exists(Path.Combine(target, "RalroNia.exe")) && File.Exists(Path.Combine(target, "Uninstall.exe")));
        Assert.Equal(Ids(22, 25), Connectors());
        Assert.Equal(new[] { "Installed", "Installed" }, Results(results));
        Assert.Single(Directory.GetDirectories(backup, "legacy-install-*"));
    }

    [Fact] public void UpdateKeepsPersonalFilesAndAddsConnectors() {
        Install(null, 22); string personal = Personal();
        Assert.Equal(new[] { "Installed", "Installed" }, Results(Install(null, 22, 25)));
        Assert.Equal("keep", File.ReadAllText(personal));
        Assert.Equal(Ids(22, 25), Connectors());
    }

    [Fact] public void CancelRestoresThePreviousAppAndConnectors() {
        Install(null, 22); string personal = Personal();
        // Cancellation fires once connector 25's folder appears, so the rollback has to undo a
        // partly applied install and leave no .previous- or .ralronia-stage- folders.
        Assert.Throws<OperationCanceledException>(() => Install(() => Directory.Exists(Path.Combine(cep, Ids(25)[0])), 22, 25));
        Assert.True(File.Exists(Path.Combine(target, "RalroNia.exe")) && File.ReadAllText(personal) == "keep");
        Assert.Equal(Ids(22), Connectors());
        Assert.DoesNotContain(Directory.GetDirectories(root), x => x.Contains(".previous-") || x.Contains(".ralronia-stage-"));
    }

    [Fact] public void UninstallRemovesTheAppAndConnectorsAndKeepsPersonalFiles() {
        Install(null, 22, 25); string personal = Personal();
        var results = Maintenance.Uninstall(target, (p, m) => { }, false, All, new[] { cep }, NewBackup());
        // Results follow All: 22 and 25 are removed, and the other three report Not installed.
        Assert.Equal(new[] { "Removed", "Not installed", "Not installed", "Removed", "Not installed" }, Results(results));
        Assert.False(File.Exists(Path.Combine(target, "RalroNia.exe")));
        Assert.Equal("keep", File.ReadAllText(personal));
        Assert.Empty(Connectors());
    }

    [Fact] public void ManageConnectorsInstallsTheSelectedFromTheInstallation() {
        Install(null, 22);
        // The packages come from the installed app's connector-versions folder.
        Assert.Equal(new[] { "Installed", "Installed" }, Results(Apply(Path.Combine(target, "_internal", "connector-versions"), false, 24, 26)));
        Assert.Equal(Ids(22, 24, 26), Connectors());
    }

    [Fact] public void RemoveSelectedRemovesOnlyThoseAndRefusesBesideTheOldSharedConnector() {
        Install(null, 22, 25);
        // Removal takes no packages folder; 23 was never installed.
        Assert.Equal(new[] { "Removed", "Not installed" }, Results(Apply("", true, 22, 23)));
        Assert.Equal(Ids(25), Connectors());
        Legacy();
        // With the shared connector present, removing one version is refused and connector 25
        // stays.
        var refused = Apply("", true, 25).Single();
        Assert.False((bool)refused["success"]);
        Assert.Equal("Install the per-version preview first. The old shared connector cannot be removed for just one version.", refused["result"]);
        Assert.Contains(Ids(25)[0], Connectors());
    }

    [Fact] public void ConnectorPackagesAreCheckedBeforeAnythingChanges() {
        string packages = Path.Combine(root, "packages"); Func<int, string> package = major => Path.Combine(packages, Ids(major)[0]);
        using (Stream payload = Program.Payload()) Engine.Extract(payload, Path.Combine(root, "payload"), (p, m) => { });
        Engine.CopyTree(Path.Combine(root, "payload", "app", "_internal", "connector-versions"), packages);
        // Four tamperings, one per result in order: 22 edited, 23 extra file, 24 missing
        // signature, 26 replaced by 25's signed copy.
        File.AppendAllText(Path.Combine(package(22), "CSXS", "manifest.xml"), "<!-- changed -->");
        File.WriteAllText(Path.Combine(package(23), "added.js"), "");
        File.Delete(Path.Combine(package(24), "META-INF", "signatures.xml"));
        Directory.Delete(package(26), true); Engine.CopyTree(package(25), package(26));
        var results = Apply(packages, false, 22, 23, 24, 26);
        Assert.Equal(new[] { "The connector files have changed after signing.", "An unsigned file was added to the connector.", "The connector signature is incomplete.", "The connector package does not match the selected Premiere version." }, Results(results));
        Assert.All(results, x => Assert.False((bool)x["success"]));
        // No connector may be in place, because checks run before anything changes.
        Assert.Empty(Connectors());
    }

    [Fact] public void LogWritesOneLinePerResult() {
        var results = Apply("", true, 22, 23);
        // Two results must give exactly two "Premiere Pro " lines.
        Assert.Equal(2, File.ReadAllLines(PremiereConnectors.Log(results, backup, "remove-selected")).Count(x => x.StartsWith("Premiere Pro ")));
    }
}
}

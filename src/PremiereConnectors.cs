using System; using System.Collections.Generic; using System.IO; using System.Linq; using System.Xml;
namespace RenriMex {
static class PremiereConnectors {
    internal const string Legacy="com.ralronia.connector";
    static XmlDocument Manifest(string folder) { string path=Path.Combine(folder,"CSXS","manifest.xml"); Engine.CheckLinks(path); if (!File.Exists(path)) return null; var doc=new XmlDocument{XmlResolver=null}; try { doc.Load(path); } catch (XmlException) { return null; } return doc; }
    internal static string BundleId(string folder) { var doc=Manifest(folder); string id=doc==null?"":doc.DocumentElement.GetAttribute("ExtensionBundleId"); return id==""?null:id; }
    internal static string[] Roots(PremiereVersion[] versions) { return new[]{Path.GetDirectoryName(Engine.DefaultConnector)}; }
    static void Verify(string package,PremiereVersion version) {
        var manifest=Manifest(package); if (manifest==null || manifest.DocumentElement.GetAttribute("ExtensionBundleId")!=version.Id || !manifest.GetElementsByTagName("Host").Cast<XmlElement>().Any(x=>x.GetAttribute("Name")=="PPRO" && x.GetAttribute("Version")==version.HostRange)) throw new IOException("The connector package does not match the selected Premiere version.");
        string signatures=Path.Combine(package,"META-INF","signatures.xml"); Engine.CheckLinks(signatures); if (!File.Exists(signatures)) throw new IOException("The connector signature is incomplete.");
        var signed=new Dictionary<string,string>(StringComparer.OrdinalIgnoreCase); var doc=new XmlDocument{XmlResolver=null}; doc.Load(signatures);
        foreach (XmlElement reference in doc.GetElementsByTagName("Reference")) { string uri=reference.GetAttribute("URI"); if (uri=="" || uri.StartsWith("#")) continue; var digest=reference.GetElementsByTagName("DigestValue").Cast<XmlElement>().FirstOrDefault(); if (digest==null || digest.InnerText.Trim()=="") throw new IOException("The connector signature is incomplete."); signed[Engine.Under(package,Uri.UnescapeDataString(uri))]=BitConverter.ToString(Convert.FromBase64String(digest.InnerText.Trim())).Replace("-","").ToLowerInvariant(); }
        if (signed.Count==0) throw new IOException("The connector signature is incomplete.");
        foreach (var item in signed) if (!File.Exists(item.Key) || Engine.Hash(item.Key)!=item.Value) throw new IOException("The connector files have changed after signing.");
        foreach (string file in Directory.GetFiles(package,"*",SearchOption.AllDirectories)) { Engine.CheckLinks(file); if (!signed.ContainsKey(file) && !string.Equals(file,signatures,StringComparison.OrdinalIgnoreCase)) throw new IOException("An unsigned file was added to the connector."); }
    }
    static void Backup(string folder,string backup,string name) { Directory.CreateDirectory(backup); Directory.Move(folder,Engine.Under(backup,name+"-"+Guid.NewGuid().ToString("N"))); }
    static bool BackupInstalled(PremiereVersion version,string[] roots,string backup) { bool found=false; foreach (string root in roots) { string folder=Engine.Under(root,version.Id); if (Directory.Exists(folder)) { Backup(folder,backup,version.Id); found=true; } } return found; }
    static string[] LegacyFolders(string[] roots) { return roots.Where(Directory.Exists).SelectMany(Directory.GetDirectories).Where(x=>{ Engine.CheckLinks(x); return BundleId(x)==Legacy; }).ToArray(); }
    static string Install(string packages,PremiereVersion version,string[] roots,string backup) {
        string package=Engine.Under(packages,version.Id); Verify(package,version); BackupInstalled(version,roots,backup);
        foreach (string folder in LegacyFolders(roots)) Backup(folder,backup,"legacy-install");
        Engine.CopyTree(package,Engine.Under(roots[0],version.Id)); return "Installed";
    }
    static string Remove(PremiereVersion version,string[] roots,string backup) {
        if (LegacyFolders(roots).Length>0) throw new IOException("Install the per-version preview first. The old shared connector cannot be removed for just one version.");
        return BackupInstalled(version,roots,backup)?"Removed":"Not installed";
    }
    internal static List<Dictionary<string,object>> Apply(string packages,PremiereVersion[] versions,string[] roots,string backup,bool remove) {
        var results=new List<Dictionary<string,object>>();
        foreach (var version in versions) { string result; bool success=true; try { result=remove?Remove(version,roots,backup):Install(packages,version,roots,backup); } catch (Exception ex) { result=ex.Message; success=false; } results.Add(new Dictionary<string,object>{{"premiere",version.Year},{"success",success},{"result",result}}); }
        return results;
    }
    internal static string Log(List<Dictionary<string,object>> results,string backup,string action) {
        Directory.CreateDirectory(backup); Engine.CheckLinks(backup); string path=Path.Combine(backup,"connectors.log");
        var lines=new List<string>{"RalroNia connectors: "+action,"Time: "+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),"Backup: "+backup};
        if (Directory.GetDirectories(backup,"legacy-install-*").Length>0) lines.Add("The old shared connector is backed up. Only selected versions replace it.");
        lines.AddRange(results.Select(x=>"Premiere Pro "+x["premiere"]+"\t"+((bool)x["success"]?"OK":"FAILED")+"\t"+x["result"]));
        File.WriteAllLines(path,lines); return path;
    }
}
}

/*
 * Runs an end-to-end self-check of the installer Engine in a brand-new directory, throwing on the
 * first failed assertion and writing PASS.txt only when every step succeeds. In-memory zip
 * packages carrying a hashes.txt manifest drive install, upgrade, two injected-failure rollbacks,
 * path validation, occupied-folder refusal, shell registration, tampered-payload rejection and
 * uninstall, in that order. Later steps rely on the app and connector folders left by earlier
 * ones. Registry and shortcut paths are redirected to test locations, and a ShellState snapshot
 * puts them back afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
namespace RenriMex {
 static class Tests {
  static void Assert(bool value,string message){ if(!value) throw new Exception(message); }
  /// <summary>
  /// Every entry holds the given content except the install-files marker, which gets fixed text
  /// naming CSXS/manifest.xml. hashes.txt lists one line per entry: lowercase hex SHA-256, a tab,
  /// then the path.
  /// </summary>
  static MemoryStream Fixture(string content) {
   MemoryStream stream=new MemoryStream();
   // The final true keeps the stream open after the archive is disposed, which is when the zip's
   // central directory is written.
   using(ZipArchive archive=new ZipArchive(stream,ZipArchiveMode.Create,true)){
    List<string> hashes=new List<string>();
    foreach(string path in new[]{"app/RalroNia.exe","app/Uninstall.exe","app/_internal/connector-signed/CSXS/manifest.xml","app/_internal/connector-signed/.ralronia-install-files","runtime/WebView2.exe"}){
     byte[] bytes=Encoding.UTF8.GetBytes(path.EndsWith("/.ralronia-install-files")?"RalroNia installation v1\nCSXS/manifest.xml\n":content);
     using(Stream item=archive.CreateEntry(path).Open())item.Write(bytes,0,bytes.Length);
     using(SHA256 sha=SHA256.Create())hashes.Add(BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-","").ToLowerInvariant()+"\t"+path);
    }
    using(StreamWriter writer=new StreamWriter(archive.CreateEntry("hashes.txt").Open()))writer.Write(string.Join("\n",hashes));
   }
   // Rewinds so Engine reads from the zip's first byte.
   stream.Position=0;return stream;
  }
  internal static void Run(string root){
   // Making the root absolute lets the Path.Combine results below match the full paths Engine
   // returns.
   root=Path.GetFullPath(root);Engine.CheckLinks(root);
   // A fresh directory keeps leftovers from earlier runs out of the fresh-install and uninstall
   // checks.
   if(Directory.Exists(root))throw new Exception("Use a new test directory.");
   Directory.CreateDirectory(root);
   Assert(Engine.ValidateTarget(Path.Combine(root,"custom location","RalroNia"))==Path.Combine(root,"custom location","RalroNia"),"Custom writable destination rejected");
   // Each path must raise IOException specifically. A normal return fails the assertion, and any
   // other exception type ends the run.
   foreach(string invalid in new[]{"","relative","C:relative","C:\\","C:\\CON\\RalroNia","C:\\RalroNia?","\\\\server\\share\\RalroNia"}){
    bool rejected=false;try{Engine.ValidateTarget(invalid);}catch(IOException){rejected=true;}
    Assert(rejected,"Invalid installation path accepted: "+invalid);
   }
   string app=Path.Combine(root,"app"),connector=Path.Combine(root,"connector");Action<int,string> progress=(p,m)=>{};
   using(MemoryStream package=Fixture("v1")){Engine.Install(package,app,connector,false,progress,false);}
   Assert(File.ReadAllText(Path.Combine(app,"RalroNia.exe"))=="v1","Fresh install failed");
   // Reinstalling over the same folders with "v2" content counts as the upgrade. The connector
   // copy of the manifest must change too.
   using(MemoryStream package=Fixture("v2")){Engine.Install(package,app,connector,false,progress,false);}
   Assert(File.ReadAllText(Path.Combine(connector,"CSXS/manifest.xml"))=="v2","Upgrade failed");
   bool rollback=false;
   // The injected delegate throws during the install. The caught IOException plus both folders
   // still reading "v2" shows everything was rolled back.
   try{using(MemoryStream package=Fixture("bad"))Engine.Install(package,app,connector,false,progress,false,delegate{throw new IOException("Injected failure");}, null,true);}catch(IOException){rollback=true;}
   Assert(rollback&&File.ReadAllText(Path.Combine(app,"RalroNia.exe"))=="v2"&&File.ReadAllText(Path.Combine(connector,"CSXS/manifest.xml"))=="v2","Rollback failed");
   rollback=false;
   try{using(MemoryStream package=Fixture("bad"))Engine.Install(package,app,connector,false,progress,false,null,delegate{throw new IOException("Injected connector failure");}, true);}catch(IOException){rollback=true;}
   Assert(rollback&&File.ReadAllText(Path.Combine(app,"RalroNia.exe"))=="v2"&&File.ReadAllText(Path.Combine(connector,"CSXS/manifest.xml"))=="v2","Connector rollback failed");
   // A relative path that climbs above root must be refused.
   bool traversal=false;try{Engine.Under(root,"../outside");}catch(IOException){traversal=true;}
   Assert(traversal,"Path traversal accepted");
   // This folder holds a file no package installed, so Install must refuse it and leave that file
   // untouched.
   bool occupied=false;string blocked=Path.Combine(root,"occupied");Directory.CreateDirectory(blocked);File.WriteAllText(Path.Combine(blocked,"project.prproj"),"keep");
   try{using(MemoryStream package=Fixture("bad"))Engine.Install(package,blocked,connector,false,progress,false);}catch(IOException){occupied=true;}
   Assert(occupied&&File.ReadAllText(Path.Combine(blocked,"project.prproj"))=="keep","Occupied folder protection failed");
   // A GUID suffix gives each run its own registry key, separate from a real installation's key.
   Engine.RegPath="Software\\RalroNiaInstallerTests\\"+Guid.NewGuid().ToString("N");
   Engine.StartShortcut=Path.Combine(root,"StartMenu","RalroNia.lnk");Engine.DesktopShortcut=Path.Combine(root,"Desktop","RalroNia.lnk");
   // The snapshot is taken after redirection, so it records the test key and shortcuts as absent,
   // and Restore deletes them.
   ShellState state=new ShellState();
   try{
    Engine.Register(app,true);
    Assert(Engine.RememberedTarget()==app,"Custom installation location not remembered");
    using(RegistryKey registered=Registry.CurrentUser.OpenSubKey(Engine.RegPath)){Assert(registered!=null&&((string)registered.GetValue("InstallLocation"))==app,"Uninstall registration failed");}
    // WScript.Shell's CreateShortcut on an existing .lnk loads it, so its TargetPath can be read
    // back. The comparison ignores case because these are Windows paths.
    dynamic shell=Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));dynamic shortcut=shell.CreateShortcut(Engine.StartShortcut);
    Assert(string.Equals((string)shortcut.TargetPath,Path.Combine(app,"RalroNia.exe"),StringComparison.OrdinalIgnoreCase),"Shortcut target failed");
    Assert(File.Exists(Engine.DesktopShortcut),"Desktop shortcut missing");
   }finally{state.Restore();}
   Assert(!File.Exists(Engine.StartShortcut)&&!File.Exists(Engine.DesktopShortcut),"Shell rollback failed");
   using(MemoryStream broken=Fixture("corrupt")){
    // Replacing the executable's bytes while hashes.txt keeps the old hash makes the package
    // inconsistent, and Extract must reject it with IOException.
    using(ZipArchive archive=new ZipArchive(broken,ZipArchiveMode.Update,true)){archive.GetEntry("app/RalroNia.exe").Delete();using(StreamWriter writer=new StreamWriter(archive.CreateEntry("app/RalroNia.exe").Open()))writer.Write("tampered");}
    broken.Position=0;bool rejected=false;try{Engine.Extract(broken,Path.Combine(root,"damaged"),progress,null);}catch(IOException){rejected=true;}
    Assert(rejected,"Damaged payload accepted");
   }
   // A user file is placed in the app folder first. Uninstall must remove the packaged files and
   // the connector but keep this file.
   File.WriteAllText(Path.Combine(app,"user-project.prproj"),"keep");Engine.Uninstall(app,connector,false,null);
   Assert(!Directory.Exists(Path.Combine(app,"_internal/connector-signed")),"Packaged connector ownership marker left behind");
   Assert(!File.Exists(Path.Combine(app,"RalroNia.exe"))&&!Directory.Exists(connector)&&File.ReadAllText(Path.Combine(app,"user-project.prproj"))=="keep","Uninstall preservation failed");
   // Reached only when every earlier assertion passed.
   File.WriteAllText(Path.Combine(root,"PASS.txt"),"PASS: fresh install; upgrade; app rollback; connector rollback; traversal rejection; occupied folder protection; shortcuts; uninstall registry; shell rollback; damaged payload rejection; uninstall preserves user files.\n");
  }
 }
}

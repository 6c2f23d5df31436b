/*
 * Snapshots the per-user registry key at Engine.RegPath (its values and their kinds) and the bytes
 * of both shortcut files at construction. Restore puts that state back: it wipes and rebuilds the
 * key and rewrites each shortcut, or deletes it if it had not existed.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
namespace RenriMex {
 sealed class ShellState {
  /// <summary>
  /// Stays null when the key was absent, so Restore leaves it deleted instead of recreating an
  /// empty key.
  /// </summary>
  Dictionary<string,object> values;
  Dictionary<string,RegistryValueKind> kinds=new Dictionary<string,RegistryValueKind>();
  Dictionary<string,byte[]> shortcuts=new Dictionary<string,byte[]>();
  internal ShellState() {
   using(RegistryKey key=Registry.CurrentUser.OpenSubKey(Engine.RegPath)){if(key!=null){values=new Dictionary<string,object>();foreach(string n in key.GetValueNames()){values[n]=key.GetValue(n);kinds[n]=key.GetValueKind(n);}}}
   foreach(string path in new[]{Engine.StartShortcut,Engine.DesktopShortcut}) shortcuts[path]=File.Exists(path)?File.ReadAllBytes(path):null;
  } 
  internal void Restore() {
   Registry.CurrentUser.DeleteSubKeyTree(Engine.RegPath,false);
   if(values!=null) using(RegistryKey key=Registry.CurrentUser.CreateSubKey(Engine.RegPath)){foreach(KeyValuePair<string,object> item in values)key.SetValue(item.Key,item.Value,kinds[item.Key]);}
   foreach(KeyValuePair<string,byte[]> item in shortcuts)
    if(item.Value==null){if(File.Exists(item.Key))File.Delete(item.Key);}else File.WriteAllBytes(item.Key,item.Value);
  }
 }
}

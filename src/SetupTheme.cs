/*
 * Loads up to two embedded font resources into a private font collection and also registers each
 * with GDI. At then builds fonts from that collection, falling back to Segoe UI when nothing
 * loaded. SetupMotion separately decides whether motion should be reduced.
 */
using System; using System.Collections.Generic; using System.IO; using System.Drawing.Text;
using System.Reflection; using System.Runtime.InteropServices;
namespace RenriMex {
static class SetupFonts {
    [DllImport("gdi32.dll")]
    static extern IntPtr AddFontMemResourceEx
        (IntPtr data,uint size,IntPtr reserved,ref uint count);
    static readonly PrivateFontCollection collection = new PrivateFontCollection();
    /// <summary>
    /// Holds the unmanaged copies of every registered font, kept alive because both registrations
    /// point into this memory.
    /// </summary>
    static readonly List<IntPtr> buffers = new List<IntPtr>();
    static SetupFonts() {
        foreach (string name in new[]{"Regular","SemiBold"}) {
            using (Stream stream = Assembly.GetExecutingAssembly()
                .GetManifestResourceStream("RalroNia.Font."+name)) {
                if (stream==null) continue;
                byte[] bytes=new byte[stream.Length]; stream.Read(bytes,0,bytes.Length);
                IntPtr buffer=Marshal.AllocCoTaskMem(bytes.Length);
                Marshal.Copy(bytes,0,buffer,bytes.Length);
                // If either registration throws, the buffer is freed here and that font is
                // skipped.
                try {
                    collection.AddMemoryFont(buffer,bytes.Length);
                    uint count=0;
                    AddFontMemResourceEx(buffer,(uint)bytes.Length,IntPtr.Zero,ref count);
                    buffers.Add(buffer);
                } catch { Marshal.FreeCoTaskMem(buffer); }
            }
        }
    }
    internal static System.Drawing.Font At(float size,bool bold=false) {
        System.Drawing.FontFamily[] families=collection.Families;
        if (families.Length>0) {
            // Bold takes the last family and regular the first, so with one family loaded both use
            // index 0.
            System.Drawing.FontFamily family=families[bold?families.Length-1:0];
            // Bold style is applied only when one family is loaded and it supports Bold. With two
            // families, the last one is used with Regular style.
            return new System.Drawing.Font
                (family,size,bold&&family.Name==families[0].Name
                 &&family.IsStyleAvailable(System.Drawing.FontStyle.Bold)?System.Drawing.FontStyle.Bold
                 :System.Drawing.FontStyle.Regular);
        }
        return new System.Drawing.Font
            ("Segoe UI",size,bold?System.Drawing.FontStyle.Bold
             :System.Drawing.FontStyle.Regular);
    }
}
static class SetupMotion {
    [DllImport("user32.dll")]
    static extern bool SystemParametersInfo(uint action,uint parameter,
        out bool value,uint flags);
    internal static bool Reduced {
        get {
            // Only the exact value "1" forces reduced motion. Unset or any other value falls
            // through to the system query.
            if ((Environment.GetEnvironmentVariable("RALRONIA_REDUCED_MOTION") ?? "")=="1")
                return true;
            bool value;
            // Reports reduced motion only when the call succeeds and returns false. A failed call
            // counts as not reduced.
            return SystemParametersInfo(0x1042,0,out value,0) && !value;
        }
    }
}
}

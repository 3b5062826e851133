using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices {
  [AttributeUsage(AttributeTargets.Method)]
  internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace fpv7uploader_teldaria.Tests {
  /// <summary>Test photos made with System.Drawing, in a temporary folder; and a settings folder of the tests' own.</summary>
  internal static class Photos {
    /// <summary>Holds every folder that the tests make; removed when the run ends.</summary>
    private static readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    /// <summary>Runs before any test, so that no run touches a real user's settings.</summary>
    [ModuleInitializer]
    internal static void Home() {
      Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder());
      AppDomain.CurrentDomain.DomainUnload += (sender, e) => Directory.Delete(Root, true);
    }

    public static string Folder() {
      return Directory.CreateDirectory(Path.Combine(Root, Path.GetRandomFileName())).FullName;
    }

    public static string Jpeg(string folder, string name, int width, int height) {
      string path = Path.Combine(folder, name);
      using (Bitmap bitmap = new Bitmap(width, height)) {
        using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.SteelBlue);
        bitmap.Save(path, ImageFormat.Jpeg);
      }
      return path;
    }

    public static Size SizeOf(string path) {
      using (Image image = Image.FromFile(path)) return image.Size;
    }
  }
}

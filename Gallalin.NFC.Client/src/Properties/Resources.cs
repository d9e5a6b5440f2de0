/*
 * Each of the three properties builds and returns a new empty 16×16 bitmap on every read, so no
 * two reads share an instance and none holds any pixels.
 */
namespace Gallalin.NFC.Client.Properties {

  /// <summary>
  ///    The images of the monitor's menus: blank placeholders.
  /// </summary>
  internal class Resources {

    internal static global::System.Drawing.Bitmap Table {
      get { return new global::System.Drawing.Bitmap(16, 16); }
    }

    internal static global::System.Drawing.Bitmap Play {
      get { return new global::System.Drawing.Bitmap(16, 16); }
    }

    internal static global::System.Drawing.Bitmap DeleteTable {
      get { return new global::System.Drawing.Bitmap(16, 16); }
    }
  }
}

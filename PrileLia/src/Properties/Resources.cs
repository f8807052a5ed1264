using System.Drawing;

namespace PrileLia.Properties
{
    // Blank placeholder art: the tray icon and the tick beside enabled menu items.
    internal static class Resources
    {
        internal static readonly Image ss16 = new Bitmap(16, 16);

        internal static readonly Icon melrevio_icon = Icon.FromHandle(new Bitmap(16, 16).GetHicon());
    }
}

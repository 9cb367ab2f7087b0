using System.Drawing;

namespace DradeRia.Properties
{
    /// <summary>
    /// Images of the dialogs. The artwork is missing, so each is a blank placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Fonts
        {
            get { return new Bitmap(64, 64); }
        }

        internal static Bitmap ant_64
        {
            get { return new Bitmap(64, 64); }
        }

        internal static Bitmap Download_box
        {
            get { return new Bitmap(48, 48); }
        }

        internal static Bitmap Error_48
        {
            get { return new Bitmap(48, 48); }
        }
    }
}

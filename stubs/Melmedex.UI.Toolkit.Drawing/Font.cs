// Stand-in for the host application's fonts: a font by family and size, and the installed families.
namespace Melmedex.UI.Toolkit.Drawing
{
    public class Font
    {
        public Font(string family, float size)
        {
            this.Family = family;
            this.Size = size;
        }

        public string Family { get; }

        public float Size { get; }
    }

    public static class InstalledFontCollection
    {
        /// <summary>The shell draws with no fonts of its own.</summary>
        public static string[] Families
        {
            get { return new string[0]; }
        }
    }
}

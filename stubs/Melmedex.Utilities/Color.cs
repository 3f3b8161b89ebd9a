// Stand-in for the host application's colour value.
namespace Melmedex.Utilities
{
    using System.Globalization;

    public struct Color
    {
        public Color(byte red, byte green, byte blue)
        {
            this.R = red;
            this.G = green;
            this.B = blue;
        }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        /// <summary>Reads "#RRGGBB" or "R, G, B".</summary>
        public static Color Parse(string text)
        {
            text = text.Trim();
            if (text.StartsWith("#"))
            {
                int rgb = int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return new Color((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
            }
            string[] parts = text.Split(',');
            return new Color(byte.Parse(parts[0].Trim(), CultureInfo.InvariantCulture), byte.Parse(parts[1].Trim(), CultureInfo.InvariantCulture), byte.Parse(parts[2].Trim(), CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            return "#" + this.R.ToString("X2") + this.G.ToString("X2") + this.B.ToString("X2");
        }
    }
}

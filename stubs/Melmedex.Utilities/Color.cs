// Stand-in for the host application's colour value.
namespace Melmedex.Utilities
{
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

        public override string ToString()
        {
            return "#" + this.R.ToString("X2") + this.G.ToString("X2") + this.B.ToString("X2");
        }
    }
}

// Stand-in for the host application's quantity: a value with its unit.
namespace Melmedex.Core.Units
{
    using System;
    using System.Globalization;

    public class Quantity
    {
        public Quantity(double value, string unit)
        {
            this.Value = value;
            this.Unit = unit ?? string.Empty;
        }

        public double Value { get; }

        public string Unit { get; }

        /// <summary>Reads "1.5 [s]", "1.5 s" or "1.5".</summary>
        public static Quantity Parse(string text)
        {
            string trimmed = text.Trim();
            int space = trimmed.IndexOf(' ');
            string number = space < 0 ? trimmed : trimmed.Substring(0, space);
            string unit = space < 0 ? string.Empty : trimmed.Substring(space + 1).Trim().TrimStart('[').TrimEnd(']');
            return new Quantity(double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture), unit);
        }

        public Quantity Round(int decimals, MidpointRounding mode)
        {
            return new Quantity(Math.Round(this.Value, decimals, mode), this.Unit);
        }

        public override bool Equals(object obj)
        {
            return obj is Quantity other && other.Value == this.Value && other.Unit == this.Unit;
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode() ^ this.Unit.GetHashCode();
        }

        public override string ToString()
        {
            string value = this.Value.ToString("G15", CultureInfo.InvariantCulture);
            return string.IsNullOrEmpty(this.Unit) ? value : value + " [" + this.Unit + "]";
        }
    }
}

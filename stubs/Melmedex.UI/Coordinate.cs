// Stand-in for the host application's schematic coordinates and their letter labels.
namespace Melmedex.UI
{
    public struct Coordinate
    {
        public Coordinate(int column, int row)
        {
            this.Column = column;
            this.Row = row;
        }

        public int Column { get; }

        public int Row { get; }
    }

    public static class IDManager
    {
        /// <summary>0 is "A", 25 is "Z", 26 is "AA".</summary>
        public static string GetAlphabeticLabelFromIndex(int index)
        {
            string label = string.Empty;
            for (index++; index > 0; index = (index - 1) / 26)
            {
                label = (char)('A' + ((index - 1) % 26)) + label;
            }
            return label;
        }

        public static string GetAlphabeticLabelFromCoordinate(Coordinate coordinate)
        {
            return GetAlphabeticLabelFromIndex(coordinate.Column);
        }
    }
}

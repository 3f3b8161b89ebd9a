// Stand-in for the host application's data specs: what a cell accepts (text, numbers, colours, references, options).
namespace Melmedex.Core.DataSpecs
{
    public enum SpecAccess
    {
        ReadWrite,
        ReadOnly,
    }

    public class OptionSpec
    {
        public bool IsMultiSelect { get; set; }

        public SpecAccess Access { get; set; }

        public string[] OptionLabels { get; set; }

        public string[] Options { get; set; }

        public string Default { get; set; }
    }

    public class StringSpec
    {
    }

    public class RealSpec<T>
    {
        public T Default { get; set; }
    }

    public class IntegerSpec<T>
    {
        public T Default { get; set; }
    }

    public class RgbColorSpec
    {
    }

    public class DataReferenceSpec
    {
        public string Group { get; set; }

        public SpecAccess Access { get; set; }
    }
}

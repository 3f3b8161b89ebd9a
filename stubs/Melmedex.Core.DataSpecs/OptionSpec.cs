// Stand-in for the host application's option list of a cell.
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
    }
}

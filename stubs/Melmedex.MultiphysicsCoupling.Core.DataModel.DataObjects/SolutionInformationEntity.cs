// Stand-in for the coupling core's solution information entry: a named log file of the Solution.
namespace Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects
{
    using Melmedex.Core.DataModel.DataObjects;

    public class SolutionInformationEntity : DataObject
    {
        public string DisplayText { get; set; }

        public string FilePath { get; set; }
    }
}

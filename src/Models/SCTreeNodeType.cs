/*
 * Lists the node kinds used to tag entries in the directory tree, among them the ChartMonitors,
 * ChartMonitor and ChartVariable kinds that SCTreeModelChartExtension uses.
 */
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.ProjectSystem;



using Melmedex.UI.Toolkit;
using Melmedex.UI.Views;

using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;



namespace Melmedex.MultiphysicsCoupling.GUI.Models
{
    /// <summary>
    /// Node types used to populate the Directory View 
    /// </summary>
    /// 
    internal enum SCTreeNodeType
    {
        /// <summary>
        /// The members have no explicit values, so each takes its position counting from 0;
        /// inserting a member shifts every later value by one.
        /// </summary>
        Participants,
        Participant,
        Regions,
        Region,
        Variable,
        Setup,
        Solution,
        AnalysisInformation,
        DataTransfers,
        DataTransfer,
        SolutionControls,
        LogFile,
        SystemCoupling,

        RegionInformation,
        VariableInformation,

        ExecutionControl,
        SequenceControls,

        ChartMonitors,
        ChartMonitor,

        ExpertSettings,

        IntermediateResultFilesOutputControls,

        SolutionInformation,
        ChartVariable
    }
}

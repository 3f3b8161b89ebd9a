/*
 * Declares an enumeration with explicit integer values from 0 to 58, whose member names cover
 * variables, topology, data-transfer settings and headings, analysis settings, chart entities and
 * chart axis properties.
 */
namespace Melmedex.MultiphysicsCoupling.GUI
{
    /// <summary>
    /// Every member has an explicit value, so the numbers stay the same if members are reordered;
    /// the values run from 0 to 58 with no gaps.
    /// </summary>
    public enum ESelectionType
    {
        /// <summary>
        /// As the zero value, eUndefined is what default(ESelectionType) and any uninitialized
        /// field of this type hold.
        /// </summary>
        eUndefined = 0,
        eInputVariable = 1,
        eOutputVariable = 2,
        eTopology = 3,
        eInputSubNode = 4,
        eOutputSubNode = 5,
        eDTSetting = 6,
        eDTTransferName = 7,
        eDTSettingsTransferAt = 8,
        eDTSettingsUnderRelaxation = 9,
        eDTSettingsConvergenceTarget = 10,
        eDTSourceHeading = 11,
        eDTTargetHeading = 12,
        eDTSourceParticipant = 13,
        eDTSourceRegion = 14,
        eDTSourceVariable = 15,
        eDTTargetParticipant = 16,
        eDTTargetRegion = 17,
        eDTTargetVariable = 18,
        eRegionHeading = 19,
        eDataTransferHeading = 20,
        eAnalysisSettingsAnalysisType = 21,
        eAnalysisSettingsInitializationControls = 22,
        eAnalysisSettingsSolutionControls = 23,
        eAnalysisSettingsDurationControls = 24,
        eAnalysisSettingsIterationControls = 25,
        eAnalysisSettingsCouplingInitialization = 26,
        eAnalysisSettingsDurationDefinedBy = 27,
        eAnalysisSettingsStartTime = 28,
        eAnalysisSettingsDurationEndTime = 29,
        eAnalysisSettingsDurationSteps = 30,
        eAnalysisSettingsStepSize = 31,
        eAnalysisSettingsMinimumIterations = 32,
        eAnalysisSettingsMaximumIterations = 33,
        eSequenceControlEntry = 34,
        eDebugControlEntity = 35,
        eConvergenceChartEntity = 36,
        eChartXAxis = 37,
        eChartVariable = 38,
        eRefinementLevel = 39,
        eExpertSettingsEntity = 40,
        eIntermediateResultFileOutputControlsEntity = 41,
        eSolutionInformationEntity = 42,
        eDTSettingsRamping = 43,
        eLineColor = 44,
        eLineWidth = 45,
        eSymbolSize = 46,
        eYAxisScale = 47,
        eYAxisTitle = 48,
        eXAxisScale = 49,
        eXAxisTitle = 50,
        eXAxisAutomaticRange = 51,
        eXAxisRangeMinimum = 52,
        eXAxisRangeMaximum = 53,
        eYAxisAutomaticRange = 54,
        eYAxisRangeMinimum = 55,
        eYAxisRangeMaximum = 56,
        eXAxisQuantityName = 57,
        eExecutionControl = 58
    }
}

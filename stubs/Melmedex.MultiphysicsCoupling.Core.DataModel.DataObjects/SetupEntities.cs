// Stand-in for the coupling core's Setup entities: analysis settings, participant connections, data transfers and execution controls.
namespace Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Addins.Infrastructure.SystemCouplingDataTransfer.Participants.BaseClasses;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.Units;
    using Melmedex.ProjectSchematic;

    public enum CoupledAnalysisType
    {
        General,
        Transient,
        Harmonic,
    }

    public enum InitializationType
    {
        FromInput,
        FromStartTime,
        FromStep,
        UseCustomInitialSolution = FromStartTime,
        Restart = FromStep,
    }

    public enum OutputFrequencyType
    {
        LastStep,
        EveryStep,
        StepInterval,
    }

    public enum DurationType
    {
        NumberOfSteps,
        EndTime,
    }

    public enum TransferAtType
    {
        StartOfIteration,
        StartOfStep,
    }

    public enum RampingType
    {
        None,
        LinearToMinimumIteration,
    }

    public class AnalysisSettingsEntity : CouplingEntity
    {
        public override string TypeName
        {
            get { return "AnalysisSettings"; }
        }

        public CoupledAnalysisType AnalysisType { get; set; }

        public InitializationType Initialization { get; set; }

        public int RestartStep { get; set; }

        public Quantity RestartTime { get; set; } = new Quantity(0.0, "s");

        /// <summary>The restart points that a run wrote: step, and the time it ended at.</summary>
        public IDictionary<int, Quantity> RestartStepTime { get; } = new SortedDictionary<int, Quantity>();

        public DurationType DurationDefinedBy { get; set; }

        public Quantity StartTime { get; set; } = new Quantity(0.0, "s");

        public Quantity EndTime { get; set; } = new Quantity(1.0, "s");

        public Quantity StepSize { get; set; } = new Quantity(0.1, "s");

        public int NumberOfSteps { get; set; } = 1;

        public int MinimumIteration { get; set; } = 1;

        public int MaximumIteration { get; set; } = 5;

        public override Dictionary<string, string> Errors
        {
            get
            {
                var errors = new Dictionary<string, string>();
                if (this.MinimumIteration < 1)
                {
                    errors["MinimumIteration"] = "Minimum Iterations must be at least 1.";
                }
                if (this.MaximumIteration < this.MinimumIteration)
                {
                    errors["MaximumIteration"] = "Maximum Iterations must not be less than Minimum Iterations.";
                }
                if (this.AnalysisType == CoupledAnalysisType.Transient)
                {
                    if (this.StepSize.Value <= 0.0)
                    {
                        errors["StepSize"] = "Step Size must be greater than zero.";
                    }
                    if (this.DurationDefinedBy == DurationType.EndTime && this.EndTime.Value <= this.StartTime.Value)
                    {
                        errors["EndTime"] = "End Time must be greater than the Start Time.";
                    }
                    if (this.DurationDefinedBy == DurationType.NumberOfSteps && this.NumberOfSteps < 1)
                    {
                        errors["NumberOfSteps"] = "Number Of Steps must be at least 1.";
                    }
                }
                if (this.Initialization == InitializationType.FromStep && !this.RestartStepTime.ContainsKey(this.RestartStep))
                {
                    errors["RestartStep"] = "The restart step " + this.RestartStep + " is not one of the available restart points.";
                }
                return errors;
            }
        }

        public override Dictionary<string, string> Messages
        {
            get
            {
                var messages = new Dictionary<string, string>();
                if (this.Initialization == InitializationType.FromStep && this.RestartStepTime.Count > 0 && this.RestartStep != this.RestartStepTime.Keys.Max())
                {
                    messages["NotLatestRestartStepSelected"] = "Restarting from step " + this.RestartStep + ", which is not the latest restart point; later results will be overwritten.";
                }
                return messages;
            }
        }

        public List<InitializationType> GetValidInitializationOptions()
        {
            var options = new List<InitializationType> { InitializationType.FromInput };
            if (this.AnalysisType == CoupledAnalysisType.Transient)
            {
                options.Add(InitializationType.FromStartTime);
            }
            if (this.RestartStepTime.Count > 0)
            {
                options.Add(InitializationType.FromStep);
            }
            return options;
        }

        /// <summary>A steady (general) analysis is offered only when no participant is transient.</summary>
        public List<CoupledAnalysisType> GetValidAnalysisTypes()
        {
            var options = new List<CoupledAnalysisType>();
            if (!this.Container.GetDataObjectsByType<SystemCouplingParticipant>().Any(participant => participant.GetType().Name.Contains("Transient")))
            {
                options.Add(CoupledAnalysisType.General);
            }
            options.Add(CoupledAnalysisType.Transient);
            return options;
        }

        public List<DurationType> GetValidDurationOptions()
        {
            var options = new List<DurationType> { DurationType.NumberOfSteps };
            if (this.AnalysisType == CoupledAnalysisType.Transient)
            {
                options.Add(DurationType.EndTime);
            }
            return options;
        }

        /// <summary>The number of coupling steps a run takes.</summary>
        public int GetStepCount()
        {
            if (this.AnalysisType == CoupledAnalysisType.Transient && this.DurationDefinedBy == DurationType.EndTime && this.StepSize.Value > 0.0)
            {
                return (int)System.Math.Round((this.EndTime.Value - this.StartTime.Value) / this.StepSize.Value);
            }
            return this.NumberOfSteps;
        }
    }

    /// <summary>The participants connected to the coupling Setup, and the system each came from.</summary>
    public class ParticipantConnectionsDataObject : CouplingEntity
    {
        public override string TypeName
        {
            get { return "CouplingPartcipantConnectionsDataObject"; }
        }

        /// <summary>Participant reference to the reference of the system that provides it.</summary>
        public Dictionary<DataReference, DataReference> SystemRecords { get; } = new Dictionary<DataReference, DataReference>();

        /// <summary>Whether selecting a transfer, region or participant colours the rows linked to it.</summary>
        public bool HighlightLinkedNodes { get; set; } = true;

        public DataReferenceSet GetParticipants()
        {
            return new DataReferenceSet(this.SystemRecords.Keys.Where(reference => reference.IsAlive));
        }

        /// <summary>Whether a participant brings external loads: a static data participant.</summary>
        public bool HasUpstreamExternalLoadContainerReferences()
        {
            return this.GetParticipants().Any(participant => !this.Container.Project.Bind<SystemCouplingParticipant>(participant).IsCoSimulation);
        }

        /// <summary>The containers of the participants' systems, which the coupling takes data from.</summary>
        public List<Melmedex.Core.DataModel.ProjectSystem.DataContainerReference> GetCoupledClientUpstreamContainerReferences()
        {
            var project = this.Container.Project;
            return this.GetParticipants().Select(participant => project.TryBind<SchematicSystem>(this.SystemRecords[participant]))
                .Where(system => system != null)
                .SelectMany(system => system.Components.Select(project.TryBind<SchematicComponent>))
                .Select(component => component.DataContainer)
                .ToList();
        }
    }

    public class DataTransferEntity : CouplingEntity
    {
        public override string TypeName
        {
            get { return "DataTransfer"; }
        }

        public DataReference SourceParticipant { get; set; }

        public DataReference SourceRegion { get; set; }

        public DataReference SourceVariable { get; set; }

        public DataReference TargetParticipant { get; set; }

        public DataReference TargetRegion { get; set; }

        public DataReference TargetVariable { get; set; }

        public bool IsSuppressed { get; set; }

        public DataReference TransferSettings { get; set; }

        public static string BuildUniqueDisplayName(Melmedex.Core.DataModel.DataObjects.DataObjectContainer container, string baseName)
        {
            return UniqueName(container, "DataTransfer", baseName);
        }

        public override Dictionary<string, string> Errors
        {
            get
            {
                var errors = new Dictionary<string, string>();
                var missing = new List<string>();
                if (this.SourceParticipant == null || !this.SourceParticipant.IsAlive)
                {
                    missing.Add("source participant");
                }
                if (this.SourceRegion == null || !this.SourceRegion.IsAlive)
                {
                    missing.Add("source region");
                }
                if (this.SourceVariable == null || !this.SourceVariable.IsAlive)
                {
                    missing.Add("source variable");
                }
                if (this.TargetParticipant == null || !this.TargetParticipant.IsAlive)
                {
                    missing.Add("target participant");
                }
                if (this.TargetRegion == null || !this.TargetRegion.IsAlive)
                {
                    missing.Add("target region");
                }
                if (this.TargetVariable == null || !this.TargetVariable.IsAlive)
                {
                    missing.Add("target variable");
                }
                if (missing.Count > 0)
                {
                    errors["Undefined"] = this.DisplayText + " has no " + string.Join(", ", missing) + ".";
                }
                else if (this.HasMismatchedTypes())
                {
                    errors["PhysicalTypeMismatch"] = this.DisplayText + ": the source variable '" + this.Bind<SystemCouplingVariable>(this.SourceVariable).DisplayText
                        + "' and the target variable '" + this.Bind<SystemCouplingVariable>(this.TargetVariable).DisplayText + "' are of different physical types.";
                }
                return errors;
            }
        }

        public override Dictionary<string, string> Messages
        {
            get
            {
                var messages = new Dictionary<string, string>();
                if (this.Bind<SystemCouplingParticipant>(this.TargetParticipant) is SystemCouplingParticipant target && !target.IsCoSimulation)
                {
                    messages["BetaStaticTarget"] = "Transfers to a static data participant are a Beta feature.";
                }
                var settings = this.Bind<DataTransferSettingsEntity>(this.TransferSettings);
                if (settings != null && settings.Ramping != RampingType.None)
                {
                    messages["ExpertRamping"] = "Ramping is an Expert setting.";
                }
                return messages;
            }
        }

        public override State ObjectState
        {
            get
            {
                if (this.IsSuppressed)
                {
                    return State.UpToDate;
                }
                var errors = this.Errors;
                return errors.ContainsKey("PhysicalTypeMismatch") ? State.ValidationFailed : errors.Count > 0 ? State.AttentionRequired : State.UpToDate;
            }
        }

        private bool HasMismatchedTypes()
        {
            var source = this.Bind<SystemCouplingVariable>(this.SourceVariable);
            var target = this.Bind<SystemCouplingVariable>(this.TargetVariable);
            return source != null && target != null && source.PhysicalType != target.PhysicalType;
        }
    }

    public class DataTransferSettingsEntity : CouplingEntity
    {
        public override string TypeName
        {
            get { return "DataTransferSettings"; }
        }

        public TransferAtType TransferAt { get; set; }

        public double UnderRelaxationFactor { get; set; } = 1.0;

        public double ConvergenceTarget { get; set; } = 0.01;

        public RampingType Ramping { get; set; }

        public static IList<TransferAtType> GetValidTransferAtOptions
        {
            get { return new List<TransferAtType> { TransferAtType.StartOfIteration, TransferAtType.StartOfStep }; }
        }

        public IList<RampingType> GetValidRampingOptions()
        {
            return new List<RampingType> { RampingType.None, RampingType.LinearToMinimumIteration };
        }

        public override Dictionary<string, string> Errors
        {
            get
            {
                var errors = new Dictionary<string, string>();
                if (this.UnderRelaxationFactor <= 0.0 || this.UnderRelaxationFactor > 1.0)
                {
                    errors["UnderRelaxationFactor"] = "The Under Relaxation Factor must be greater than 0 and at most 1.";
                }
                if (this.ConvergenceTarget <= 0.0)
                {
                    errors["ConvergenceTarget"] = "The Convergence Target must be greater than 0.";
                }
                return errors;
            }
        }
    }

    public class ExecutionControlSettingsEntity : CouplingEntity
    {
        public override string TypeName
        {
            get { return "ExecutionControlSettings"; }
        }

        public int EngineVersion { get; set; } = 1;

        /// <summary>The coupling service input file to run from, when the setup is given as a file.</summary>
        public string CouplingServiceInputFile { get; set; }
    }

    public class SequenceControlEntity : CouplingEntity
    {
        private readonly Dictionary<DataReference, int> sequence = new Dictionary<DataReference, int>();

        public override string TypeName
        {
            get { return "SequenceControl"; }
        }

        /// <summary>Each co-simulation participant's place in the sequence, from 1; new participants go last.</summary>
        public Dictionary<DataReference, int> Sequence
        {
            get
            {
                var participants = this.Container.GetDataObjectsByType<SystemCouplingParticipant>().Where(participant => participant.IsCoSimulation)
                    .Select(participant => participant.GetDataReference()).ToList();
                foreach (var gone in this.sequence.Keys.Where(key => !participants.Contains(key)).ToList())
                {
                    this.sequence.Remove(gone);
                }
                foreach (var participant in participants.Where(p => !this.sequence.ContainsKey(p)))
                {
                    this.sequence[participant] = this.sequence.Count + 1;
                }
                return this.sequence;
            }
        }

        public int[] GetValidSequenceOptions()
        {
            return Enumerable.Range(1, this.Sequence.Count).ToArray();
        }

        public KeyValuePair<DataReference, int> GetSequenceEntry(int index)
        {
            return this.Sequence.ElementAt(index);
        }
    }

    public class ExpertSettingsEntity : CouplingEntity
    {
        /// <summary>The expert parameters there are, with their values (none: any text); the first value is the default.</summary>
        private static readonly Dictionary<string, string[]> Parameters = new Dictionary<string, string[]>
        {
            { "DiagnosticLevel", new[] { "0", "1", "2" } },
            { "MappingType", new[] { "ProfilePreserving", "Conservative" } },
            { "ScratchDirectory", null },
        };

        public override string TypeName
        {
            get { return "ExpertSettings"; }
        }

        /// <summary>The parameters the user added, with their values.</summary>
        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        /// <summary>The parameters that can still be added.</summary>
        public Melmedex.Utilities.Collections.Set<string> AvailableParameterOptions
        {
            get { return new Melmedex.Utilities.Collections.Set<string>(Parameters.Keys.Where(key => !this.Settings.ContainsKey(key))); }
        }

        public static string GetDefaultValue(string parameter)
        {
            return Parameters.TryGetValue(parameter, out var values) && values != null ? values[0] : string.Empty;
        }

        public List<string> GetValueOptions(string parameter)
        {
            return Parameters.TryGetValue(parameter, out var values) && values != null ? values.ToList() : null;
        }

        public string GetParameterValue(string parameter)
        {
            return this.Settings.TryGetValue(parameter, out string value) ? value : null;
        }

        public override Dictionary<string, string> Errors
        {
            get
            {
                var errors = new Dictionary<string, string>();
                foreach (var setting in this.Settings)
                {
                    var options = this.GetValueOptions(setting.Key);
                    if (options != null && !options.Contains(setting.Value))
                    {
                        errors[setting.Key] = "'" + setting.Value + "' is not a valid value of " + setting.Key + ".";
                    }
                }
                return errors;
            }
        }
    }

    public class IntermediateResultFilesOutputControls : CouplingEntity
    {
        public override string TypeName
        {
            get { return "IntermediateResultFilesOutputControls"; }
        }

        public static readonly Dictionary<OutputFrequencyType, string> OutputFrequencyStrings = new Dictionary<OutputFrequencyType, string>
        {
            { OutputFrequencyType.LastStep, "Last Step" },
            { OutputFrequencyType.EveryStep, "Every Step" },
            { OutputFrequencyType.StepInterval, "Step Interval" },
        };

        public static readonly Dictionary<string, string> PropertyLabels = new Dictionary<string, string>
        {
            { "OutputFrequency", "Output Frequency" },
            { "StepInterval", "Step Interval" },
        };

        public OutputFrequencyType OutputFrequency { get; set; }

        public int StepInterval { get; set; } = 1;

        /// <summary>The interval is shown only when output is written at an interval.</summary>
        public List<string> GetVisibleProperties()
        {
            var keys = new List<string> { "OutputFrequency" };
            if (this.OutputFrequency == OutputFrequencyType.StepInterval)
            {
                keys.Add("StepInterval");
            }
            return keys;
        }

        public override Dictionary<string, string> Errors
        {
            get
            {
                var errors = new Dictionary<string, string>();
                if (this.OutputFrequency == OutputFrequencyType.StepInterval && this.StepInterval < 1)
                {
                    errors["StepInterval"] = "The Step Interval must be at least 1.";
                }
                return errors;
            }
        }
    }
}

// Stand-in for the coupling core add-in's entry class: component states of the coupling containers.
namespace Melmedex.MultiphysicsCoupling.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core.Rules;
    using Melmedex.ProjectSchematic;

    public static class Addin
    {
        public static Melmedex.MultiphysicsCoupling.Core.Chart.SceneGraphicsFactory GraphicsFactory { get; } = new Melmedex.MultiphysicsCoupling.Core.Chart.SceneGraphicsFactory();

        /// <summary>Charts are shown for a Solution whose Setup runs on coupling engine version 1.</summary>
        public static bool ShowCharts(DataContainerReference solution)
        {
            var setup = Melmedex.MultiphysicsCoupling.Core.Commands.CommandUtilities.GetOtherCouplingContainer(solution, "Setup");
            var control = setup == null ? null : CouplingData.Get(CurrentContext.AsQueryContext.Project, setup)
                .GetDataObjectsByType<Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects.ExecutionControlSettingsEntity>().FirstOrDefault();
            return control != null && control.EngineVersion == 1;
        }

        public static State GetComponentDisplayState(DataContainerReference container)
        {
            return container.Type == SCConstants.SolutionContainerType ? CouplingRun.DisplayState(container) : GetComponentState(container);
        }

        /// <summary>A Setup whose entities need attention says so; otherwise the component's own state.</summary>
        public static State GetComponentState(DataContainerReference container)
        {
            if (container == null || !container.IsAlive)
            {
                return State.None;
            }
            if (container.Type == SCConstants.SetupContainerType)
            {
                var messages = new List<string>();
                SCRulesManager.CheckSCSetupEntitiesStates(container, messages, new List<string>());
                if (messages.Count > 0)
                {
                    return State.AttentionRequired;
                }
            }
            var component = Schematic.GetComponent(CurrentContext.AsQueryContext.Project, container);
            return component == null ? State.None : component.State;
        }
    }
}

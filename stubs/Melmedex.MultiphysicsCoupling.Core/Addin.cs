// Stand-in for the coupling core add-in's entry class: component states of the coupling containers.
namespace Melmedex.MultiphysicsCoupling.Core
{
    using System.Collections.Generic;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.MultiphysicsCoupling.Core.Rules;
    using Melmedex.ProjectSchematic;

    public static class Addin
    {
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

// Stand-in for the host infrastructure's message publishing: messages go to the host's message list.
namespace Melmedex.Addins.Infrastructure.StaticHelpers
{
    using System;
    using Melmedex.Core.Messaging;

    public static class ErrorHelper
    {
        /// <summary>Raised for each published message, so the host can show it.</summary>
        public static event Action<MessageType, string> Published;

        public static void PublishInfoMessage(string message)
        {
            Published?.Invoke(MessageType.Info, message);
        }

        public static void PublishWarningMessage(string message)
        {
            Published?.Invoke(MessageType.Warning, message);
        }
    }
}

namespace Melmedex.Addins.Infrastructure.StaticHelpers
{
    using System;
    using System.IO;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.UI.Toolkit;

    public static class PathHelper
    {
        /// <summary>Where the host keeps its add-ins: three folders above the running program.</summary>
        public static string AddinsBaseDirectory
        {
            get { return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..")); }
        }
    }

    public static class UIHelpers
    {
        /// <summary>The container of that type selected in the view, e.g. a schematic cell.</summary>
        public static DataContainerReference GetSelectedContainerByEntityType(Melmedex.UI.Views.View view, Project project, string type)
        {
            var container = view?.GetSingleUISelection<DataContainerReference>();
            return container != null && project.GetContainerType(container) == type ? container : null;
        }

        /// <summary>Asks whether to refresh the upstream data first; the user's queued answer decides.</summary>
        public static bool PromptToRefreshUpstreamData()
        {
            return DialogAnswers.NextResult("Question: The upstream data has changed. Refresh it before editing?", DialogResult.No) == DialogResult.Yes;
        }
    }
}

namespace Melmedex.Addins.Infrastructure.StaticHelpers
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.ProjectSchematic;
    using Melmedex.ProjectSchematic.Queries;
    using Melmedex.UI.Views;

    public static class StateSignalingHelper
    {
        /// <summary>What the cell signals: None while it is up to date, else the state it shows.</summary>
        public static State GetCellState(IQueryContext context, DataContainerReference container)
        {
            var component = Schematic.GetComponent(context.Project, container);
            if (component == null)
            {
                return State.None;
            }
            State state = GetComponentDisplayStateQuery.InvokeAndWait(context, component.GetDataReference()).State;
            return state == State.UpToDate ? State.None : state;
        }
    }

    public static class ProjectHierarchyHelper
    {
        /// <summary>The container's cells, each with the containers whose data flows into it.</summary>
        public static Dictionary<DataReference, ReadOnlyCollection<DataContainerReference>> GetSourcesForContainer(IQueryContext context, DataContainerReference container)
        {
            return Schematic.GetComponents(context.Project).Where(component => component.DataContainer == container)
                .ToDictionary(component => component.GetDataReference(), component => component.Sources.ToList().AsReadOnly());
        }
    }
}

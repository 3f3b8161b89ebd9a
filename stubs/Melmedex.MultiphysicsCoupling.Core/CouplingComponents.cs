// Stand-in for the coupling core's components: where a coupling system's files are kept.
namespace Melmedex.MultiphysicsCoupling.Core
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Melmedex.Core.Commands;
    using Melmedex.Core.DataModel.ProjectSystem;

    public enum ContainerType
    {
        Setup,
        Solution,
    }

    public class FilesHandler
    {
        public FilesHandler(string addinDirectory)
        {
            this.AddinDirectory = addinDirectory;
        }

        /// <summary>The log file's name in the run's working folder.</summary>
        public string ScratchSCLFileName
        {
            get { return "scLog.scl"; }
        }

        /// <summary>The Solution's own folder in the project, e.g. "project/SYS/SC".</summary>
        public string AddinDirectory { get; }
    }

    public class CouplingComponent
    {
        public CouplingComponent(DataContainerReference container)
        {
            this.Container = container;
        }

        public DataContainerReference Container { get; }
    }

    public class CouplingSolutionComponent : CouplingComponent
    {
        public CouplingSolutionComponent(DataContainerReference container)
            : base(container)
        {
            var project = CurrentContext.AsQueryContext.Project;
            this.FilesHandler = new FilesHandler(Path.Combine(project.FileManager.ProjectDirectory, project.GetUniqueSystemDirectoryName(container), "SC"));
        }

        public FilesHandler FilesHandler { get; }
    }

    public class CouplingComponentsFactory
    {
        public static CouplingComponentsFactory Instance { get; } = new CouplingComponentsFactory();

        public CouplingComponent GetComponent(DataContainerReference container)
        {
            return container.Type == SCConstants.SolutionContainerType ? new CouplingSolutionComponent(container) : new CouplingComponent(container);
        }
    }

    public static class CouplingProjectExtensions
    {
        /// <summary>The first of the open containers that is a coupling container of the kind.</summary>
        public static DataContainerReference GetOtherCouplingContainer(this Project project, IEnumerable<DataContainerReference> openContainers, ContainerType type)
        {
            string containerType = type == ContainerType.Setup ? SCConstants.SetupContainerType : SCConstants.SolutionContainerType;
            return openContainers.FirstOrDefault(container => container.Type == containerType);
        }
    }
}

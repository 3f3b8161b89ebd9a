// Stand-in for the host application's command and query contexts of the open project; locks do nothing.
namespace Melmedex.Core.Commands
{
    using System;
    using Melmedex.Core.DataModel.ProjectSystem;

    public interface IQueryContext : IExecutionContext
    {
        IDisposable ContainerReadLock(DataContainerReference container);

        IDisposable SuspendContainerLock(DataContainerReference container);
    }

    public interface IExecutionContext
    {
        Project Project { get; }
    }

    public interface IProtectedContext : IQueryContext
    {
    }

    public interface IFullContext : IQueryContext
    {
    }

    public interface ICommandContext : IFullContext, IProtectedContext
    {
        IDisposable DisableRecording();
    }

    /// <summary>The one context of the open project, for queries and commands alike.</summary>
    public class ProjectContext : ICommandContext, IExecutionContext, IProtectedContext
    {
        public ProjectContext(Project project)
        {
            this.Project = project;
        }

        public Project Project { get; }

        public IDisposable ContainerReadLock(DataContainerReference container)
        {
            return new NoLock();
        }

        public IDisposable SuspendContainerLock(DataContainerReference container)
        {
            return new NoLock();
        }

        public IDisposable DisableRecording()
        {
            return new NoLock();
        }

        private sealed class NoLock : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }

    public static class CurrentContext
    {
        private static ProjectContext context;

        public static IQueryContext AsQueryContext
        {
            get { return context; }
        }

        public static ICommandContext AsCommandContext
        {
            get { return context; }
        }

        /// <summary>Opens a project: its context becomes the current one.</summary>
        public static void Open(Project project)
        {
            context = new ProjectContext(project);
        }
    }
}

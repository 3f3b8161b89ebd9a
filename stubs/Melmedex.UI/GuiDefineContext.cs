// Stand-in for the host application's GUI definition context: registers an add-in's operations and views.
namespace Melmedex.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using Melmedex.UI.Attributes;
    using Melmedex.UI.Views;
    using Melmedex.UI.Workspaces;

    public class GuiDefineContext
    {
        public List<string> ImageDirectories { get; } = new List<string>();

        /// <summary>Registers the calling assembly's [GuiOperation] classes and [RegisterView] views.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterAllFromExecutingAssembly()
        {
            Assembly assembly = Assembly.GetCallingAssembly();
            UIManager.Instance.ContextMenuManager.RegisterOperations(assembly);
            foreach (Type type in assembly.GetTypes().Where(type => type.GetCustomAttribute<RegisterViewAttribute>() != null))
            {
                Type viewType = type;
                Workspace.RegisterViewFactory(type.GetCustomAttribute<RegisterViewAttribute>().ViewName, name => (View)Activator.CreateInstance(viewType, name));
            }
        }

        public void RegisterImageDirectory(string directory)
        {
            this.ImageDirectories.Add(directory);
        }
    }
}

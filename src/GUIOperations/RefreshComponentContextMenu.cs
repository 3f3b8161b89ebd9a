/*
 * Refresh context-menu operation for the Solution node of the Data view. The callback shows the
 * entry for a single selected Solution tag and enables it when CanEnable agrees; Invoke repeats
 * the lookup and runs RefreshComponentCommand. Both paths resolve the target through a
 * GetContainerReference overload. That overload needs the same selection and returns the current
 * tab's source only when it is a Setup container. From that container the code goes to its first
 * component, then to the owning system, then to the system's Solution component.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.ProjectSystem;
    using Melmedex.Core.Locale;
    using Melmedex.MultiphysicsCoupling.GUI.Models;
    using Melmedex.ProjectSchematic.Commands;
    using Melmedex.ProjectSchematic.Queries;
    using Melmedex.UI;
    using Melmedex.UI.Attributes;
    using Melmedex.UI.Toolkit;
    using Melmedex.UI.Views;
    using System;
    using System.Collections.ObjectModel;

    [GuiOperation("Refresh", ImageName="refresh", AllowNestedOperations=true, IsNestableOperation=false), ContextMenuEntry(Priority=30.5f), Visibility(AttributeOptions.DisqualifyOnNonDesignDocument | AttributeOptions.DisqualifyIfEditIsDisallowed | AttributeOptions.DisqualifyOnReadOnlyProject)]
    public class RefreshComponentContextMenu : GuiOperation
    {
        public override void GuiItemCallBack(GuiInformationContext context)
        {
            context.Visible = context.Enabled = false;
            if ((context.View != null) && (context.View.Name == "Data"))
            {
                SCTagInfo selectedTag = context.View.GetSingleUISelection<SCTagInfo>();
                if ((selectedTag != null) && (selectedTag.NodeType == SCTreeNodeType.Solution))
                {
                    context.Visible = true;
                    // A Solution tag on a tab whose source is not a Setup container leaves the
                    // entry visible but disabled.
                    if (GetContainerReference(context) != null)
                    {
                        if (this.CanEnable(context))
                        {
                            context.Enabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the Solution component can be updated, its display state is Dirty
        /// and its system is not in use; for example, a Dirty component on a system in use gives
        /// false. Being internal virtual, it can be overridden inside the assembly.
        /// </summary>
        internal virtual bool CanEnable(GuiInformationContext context)
        {
            DataContainerReference containerReference = GetContainerReference(context);
            if (containerReference == null)
            {
                return false;
            }
            // The container's first component is used to find the owning system.
            ReadOnlyCollection<DataReference> components = GetComponentsForContainerQuery.InvokeAndWait(context.QueryContext, containerReference, false);
            DataReference system = GetSystemForComponentQuery.InvokeAndWait(context.QueryContext, components[0]);
            DataReference component = GetComponentQuery.InvokeAndWait(context.QueryContext, system, "Solution");
            if ((!CanUpdateComponentQuery.InvokeAndWait(context.QueryContext, component, false) || (GetComponentDisplayStateQuery.InvokeAndWait(context.QueryContext, component).State != ProjectSchematic.State.Dirty)) || IsSystemInUseQuery.InvokeAndWait(context.QueryContext, system))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Overload for the callback context; it mirrors the GuiOperationContext overload below
        /// because the two context types are separate.
        /// </summary>
        private static DataContainerReference GetContainerReference(GuiInformationContext context)
        {
            if ((context.View != null) && (context.View.Name == "Data"))
            {
                SCTagInfo selectedTag = context.View.GetSingleUISelection<SCTagInfo>();
                if ((selectedTag != null) && (selectedTag.NodeType == SCTreeNodeType.Solution))
                {
                    // A missing workspace, current tab or tab source gives null instead of an
                    // exception.
                    if (((context == null) || (context.Workspace == null)) || ((context.Workspace.CurrentTab == null) || (context.Workspace.CurrentTab.Source == null)))
                    {
                        return null;
                    }
                    return GetContainerReference(context.Workspace.CurrentTab.Source);
                }
            }
            return null;
        }

        private static DataContainerReference GetContainerReference(GuiOperationContext context)
        {
            if ((context.View != null) && (context.View.Name == "Data"))
            {
                SCTagInfo selectedTag = context.View.GetSingleUISelection<SCTagInfo>();
                if ((selectedTag != null) && (selectedTag.NodeType == SCTreeNodeType.Solution))
                {
                    if (((context == null) || (context.Workspace == null)) || ((context.Workspace.CurrentTab == null) || (context.Workspace.CurrentTab.Source == null)))
                    {
                        return null;
                    }
                    return GetContainerReference(context.Workspace.CurrentTab.Source);
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts only a DataContainerReference whose type is the coupling Setup; any other
        /// source, null included, gives null.
        /// </summary>
        private static DataContainerReference GetContainerReference(object source)
        {
            if ((source is DataContainerReference containerReference) && (containerReference.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Setup"))
            {
                return containerReference;
            }
            return null;
        }

        public override void Invoke(GuiOperationContext context)
        {
            DataContainerReference containerReference = GetContainerReference(context);
            if (containerReference != null)
            {
                // The same container-to-Solution-component walk as CanEnable, but through the
                // command context that the refresh command runs with.
                ReadOnlyCollection<DataReference> components = GetComponentsForContainerQuery.InvokeAndWait(context.CommandContext, containerReference, false);
                DataReference system = GetSystemForComponentQuery.InvokeAndWait(context.CommandContext, components[0]);
                DataReference component = GetComponentQuery.InvokeAndWait(context.CommandContext, system, "Solution");
                RefreshComponentCommand.InvokeAndWait(context.CommandContext, component);
            }
        }
    }
}

/*
 * Updates the Solution component of the system that owns the current setup tab. The container is
 * taken from the current tab's source only when that source is a DataContainerReference of the
 * setup type. Invoke walks container to components, from the first component to its system, and
 * from the system to the component named "Solution". It then runs UpdateComponentCommand and
 * waits. GuiItemCallBack shows the button when a container is found and enables it when CanEnable
 * passes and Addin.IsDesignPointUpdating is false. The virtual lookups let UpdateContextMenu
 * narrow where the container may come from.
 */
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.ProgressMonitoring;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.UI;
using Melmedex.ProjectSchematic.Queries;
using Melmedex.ProjectSchematic.Commands;
using Melmedex.UI.Attributes;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    ///<summary>
    ///Gui Operation to trigger UpdateComponentCommand for solution container
    ///</summary>
    [GuiOperation("Update", ImageName = "lightningYellow", AllowNestedOperations = true, IsNestableOperation = true)]
    [ToolbarButton(
    Priority = 5.2f,
    ToolTipText = "Read modified inputs and generate outputs")]
    [Visibility(AttributeOptions.DataViewSelection)]
    [ApplicableView(TabSourceType = "Melmedex.MultiphysicsCoupling.Core.Addin:Setup")]
    public class UpdateSolution : GuiOperation
    {
        ///<inheritdoc/>
        public override void Invoke(GuiOperationContext context)
        {
            // A null container, such as a tab whose source is not a setup container, makes Invoke
            // return without doing anything.
            DataContainerReference dataContainerReference = GetContainerReference(context);
            if (dataContainerReference == null)
            {
                return;
            }

            IProgressMonitor progressMonitor = new Melmedex.UI.ProgressMonitor(true);
            var components = GetComponentsForContainerQuery.InvokeAndWait(context.CommandContext, dataContainerReference);
            // The system is found from the first component of the setup container, and its
            // Solution component is then looked up by name, so the update targets the solution
            // component rather than the setup.
            DataReference dataReferenceSystem = GetSystemForComponentQuery.InvokeAndWait(context.CommandContext, components[0]);
            DataReference dataReferenceComponent = GetComponentQuery.InvokeAndWait(context.CommandContext, dataReferenceSystem, "Solution");
            // The command runs asynchronously, but Invoke blocks until it suspends or completes.
            UpdateComponentCommand.InvokeAsync(context.CommandContext, progressMonitor, dataReferenceComponent).WaitForSuspendOrComplete();
        }

        ///<inheritdoc/>

        public override void GuiItemCallBack(GuiInformationContext context)
        {
            context.Visible = context.Enabled = false;
            if (GetContainerReference(context) != null)
            {
                context.Visible = true;
                if (CanEnable(context) && !Addin.IsDesignPointUpdating)
                {
                    context.Enabled = true;
                }
            }
        }

        //Finds the solution container reference
        internal virtual DataContainerReference GetContainerReference(GuiInformationContext context)
        {
            // Any null link in the workspace, tab and source chain yields null, which hides the
            // button.
            if (context == null || context.Workspace == null || context.Workspace.CurrentTab == null || context.Workspace.CurrentTab.Source == null)
            {
                return null;
            }
            return GetContainerReference(context.Workspace.CurrentTab.Source);
        }

        internal virtual DataContainerReference GetContainerReference(GuiOperationContext context)
        {
            if (context == null || context.Workspace == null || context.Workspace.CurrentTab == null || context.Workspace.CurrentTab.Source == null)
            {
                return null;
            }
            return GetContainerReference(context.Workspace.CurrentTab.Source);
        }

        internal virtual bool CanEnable(GuiInformationContext context)
        {
            // Without a setup container there is nothing to check, so the button stays disabled.
            DataContainerReference dataContainerReference = GetContainerReference(context);
            if (dataContainerReference == null)
            {
                return false;
            }

            // The components are queried for the SCTree model's container reference, then resolved
            // to the system and its "Solution" component, in the same way as Invoke.
            SCTreeModel scTreeModel = SCTreeModel.GetSCTreeModel(context.Workspace);
            var components = GetComponentsForContainerQuery.InvokeAndWait(context.QueryContext, scTreeModel.ContainerReference);
            DataReference dataReferenceSystem = GetSystemForComponentQuery.InvokeAndWait(context.QueryContext, components[0]);
            DataReference dataReferenceComponent = GetComponentQuery.InvokeAndWait(context.QueryContext, dataReferenceSystem, "Solution");

            // The update is refused unless the update query allows the Solution component.
            if (!CanUpdateComponentQuery.InvokeAndWait(context.QueryContext, dataReferenceComponent, false))
            {
                return false;
            }

            // A system that the query reports as in use also blocks enablement, even when the
            // component itself could be updated.
            if (IsSystemInUseQuery.InvokeAndWait(context.QueryContext, dataReferenceSystem))
            {
                return false;
            }

            return true;
        }

        private static DataContainerReference GetContainerReference(object source)
        {
            // The as cast gives null for any other source type, and a container reference of any
            // type other than setup is rejected as well.
            DataContainerReference dataContainerReference = source as DataContainerReference;
            if (dataContainerReference != null && dataContainerReference.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Setup")
            {
                return dataContainerReference;
            }

            return null;
        }
    }
}

/*
 * Resumes the solve of a multiphysics solution container from three entry points: the project
 * schematic context menu, the setup tree context menu and the setup tab toolbar button. Each
 * subclass's GuiItemCallBack decides visibility from its own view and selection, and enables the
 * item only when the container's display state is SolveRequired. All three share one Invoke. It
 * resolves the container through the virtual GetSolutionDataContainerReference, so each entry
 * point finds the container the same way its callback did. It then looks up the container's
 * components and runs UpdateComponentCommand on the first one with the continue-calculation flag
 * set.
 */
using System;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI;
using Melmedex.UI;
using Melmedex.UI.Interfaces;
using Melmedex.UI.Attributes;
using Melmedex.ProjectSchematic.Commands;
using Melmedex.ProjectSchematic.Queries;
using Melmedex.Addins.Infrastructure.StaticHelpers;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    /// <summary>
    /// Base class for Continue calculation operation.
    /// </summary>
    public abstract class ContinueCalculationBase : IGuiOperation, IGuiOperationContainer
    {

        /// <summary>
        /// Registers when to enable continue calculation
        /// </summary>
        public abstract void GuiItemCallBack(GuiInformationContext context);
        /// <summary>
        /// Implements the continue calculation feature for solution container.
        /// </summary>
        public void Invoke(GuiOperationContext context)
        {
            // The container comes from the virtual lookup, so the setup tree and toolbar
            // subclasses use their helper-based override here; a null result makes the operation a
            // silent no-op.
            DataContainerReference dataContainerReference = GetSolutionDataContainerReference(context);
            if (dataContainerReference == null)
            {
                return;
            }

            // Only the first component is used later; an empty result is treated as an
            // inconsistent project and raises an exception instead of returning quietly.
            var components = GetComponentsForContainerQuery.InvokeAndWait(context.CommandContext, dataContainerReference);
            if (components.Count == 0)
            {
                throw new InvalidOperationException("Cannot find component for container.");
            }

            // Both abort and interrupt are allowed, so the user can stop the resumed solve from
            // the progress display.
            ProgressMonitor progressMonitor = new ProgressMonitor
            {
                CanAbort = true,
                CanInterrupt = true
            };

            // updateDownstream false keeps the update to this one component, and
            // doContinueCalculation true selects the continue behaviour; the call blocks Invoke
            // until the command either suspends or completes, with a ResumeWithinGuiOperation
            // passed for the suspended case.
            UpdateComponentCommand.InvokeAsync(
                context.CommandContext,
                progressMonitor,
                components[0],
                updateDownstream: false,
                doContinueCalculation: true).WaitForSuspendOrComplete(new ResumeWithinGuiOperation());
        }

        /// <summary>
        /// Condition to enable the continue calculation
        /// </summary>
        protected static bool CanEnableContinueCalculation(DataContainerReference dataContainerReference)
        {
            // The display state is read through the Core add-in; any state other than
            // SolveRequired leaves a visible item disabled.
            ProjectSchematic.State state = Melmedex.MultiphysicsCoupling.Core.Addin.GetComponentDisplayState(dataContainerReference);
            return state == ProjectSchematic.State.SolveRequired;
        }

        /// <summary>
        /// Gets the solution container ref - out solution container ref
        /// </summary>
        protected virtual DataContainerReference GetSolutionDataContainerReference(GuiOperationContext context)
        {
            // The base lookup takes the container selected in the current view, filtered by the
            // solution entity type string; only the project schematic subclass keeps this version.
            return UIHelpers.GetSelectedContainerByEntityType(context.View, context.Project, "Melmedex.MultiphysicsCoupling.Core.Addin:Solution");
        }
    }

    /// <summary>
    /// Defines the context menu of solution cell on project scheme view
    /// </summary>
    [GuiOperation("Continue Calculation", ImageName = "lightningYellow", AllowNestedOperations = true, IsNestableOperation = false)]
    [Visibility(AttributeOptions.AnySelection)]
    [ContextMenuEntry(Priority = 53.01f)]
    public class ContinueCalculationPSContextMenu : ContinueCalculationBase
    {
        /// <inheritdoc/>
        public override void GuiItemCallBack(GuiInformationContext context)
        {
            // Both flags are cleared first, so every path that fails a check leaves the item
            // hidden and disabled.
            context.Visible = context.Enabled = false;

            if (context.View.Name == "ProjectSchematic")
            {
                var containerSelection = context.View.GetSingleUISelection<DataContainerReference>();

                // The selected container must be of the solution type; a null selection stops
                // here.
                if (containerSelection != null && containerSelection.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Solution")
                {
                    // A component selection must also be present; once both are found the item is
                    // shown, and the solve state alone decides enablement.
                    var componentSelection = context.View.GetSingleUISelection<ProjectSchematic.IComponentSelection>();
                    if (componentSelection != null)
                    {
                        context.Visible = true;
                        context.Enabled = CanEnableContinueCalculation(containerSelection);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Defines the context menu of solution cell on setup tree view
    /// </summary>
    [GuiOperation("Continue Calculation", ImageName = "lightningYellow", AllowNestedOperations = true, IsNestableOperation = false)]
    [Visibility(AttributeOptions.AnySelection)]
    [ContextMenuEntry(Priority = 30.41f)]
    public class ContinueCalculationSCContextMenu : ContinueCalculationBase
    {
        /// <inheritdoc/>
        public override void GuiItemCallBack(GuiInformationContext context)
        {
            context.Visible = context.Enabled = false;

            // The view is null-checked here, unlike the schematic variant, and only the view named
            // Data qualifies.
            if (context.View != null && context.View.Name == "Data")
            {
                // Only a setup tree node of type Solution can show this entry.
                var sctagInfo = context.View.GetSingleUISelection<SCTagInfo>();
                if (sctagInfo != null && sctagInfo.NodeType == SCTreeNodeType.Solution)
                {
                    // The container is resolved with the same helper that the Invoke override
                    // uses, so the state checked here belongs to the container that Invoke will
                    // continue.
                    var dataContainerReference = Utils.GetSolutionContainerReference(context);
                    if (dataContainerReference != null)
                    {
                        context.Visible = true;
                        context.Enabled = CanEnableContinueCalculation(dataContainerReference);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the solution container ref - out solution container ref
        /// </summary>
        protected override DataContainerReference GetSolutionDataContainerReference(GuiOperationContext context)
        {
            return Utils.GetSolutionContainerReference(context);
        }
    }

    /// <summary>
    /// Defines the continue calculation toolbar button of the setup tab.
    /// </summary>
    [GuiOperation("Continue Calculation", ImageName = "lightningYellow", AllowNestedOperations = true, IsNestableOperation = false)]
    [Visibility(AttributeOptions.DataViewSelection)]
    [ToolbarButton(Priority = 5.3f)]
    [ApplicableView(TabSourceType = "Melmedex.MultiphysicsCoupling.Core.Addin:Setup")]
    public class ContinueCalculationSCToolBarButton : ContinueCalculationBase
    {
        /// <inheritdoc/>
        public override void GuiItemCallBack(GuiInformationContext context)
        {
            context.Visible = context.Enabled = false;
            // No selection check is made; the item appears whenever the helper resolves a solution
            // container for this context.
            var dataContainerReference = Utils.GetSolutionContainerReference(context);
            if (dataContainerReference != null)
            {
                context.Visible = true;
                context.Enabled = CanEnableContinueCalculation(dataContainerReference);
            }
        }

        /// <summary>
        /// Gets the solution container ref - out solution container ref
        /// </summary>
        protected override DataContainerReference GetSolutionDataContainerReference(GuiOperationContext context)
        {
            return Utils.GetSolutionContainerReference(context);
        }
    }
}

using System;
using System.Globalization;

using Melmedex.UI.Attributes;

using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Commands;

using Melmedex.ProjectSchematic.Commands;

using Melmedex.ProjectSchematic.Queries;

using StaticHelpers = Melmedex.Addins.Infrastructure.StaticHelpers;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
	/// <summary>
	/// GUI command for editing the setup phase.
	/// </summary>
	[GuiOperation("Edit...", ImageName = "Edit", IsNestableOperation = true)]
	[ContextMenuEntry(IsDefault = true, Priority = 1.0f)]
	// Selectable, ProjectIsOpen, NotRunning
	[Visibility(AttributeOptions.Selectable | AttributeOptions.ProjectIsOpen | AttributeOptions.NotRunning)]
	public class EditCouplingSetup : Melmedex.UI.Interfaces.IGuiOperation, Melmedex.UI.Interfaces.IGuiOperationContainer
	{
		/// <summary>
		/// This command is used to focus on a selected setup phase (by double-clicking).
		/// It acts like a single/double click on the "Edit..." item in the context menu.
		/// </summary>
		/// <param name="context">GUI operation context</param>
		public void Invoke(Melmedex.UI.GuiOperationContext context)
		{
			// Only the user-scope variable is read, so process or machine-level settings of the
			// same name are ignored.
			string wbNoUi = Environment.GetEnvironmentVariable(
				"WB_SYSTEMCOUPLING_NO_UI",
				EnvironmentVariableTarget.User);

			// A non-numeric value counts as not 1; a value of 1 switches to
			// picking an input file instead of opening the editor.
			if (!string.IsNullOrEmpty(wbNoUi) &&
				int.TryParse(wbNoUi, NumberStyles.Integer, CultureInfo.InvariantCulture, out int noUi) && noUi == 1)
			{
				string sinfFilePath;
				var result = Melmedex.UI.Toolkit.FileDialog.ShowOpenDialog(
					null,
					out sinfFilePath,
					"Select coupling service input file");
				if (result == Melmedex.UI.Toolkit.DialogResult.OK)
				{
					// A null selection is passed on as it is; only the interactive branch checks
					// for null.
					var setupContainer = context.View.Workspace.GetView(
						"ProjectSchematic", true).
						GetSingleUISelection<DataContainerReference>();
					SetCouplingServiceInputFile.InvokeAndWait(context.CommandContext,
						setupContainer, sinfFilePath);
				}
			}
			else
			{
				var setupContainer = context.View.Workspace.GetView(
					"ProjectSchematic", true)
					.GetSingleUISelection<DataContainerReference>();

				if (setupContainer != null)
				{
					// when the setup component is out of date, offer to refresh the upstream data
					if (Melmedex.MultiphysicsCoupling.Core.Addin.GetComponentState(setupContainer) == ProjectSchematic.State.StateOutOfDate &&
						StaticHelpers.UIHelpers.PromptToRefreshUpstreamData())
					{
						var components = GetComponentsForContainerQuery.InvokeAndWait(
							context.CommandContext, setupContainer, false);

						if (components.Count > 0)
						{
							// Only the first component returned for the container is refreshed.
							RefreshComponentCommand.InvokeAndWait(context.CommandContext, components[0]);
						}
					}

					// The editor opens whether or not the refresh was accepted or done.
					Addin.EditContainer(context, setupContainer);
				}
			}
		}

		/// <summary>
		/// Called when the context menu is about to be displayed. The add-in can then query what operations should be visible and editable.
		/// This command is then visible if a coupling component is selected.
		/// </summary>
		/// <param name="context">GUI operation context</param>
		public void GuiItemCallBack(Melmedex.UI.GuiInformationContext context)
		{
			context.Visible = Addin.IsSetupComponentSelected(context.View,
				context.QueryContext.Project);

			// Enabled is set only when visible; otherwise it keeps whatever value the context
			// already had.
			if (context.Visible)
			{
				context.Enabled = true;
			}
		}
	}
}

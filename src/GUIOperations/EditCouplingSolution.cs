using System;
using System.Globalization;

using Melmedex.UI.Attributes;

using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.MultiphysicsCoupling.Core;

namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
	/// <summary>
	/// GUI command for editing the solution phase.
	/// </summary>
	[GuiOperation("Edit...", ImageName = "Edit", IsNestableOperation = true)]
	[ContextMenuEntry(IsDefault = true)]
	// Selectable, ProjectIsOpen, NotRunning
	[Visibility(AttributeOptions.Selectable | AttributeOptions.ProjectIsOpen | AttributeOptions.NotRunning)]
	public class EditCouplingSolution : Melmedex.UI.Interfaces.IGuiOperation, Melmedex.UI.Interfaces.IGuiOperationContainer
	{
		/// <summary>
		/// This command is used to focus on a selected solution phase (by double-clicking).
		/// It acts like a single/double click on the "Edit..." item in the context menu.
		/// </summary>
		/// <param name="context">GUI operation context</param>
		public void Invoke(Melmedex.UI.GuiOperationContext context)
		{
			string wbNoUi = Environment.GetEnvironmentVariable(
				"WB_SYSTEMCOUPLING_NO_UI",
				EnvironmentVariableTarget.User);

			// This is the inverse of the setup check, so in no-UI mode the solution edit does
			// nothing. A non-numeric value counts as not 1.
			if (string.IsNullOrEmpty(wbNoUi) ||
				!int.TryParse(wbNoUi, NumberStyles.Integer, CultureInfo.InvariantCulture, out int noUi) || noUi != 1)
			{
				var solutionContainer = context.View.Workspace.GetView(
					"ProjectSchematic", true).
					GetSingleUISelection<DataContainerReference>();
				// No null check here, so EditContainer receives whatever the selection returns.
				Addin.EditContainer(context, solutionContainer);
			}
		}

		/// <summary>
		/// Called when the context menu is about to be displayed. The add-in can then query what operations should be visible and editable.
		/// This command is then visible if a coupling component is selected.
		/// </summary>
		/// <param name="context">GUI operation context</param>
		public void GuiItemCallBack(Melmedex.UI.GuiInformationContext context)
		{
			context.Visible = Addin.IsSolutionComponentSelected(context.View,
				context.QueryContext.Project);

			if (context.Visible)
			{
				context.Enabled = true;
			}
		}
	}
}

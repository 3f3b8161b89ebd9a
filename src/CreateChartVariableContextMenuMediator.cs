using Melmedex.UI.Attributes;

using System;
using System.Collections.Generic;
using System.Linq;

using Melmedex.Addins.Infrastructure.Events;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.Locale;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.MultiphysicsCoupling.GUI.GUIOperations;
using CreateChartVariable = Melmedex.MultiphysicsCoupling.GUI.GUIOperations.CreateChartVariable;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.Utilities;
using Melmedex.Utilities.Collections;
using Melmedex.UI;
using Melmedex.UI.ContextMenuManager;
using Melmedex.UI.Interfaces;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.MultiphysicsCoupling.Core.Migration;

namespace Melmedex.MultiphysicsCoupling.GUI
{
	/// <summary>
	/// Handles the intricacies of adding and removing charts
	/// </summary>
	internal class CreateChartVariableContextMenuMediator
	{
		/// <summary>
		/// For good encapsulation, have an interface to be able to get certain data from the Scene Coupling tree.
		/// </summary>
		private Models.SCTreeTableAdapter scTreeTableAdapter;
		
		/// <summary>
		/// Save the instances of these because the underlying infrastructure layer only keeps weak references
		/// </summary>
		private readonly List<EventHandler<FrameworkEventArgs>> eventHandlers = new List<EventHandler<FrameworkEventArgs>>();

		/// <summary>
		/// Simple constructor of this mediator.
		/// </summary>
		/// <param name="scTreeTableAdapter">An instance implementing two methods for accessing the underlying SC tree.</param>
		public CreateChartVariableContextMenuMediator(Models.SCTreeTableAdapter scTreeTableAdapter)
		{
			this.scTreeTableAdapter = scTreeTableAdapter;
		}

		/// <summary>
		/// Register for UI events.
		/// </summary>
		public void HookContextMenuEvents()
		{
			var uiEvents = FrameworkEvents.Instance.UIEvents;

			// The list doubles as a guard, so calling this twice subscribes the handler only once
			// and keeps the delegate strongly referenced.
			if( !this.eventHandlers.Contains( this.UiEvents_ContextMenuShown ) )
			{
				uiEvents.ContextMenuShown += this.UiEvents_ContextMenuShown;
				this.eventHandlers.Add( this.UiEvents_ContextMenuShown );
			}
		}

		/// <summary>
		/// Remove the callback handlers from this instance.
		/// </summary>
		public void DisconnectEvents()
		{
			var uiEvents = FrameworkEvents.Instance.UIEvents;

			// Only unsubscribes when a subscription was recorded, so calling this without a prior
			// hook does nothing.
			if( this.eventHandlers.Contains( this.UiEvents_ContextMenuShown ) )
			{
				uiEvents.ContextMenuShown -= this.UiEvents_ContextMenuShown;
				this.eventHandlers.Remove( this.UiEvents_ContextMenuShown );
			}
		}

		/// <summary>
		/// Simple method for updating context menu entries in case of selected expert settings. Put this in a separate
		/// method for keeping the method structure more understandable. This method must be static because
		/// it must not update the instance variables of this object.
		/// </summary>
		/// <param name="expertSettings">The data reference to the relevant expert settings entity.</param>
		private static void UpdateContextMenuEntriesForExpertSettings( DataReference expertSettings )
		{
			// TryBind's result is used without a null check, so the reference must resolve to an
			// expert settings entity here.
			ExpertSettingsEntity entity = ( Melmedex.Core.Commands.CurrentContext.AsQueryContext.Project ).
				TryBind<ExpertSettingsEntity>( expertSettings );

			Set<string> parameterOptions = entity.AvailableParameterOptions;

			if (parameterOptions != null && parameterOptions.Count > 0)
			{
				List<string> addPropertyRoot = new List<string>();

				// The submenu entity is registered first, with an empty location list, so it sits
				// at the menu root.
				UIManager.Instance.ContextMenuManager.AddDynamicEntity(
					MenuEntityType.MenuWithItemUpdateAction, 
					Melmedex.Core.Locale.Message.Format( "Add Property" ), 
					false,
					null, 
					Addin.Images, 
					1.1f, 
					addPropertyRoot, 
					null,
					false, false);
				// The root path is filled only after the submenu has been added, so the items
				// below are placed under "Add Property".
				addPropertyRoot.Add( Melmedex.Core.Locale.Message.Format( "Add Property" ) );

				float priority = 1.1f;
				List<GuiOperationDisplayInfo> addPropertyOperationForProperty = new List<GuiOperationDisplayInfo>();
				// Each option serves as both the operation argument and the visible label, so the
				// displayed names are the raw option strings.
				foreach( string parameterOption in parameterOptions )
				{
					addPropertyOperationForProperty.Add( new GuiOperationDisplayInfo()
					{
						GuiOperation = new Melmedex.MultiphysicsCoupling.GUI.GUIOperations.AddPropertyGUIOperation( 
							parameterOption, 
							parameterOption,
							null ),
						Name = parameterOption
					} );
				}
				UIManager.Instance.ContextMenuManager.AddDynamicEntities(
					Addin.Images,
					priority,
					addPropertyRoot,
					addPropertyOperationForProperty,
					true );
			}

			// Removal entries are offered only when at least one setting exists; an empty or null
			// settings map adds no "Remove Property" menu.
			if (entity.Settings != null && entity.Settings.Count > 0)
			{
				List<string> removePropertyRoot = new List<string>();

				// Priority 1.2 places "Remove Property" after "Add Property", which uses 1.1.
				UIManager.Instance.ContextMenuManager.AddDynamicEntity(
					MenuEntityType.MenuWithItemUpdateAction,
					Melmedex.Core.Locale.Message.Format( "Remove Property" ),
					false,
					null,
					Addin.Images,
					1.2f,
					removePropertyRoot,
					null,
					false, false);
				removePropertyRoot.Add( Melmedex.Core.Locale.Message.Format( "Remove Property" ) );

				float priority = 1.1f;
				List<GuiOperationDisplayInfo> removePropertyOperationForProperty = new List<GuiOperationDisplayInfo>();
				foreach (string propertyOption in entity.Settings.Keys)
				{
					removePropertyOperationForProperty.Add(new GuiOperationDisplayInfo()
					{
						GuiOperation = new Melmedex.MultiphysicsCoupling.GUI.GUIOperations.RemovePropertyGUIOperation(
							propertyOption,
							propertyOption,
							null),
						Name = propertyOption
					});
				}
				UIManager.Instance.ContextMenuManager.AddDynamicEntities(
					Addin.Images,
					priority,
					removePropertyRoot,
					removePropertyOperationForProperty,
					true);
			}
		}

		/// <summary>
		/// Simple method for updating context menu entries in case of selected convergence chart. Put this in a separate
		/// method for keeping the method structure more understandable. This method must be static because
		/// it must not update the instance variables of this object.
		/// </summary>
		/// <param name="convergenceChart">The data reference to the relevant convergence chart entity.</param>
		private static void UpdateContextMenuEntriesForConvergenceChart( DataReference convergenceChart )
		{
			// First() throws when the coupling container holds no solution connections object, so
			// one must exist for any chart to show a menu.
			var solutionConnections = ( convergenceChart.Container.Project.GetContainerObject(
				convergenceChart.Container, SCConstants.MagicKey ) as DataObjectContainer )
				.GetDataObjectsByType<SolutionConnectionsDataObject>().First();

			var fullNameDisplayNameMap = solutionConnections.NameDisplayNameMap;

			ConvergenceChartEntity entity = ( Melmedex.Core.Commands.CurrentContext.AsQueryContext.Project ).
				TryBind<ConvergenceChartEntity>( convergenceChart );

			var setupComponent = convergenceChart.Container.Project.GetOtherCouplingContainer(
				convergenceChart.Container.OwningWorkspace.GetOpenComponents(), ContainerType.Setup );

			SortedDictionary<string, object> contextMenuVariableStructure = new SortedDictionary<string, object>();
			string migratedVariable = null;
			string[] availableVariables = entity.GetAvailableVariables();
			if (availableVariables != null)
			{
				List<string> availableVariableList = new List<string>();

				for (int availableVariableIndex = 0; availableVariableIndex < availableVariables.Length; availableVariableIndex++)
				{
					string availableVariable = availableVariables[availableVariableIndex];
					// Each variable name is passed through the migration step first, so older
					// names compare equal to the qualified names of existing chart variables.
					availableVariable = MigrationUtils.MigrateChartVariables145(
						CurrentContext.AsCommandContext,
						setupComponent,
						availableVariable,
						availableVariable,
						ref migratedVariable);

					// Migration can map two old names to the same new one; duplicates are dropped
					// so that each variable appears only once.
					if (!availableVariableList.Contains(availableVariable))
					{
						availableVariableList.Add(availableVariable);
					}
				}

				foreach (string availableVariable in availableVariableList)
				{
					bool containedInExistingVariables = false;

					// A variable that is already charted gets no "Add" entry; the match is made by
					// exact qualified name.
					foreach (DataReference dataReference in entity.Variables)
					{
						ChartVariableEntity existingVariable = dataReference.Project.TryBind<ChartVariableEntity>(dataReference);
						if (existingVariable.QualifiedName == availableVariable)
						{
							containedInExistingVariables = true;
							break;
						}
					}

					if (!containedInExistingVariables)
					{
						string fullDisplayVariable = string.Empty;
						// Qualified names are colon-separated, for example "P1:Wall:Force" yields
						// three levels: participant, region or boundary, and field.
						string[] splitVariableNames = availableVariable.Split(':');
						for (int i = 0; i < splitVariableNames.Length; i++)
						{
							// first is the particpant name
							if (i == 0)
							{
								splitVariableNames[i] = Melmedex.MultiphysicsCoupling.Core.Utilities.GetParticipantDisplayName(convergenceChart.Container, splitVariableNames[i]);
							}
							// optionally followed by a region or boundary if applicable
							else
							{
								string displayName;
								// Parts with no mapping, or with a null display name, keep their
								// raw name.
								if (fullNameDisplayNameMap.TryGetValue(splitVariableNames[i], out displayName))
								{
									if (displayName != null)
									{
										splitVariableNames[i] = displayName;
									}
								}
							}

							// fields
							fullDisplayVariable += splitVariableNames[i];

							// all except the last must be followed by a separator
							if (i < splitVariableNames.Length - 1)
								fullDisplayVariable += ":";
						}
						// The display-name parts become the submenu path, while the pair keeps the
						// raw qualified name for the operation and the joined display text for its
						// label.
						UpdateAddVariableContextMenuEntriesDictionary(contextMenuVariableStructure, Melmedex.Core.Locale.Message.Format("Add Variable"), splitVariableNames, 0,
							new KeyValuePair<string, string>(availableVariable, fullDisplayVariable));
					}
				}

				// This runs even when nothing was added, and then an empty dictionary registers no
				// entries.
				UpdateAddVariableContextMenuEntries(contextMenuVariableStructure, new List<string>());
			}

			if (entity.Variables != null)
			{
				List<string> removeVariableRoot = new List<string>();

				UIManager.Instance.ContextMenuManager.AddDynamicEntity(
					MenuEntityType.MenuWithItemUpdateAction,
					Melmedex.Core.Locale.Message.Format("Remove Variable"),
					false,
					null,
					Addin.Images,
					1.2f,
					removeVariableRoot,
					null, true, false);
				removeVariableRoot.Add(Melmedex.Core.Locale.Message.Format("Remove Variable"));

				float priority = 1.1f;
				foreach (DataReference chartVariable in entity.Variables)
				{
					ChartVariableEntity variable = chartVariable.Project.TryBind<ChartVariableEntity>(chartVariable);

					IGuiOperation operation = new Melmedex.MultiphysicsCoupling.GUI.GUIOperations.RemoveChartVariable(chartVariable, variable.DisplayText, null);
					UIManager.Instance.ContextMenuManager.AddDynamicEntity(
						MenuEntityType.MenuItem,
						variable.DisplayText,
						false,
						null,
						Addin.Images,
						priority,
						removeVariableRoot,
						operation, false, false);
					// Each item gets a slightly higher priority so the items keep the order of
					// entity.Variables; with 0.0001 steps, 1000 items add 0.1.
					priority += 0.0001f;
				}
			}
		}

		/// <summary>
		/// Adds the entry for the corresponding item into the context menu dictionary 
		/// representing the tree structure.
		/// </summary>
		/// <param name="contextMenuEntries">The dictionary representing the recursive context of menus and the entries which have to be added</param>
		/// <param name="menu">The current menu which is processed in this step.</param>
		/// <param name="path">The path which has be follows for adding the creation of the context menu entry</param>
		/// <param name="startIndex">The starting index of the path for this function call. Needed for recursive calls</param>
		/// <param name="variable">The qualified name of the variable and the short name which was used in the available variable list of the xml so these can be passed to the create chart operation</param>
		private static void UpdateAddVariableContextMenuEntriesDictionary( SortedDictionary<string, object> contextMenuEntries, string menu, string[] path, int startIndex, 
			KeyValuePair<string,string> variable)
		{
			// Get the dictionary on the current processing level
			SortedDictionary<string, object> currentEntries = null;
			object internalEntries;
			// The menu key can hold either a nested dictionary or a leaf set; when it holds a set,
			// the "as" cast gives null and the Add below throws on the duplicate key.
			if (contextMenuEntries.TryGetValue(menu, out internalEntries))
			{
				currentEntries = internalEntries as SortedDictionary<string, object>;
			}

			// if not available then create a new one and add it as a new submenu to the provided one
			if( currentEntries == null )
			{
				currentEntries = new SortedDictionary<string, object>();
				contextMenuEntries.Add( menu, currentEntries );
			}

			// The last path part is the leaf label. For example, a path of length 3 recurses at
			// indices 0 and 1 and stores the label at index 2.
			if( startIndex >= path.Length - 1 )
			{
				// Get all previous entries.
				Set<KeyValuePair<string, KeyValuePair<string, string>>> entries = null;
				if (contextMenuEntries.TryGetValue(menu, out internalEntries))
				{
					currentEntries = internalEntries as SortedDictionary<string, object>;
					if( currentEntries != null )
					{
						// SortedDictionary.Add throws if two variables produce the same display
						// path at this level.
						currentEntries.Add( path[ startIndex ], variable );
						return;
					}
					else
					{
						entries = internalEntries as Set<KeyValuePair<string, KeyValuePair<string, string>>>;
					}
				}
				// if not create a new set and add it as a new submenu to the provided one
				if( entries == null )
				{
					entries = new Set<KeyValuePair<string, KeyValuePair<string, string>>>();
					contextMenuEntries.Add( menu, entries );
				}

				// if the part is not already available then store it
				// (this check is needed because the result of the dictionary query is only a copy)
				entries.Add( new KeyValuePair<string, KeyValuePair<string, string>>(path[startIndex], variable ) );
			}
			else
			{
				UpdateAddVariableContextMenuEntriesDictionary( currentEntries, path[ startIndex ], path, startIndex + 1, variable );
			}
		}

		/// <summary>
		/// Goes recursively into the provided entries and creates/updates the context menu entries
		/// for creating charts for the defined variables. The structure is generated by parsing the qualified names.
		/// </summary>
		/// <param name="contextMenuEntries">The entries which was generated in the xml parsing step.</param>
		/// <param name="location">The location context of where the new ent will be added.</param>
		private static void UpdateAddVariableContextMenuEntries(SortedDictionary<string, object> contextMenuEntries, IEnumerable<string> location)
		{
			// Entries are divisioned by strings and the objects holding either context menu entries with the same 
			// substring or the operation for creating the corresponding chart
			float priority = 1.1f;
			// SortedDictionary iteration is ordinal-sorted by key, so the menu order is
			// alphabetical and the priority increments only preserve it.
			foreach (KeyValuePair<string, object> entry in contextMenuEntries)
			{
				if (entry.Value is KeyValuePair<string, string>)
				{
					KeyValuePair<string, string> variablePair = (KeyValuePair<string, string>)entry.Value;
					IGuiOperation operation = new CreateChartVariable(variablePair.Key, variablePair.Value, entry.Key, null);
					UIManager.Instance.ContextMenuManager.AddDynamicEntity(
						MenuEntityType.MenuItem,
						entry.Key,
						false,
						null,
						Addin.Images,
						priority,
						location,
						operation, false, true, string.Empty, !Addin.IsDesignPointUpdating);
					priority += 0.0001f;
				}
				else
				{
					UIManager.Instance.ContextMenuManager.AddDynamicEntity(
						MenuEntityType.MenuWithItemUpdateAction,
						entry.Key,
						false,
						null,
						Addin.Images,
						priority,
						location,
						null, false, true, string.Empty, !Addin.IsDesignPointUpdating);
					priority += 0.0001f;

					// Each branch gets its own copy of the location so sibling submenus do not
					// share and grow one path list.
					List<string> newLocation = new List<string>(location);
					newLocation.Add(entry.Key);

					SortedDictionary<string, object> subDictionary = entry.Value as SortedDictionary<string, object>;
					if (subDictionary == null)
					{
						float subpriority = 1.1f;

						// A value that is neither a pair nor a dictionary must be a leaf set; any
						// other type fails this cast.
						foreach (KeyValuePair<string, KeyValuePair<string, string>> subEntry in (Set<KeyValuePair<string, KeyValuePair<string, string>>>)entry.Value)
						{
							IGuiOperation operation = new CreateChartVariable(subEntry.Value.Key, subEntry.Value.Value, subEntry.Key, null);
							UIManager.Instance.ContextMenuManager.AddDynamicEntity(
								MenuEntityType.MenuItem,
								subEntry.Key,
								false,
								null,
								Addin.Images,
								subpriority,
								newLocation,
								operation, false, true, string.Empty, !Addin.IsDesignPointUpdating);
							subpriority += 0.0001f;
						}
					}
					else
					{
						UpdateAddVariableContextMenuEntries(subDictionary, newLocation);
					}
				}
			}
		}

		/// <summary>
		/// Invoked when the UIManager's context menu is displayed.
		/// </summary>
		/// <param name="sender">The UIManager's ContextMenuManager</param>
		private void UiEvents_ContextMenuShown( object sender, FrameworkEventArgs eventInfo )
		{
			Melmedex.UI.UIContextMenuManagerEvent contextEvent = eventInfo.EventInformation as Melmedex.UI.UIContextMenuManagerEvent;
			if( contextEvent == null )
				return;

			// return in case the context event is for master context menu, not the data toolbar one
			// which shows the flow schematic
			if( contextEvent.View.Name != "Data" )
				return;

			// Several workspaces can raise the event, so only the workspace owning this tree is
			// handled.
			if( !ReferenceEquals( contextEvent.View.Workspace, this.scTreeTableAdapter.View.Workspace ) )
				return;

			// as long as only one item is selected we can access the SCTreePart tags
			SCTagInfo scTag = contextEvent.View.GetSingleUISelection<SCTagInfo>();
			if( scTag == null || ( scTag.NodeType != SCTreeNodeType.ChartMonitor && scTag.NodeType != SCTreeNodeType.ExpertSettings ) 
				|| scTag.DataReference == null)
				return;

			if( scTag.NodeType == SCTreeNodeType.ChartMonitor )
			{
				// On Mono the chart menu is built only when charts are enabled for the container;
				// elsewhere it is always built.
				if (Melmedex.Utilities.ApplicationConfiguration.DefaultConfiguration.IsRuntimeMono)
				{
					if (Melmedex.MultiphysicsCoupling.Core.Addin.ShowCharts(scTag.DataReference.Container))
					{
						UpdateContextMenuEntriesForConvergenceChart(scTag.DataReference);
					}
				}
				else
				{
					UpdateContextMenuEntriesForConvergenceChart(scTag.DataReference);
				}
			}
			else if( scTag.NodeType == SCTreeNodeType.ExpertSettings )
			{
				UpdateContextMenuEntriesForExpertSettings( scTag.DataReference );
			}
		}
	}
}

using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using Melmedex.Core.Commands;                  //  CurrentContext.AsQueryContext
using Melmedex.Core.DataModel;                 //  DataReference
using Melmedex.Core.DataModel.ProjectSystem;   //  DataContainerReference
using Melmedex.ProjectSchematic.View;          //  ProjectSchematicView
using Melmedex.MultiphysicsCoupling.Core.Commands;        //  CommandUtilities
using Melmedex.ProjectSchematic.Queries;       //  GetComponentsForContainerQuery
using Melmedex.UI;                             //  Coordinate, IDManager
using Melmedex.UI.Workspaces;                  //  Workspace
using Melmedex.UI.Views;                       //  View (GetView), TabContextView

using Melmedex.UI.Toolkit;                     //  Image
using Melmedex.Addins.Infrastructure.StaticHelpers;

namespace Melmedex.MultiphysicsCoupling.GUI
{
    /// <summary>
    /// Helper class for working with SC tabs, associated with a SCLayout.
    /// </summary>
    internal static class TabHelper
    {
        /// <summary>
        /// Returns the first SystemCouplingWorkpage tab whose source is this container or its
        /// paired Setup/Solution container. Returns null if there is none or no TabContext view.
        /// </summary>
        internal static TabContext FindSCTab(Workspace workspace, DataContainerReference containerReference)
        {
            TabContextView tabContextView = (TabContextView)workspace.GetView("TabContext");
            TabContext scTab = null;
            if (tabContextView != null)
            {
                foreach (TabContext tabContext in tabContextView.Tabs)
                {
                    if (tabContext.AssociatedLayout == "SystemCouplingWorkpage")
                    {
                        //  Determine if the tab's underlying container is being requested.  This has knowledge
                        //  of the difference between a Setup and Solution container and the ability to switch
                        //  between the two since they are connected logically by a local name.
                        if (!NeedsNewTab((tabContext.Source as DataContainerReference), containerReference))
                        {
                            scTab = tabContext;
                            break;
                        }
                    }
                }
            }
            return scTab;
        }

        /// <summary>
        /// Find all SC tabs and update their titles to have consistent look in the tab
        /// strip.
        /// </summary>
        internal static void UpdateTabTitle(Workspace workspace)
        {
            if (workspace == null)
                return;

            // Safety - make sure we have the TabContextView - check...
            var tabContextView = workspace.GetView("TabContext") as TabContextView;
            if (tabContextView == null)
                return;

            // For each container that we encounter, let's update the tab title for that
            // container's tab.  We'll look for tabs related to that container then update
            // the tab if found.
            var containers = CurrentContext.AsQueryContext.Project.GetContainers();
            foreach (var containerRef in containers)
            {
                if (containerRef.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Setup" ||
                    containerRef.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Solution")
                {
                    // Find out who the setup container is - can pass either type of container
                    var setupContainer = CommandUtilities.GetOtherCouplingContainer(containerRef, "Setup");

                    // Now look for tabs for that setup container
                    var scTab = FindSCTab(workspace, setupContainer);
                    if (scTab != null)
                    {
                        // So a tab was found for this container, so let's update the title 
                        // of that tab
                        UpdateTabTitle(workspace, setupContainer, tabContextView, scTab);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the SC tab title.
        /// </summary>
        /// <param name="workspace">SC Workspace</param>
        /// <param name="container">Data container reference</param>
        /// <param name="tabContextView">Tab context view</param>
        /// <param name="scTab">SC tab instance to update</param>
        internal static void UpdateTabTitle(Workspace workspace, DataContainerReference container, TabContextView tabContextView, TabContext scTab)
        {
            //no context no go
            var context = CurrentContext.AsQueryContext;
            if (context == null)
                return;

            // Safety check to make sure we have the PS.
            var psView = (ProjectSchematicView)workspace.GetView("ProjectSchematic");
            if (psView == null)
                return;

            var title = GetTabTitle(container, psView, context);
            // The same icon is always used; only the title depends on the container.
            Image tabImage = Addin.Images["system_coupling"];

            tabContextView.UpdateTab(scTab, title, null, tabImage);
        }

        /// <summary>
        /// Returns true if destination parameter is a different container than the source.
        /// </summary>
        /// <param name="dataContainerReferenceSource">Source - typically the current container.</param>
        /// <param name="containerReferenceDest">Destination container - typically being requested.</param>
        /// <returns></returns>
        private static bool NeedsNewTab(DataContainerReference dataContainerReferenceSource, DataContainerReference containerReferenceDest)
        {
            if (containerReferenceDest == null)
            {
                return false;   //  just to have it say clearly - no more tabs
            }

            if (dataContainerReferenceSource == null)
            {
                return true;    //  need to open the one being requested
            }

            if (dataContainerReferenceSource.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Setup")
            {
                if (containerReferenceDest.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Setup")
                {
                    if (dataContainerReferenceSource == containerReferenceDest)
                    {
                        return false;
                    }
                    return true;
                }
                else if (containerReferenceDest.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Solution")
                {
                    // Maps the Solution destination to its Setup, so a Setup tab is reused for the
                    // matching Solution.
                    var setupContainerReference = CommandUtilities.GetOtherCouplingContainer(containerReferenceDest, "Setup");
                    if (dataContainerReferenceSource == setupContainerReference)
                    {
                        return false;
                    }
                    return true;
                }
            }
            else if (dataContainerReferenceSource.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Solution")
            {
                if (containerReferenceDest.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Solution")
                {
                    if (dataContainerReferenceSource == containerReferenceDest)
                    {
                        return false;
                    }

                    return true;
                }
                else if (containerReferenceDest.Type == "Melmedex.MultiphysicsCoupling.Core.Addin:Setup")
                {
                    var solutionContainerReference = CommandUtilities.GetOtherCouplingContainer(containerReferenceDest, "Solution");
                    if (dataContainerReferenceSource == solutionContainerReference)
                    {
                        return false;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the system's name only when the container belongs to exactly one component. Zero or
        /// several components fall back to "System Coupling".
        /// </summary>
        private static string GetTabTitle(DataContainerReference containerRef, View psView, IQueryContext context)
        {
            // Pull the display title from the project schematic system.
            ReadOnlyCollection<DataReference> componentReferences = GetComponentsForContainerQuery.InvokeAndWait(context, containerRef, false);
            if (componentReferences.Count == 1)
            {
                // Let's get the system so we can grab the display name and co-ordinates, if found
                var component = componentReferences[0];
                if (component != null)
                {
                    DataReference systemReference = GetSystemForComponentQuery.InvokeAndWait(component);
                    if (systemReference != null)
                        return BuildNameWithCoordinate(psView, systemReference);
                }
            }

            // Safely return a default title if the above fails.
            return "System Coupling";
        }

        /// <summary>
        /// Build the name of the system, but use the coordinate if found (such as A:Fluent as opposed to A as a tab's title,
        /// or if multiple systems exist A:Fluent and B:Mechancial, which is a better display for the tab title).
        /// </summary>
        /// <param name="psView">The PS View</param>
        /// <param name="systemReference">The datamodel reference for the system.</param>
        /// <returns>A' formatted label</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Melmedex.UI.Toolkit.CoordinateLabel.#define", Justification = "The tab display name is invariant to culture.")]
        private static string BuildNameWithCoordinate(View psView, DataReference systemReference)
        {
            // Safety if no PS for some reason, return empty name...
            if (psView == null)
                return string.Empty;

            // Get the display name first as a starting point.
            var sysDisplayName = DataModelHelper.GetProperty<string>(CurrentContext.AsQueryContext, systemReference, "DisplayText");

            // Now see what coordinate is associated with it, if any.
            System.Collections.Generic.List<Coordinate> cList;
            // The first coordinate's column becomes a letter prefix. For example, column index 0
            // with display text "Fluent" should give "A:Fluent", as the summary above describes.
            // Without a coordinate the plain display text is returned.
            if (psView.CoordinateMap.TryGetValue(systemReference, out cList) && (cList.Count > 0))
            {
                // Build the coordinate as letter (B, C, D, etc).
                var columnLabel = IDManager.GetAlphabeticLabelFromIndex(cList[0].Column);

                // Format it with the invariant culture.  Label will be A:name, or B:name, etc
                sysDisplayName = System.String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1}", columnLabel, sysDisplayName);
            }

            // Return the title for the tab label.
            return sysDisplayName;
        }

    }
}

using System;
using System.IO;
using System.Reflection;
using Melviren.SceneGraphChart.View;
using Melmedex.Addins.Infrastructure.Events;
using Melmedex.Addins.Infrastructure.StaticHelpers;
using Melmedex.Core.Addins;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.Core.Events;
using Melmedex.Core.Locale;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Chart;
using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.MultiphysicsCoupling.Core.Core;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.MultiphysicsCoupling.GUI.Chart;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.ProjectSchematic.Events;
using Melmedex.UI;
using Melmedex.UI.Interfaces;
using Melmedex.UI.Toolkit;
using Melmedex.UI.Toolkit.Drawing;
using Melmedex.UI.Views;
using Melmedex.UI.Workspaces;

namespace Melmedex.MultiphysicsCoupling.GUI
{
    /// <summary>
    /// This class contains the main event implementation for the SC user interface.
    /// </summary>
    public class Addin : AddinBase, IDefineGui, IEventObserver
    {
        /// <summary>
        /// SystemCouplingWorkpage refers to the layout file name SystemCoupling.LayoutFile.dwdat..
        /// </summary>
        internal const string SystemCouplingWorkpage = "SystemCouplingWorkpage";

        /// <summary>
        /// SubLayoutSetup refers to the SetupBase.htm.
        /// </summary>
        internal const string SubLayoutSetup = "Melmedex.MultiphysicsCoupling.Core.Addin:Setup";

        /// <summary>
        /// SubLayoutSolution refers to the SolutionBase.htm.
        /// </summary>
        internal const string SubLayoutSolution = "Melmedex.MultiphysicsCoupling.Core.Addin:Solution";

        /// <summary>
        /// DefaultSubLayout refers to the default layout for custom sublayout views.
        /// </summary>
        internal const string DefaultSubLayout = "Default";

        /// <summary>
        /// Name of the workbench workspace.
        /// </summary>
        private const string WorkBenchWorkSpaceName = "ASim";

        /// <summary>
        /// Owner passed when activating the SC layout.
        /// </summary>
        private const string ActivateLayoutOwner = "SystemCoupling";

        /// <summary>
        /// RootSceneViewName is the name of the Root SceneView.
        /// </summary>
        internal static string RootSceneViewName = "SystemCoupling.Scene";

        /// <summary>
        /// The Root Scene View Associated with the Root Scene of the chart.
        /// </summary>
        private static SceneGraphView rootsceneview = null;

        /// <summary>
        /// Flag set while all design points are being updated.
        /// </summary>
        private static bool isDesignPointUpdating = false;

        /// <summary>
        /// The image library of the addin.
        /// </summary>
        private static ImageLibrary images;

        /// <summary>
        /// Flag set when the application is about to exit.
        /// </summary>
        private bool applicationAboutToExit;

        /// <summary>
        /// The action id of the design point update currently in progress.
        /// </summary>
        private ActionId dpeventactionid;

        /// <summary>
        /// Gets a value indicating whether all design points are being updated.
        /// </summary>
        internal static bool IsDesignPointUpdating
        {
            get
            {
                return isDesignPointUpdating;
            }
        }

        /// <summary>
        /// Gets the image library of the addin.
        /// </summary>
        internal static ImageLibrary Images
        {
            get
            {
                if (images == null)
                {
                    images = new ImageLibrary();
                    // Images are found relative to the add-in assembly folder. The path two levels
                    // up is tried first, then the one three levels up.
                    string assemblyDirectory = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
                    string imageDirectory = assemblyDirectory + "/../../Images";
                    if (!Directory.Exists(imageDirectory))
                    {
                        imageDirectory = assemblyDirectory + "/../../../Images";
                    }

                    if (Directory.Exists(imageDirectory))
                    {
                        images.AddImagesFromDirectory(imageDirectory);
                    }

                    string additionalImageDirectory = assemblyDirectory + "/../../../Images";
                    if (Directory.Exists(additionalImageDirectory))
                    {
                        images.AddImagesFromDirectory(additionalImageDirectory);
                    }
                    else if (!Directory.Exists(imageDirectory))
                    {
                        // No image folder was found; the library is not kept, so every call fails alike.
                        images = null;
                        throw new Exception();
                    }
                }

                return images;
            }
        }

        #region IDefineGui methods

        /// <summary>
        /// Handle client workspace events.
        /// </summary>
        /// <param name="eventInformation">
        /// Information on the event being passed in. The caller must cast this to the appropriate derived event class.
        /// </param>
        public void Receive(IEvent eventInformation)
        {
            // Each handler checks the event name itself, so all of them can be called for every
            // event. The name chain below then handles the remaining cases.
            HandleActiveLayoutChangedEvent(eventInformation);
            HandleActiveTabContextChangedEvent(eventInformation);
            HandleWorkspaceAboutToCloseEvent(eventInformation);
            HandleViewCoordinateMapChanged(eventInformation);
            HandleScSolutionResetEvent(eventInformation);
            if (eventInformation.Name == "WorkspaceCreated")
            {
                Workspace workP = eventInformation.GetData("Workspace") as Workspace;
                // The root scene view is built once, for the first workbench workspace that is
                // created. Later workspaces reuse the static instance.
                if (workP != null && workP.Name == WorkBenchWorkSpaceName && rootsceneview == null)
                {
                    rootsceneview = ConstructSceneView(workP, RootSceneViewName);
                    workP.CreateCustomerView(SystemCouplingWorkpage, "Solution Information");
                }
            }
            else if (eventInformation.Name == "WorkspaceAboutToClose")
            {
                Workspace workP = eventInformation.GetData("Workspace") as Workspace;
                if (workP != null && workP.Name == WorkBenchWorkSpaceName && rootsceneview != null)
                {
                    // The scene view is disposed only when the application is exiting. When only
                    // the workspace closes, the static view is kept for reuse.
                    DisposeSceneView(applicationAboutToExit, ref rootsceneview);
                }
            }
            else if (eventInformation.Name == "ApplicationAboutToExit")
            {
                // This flag decides whether closing the workbench workspace disposes the shared
                // scene view.
                applicationAboutToExit = true;
            }
            else if (eventInformation.Name == "AddinMonitorFilesUpdated")
            {
                MultiphysicsCoupling.GUI.RSM.UpdateSolutionInformation.UpdateSystemCouplingLog(eventInformation);
            }
            else if (eventInformation.Name == "UpdateCompleted" || eventInformation.Name == "UpdateFailed")
            {
                RefreshSolutionInformationView();
            }
        }

        /// <summary>
        /// Called to load the GUI definitions.
        /// </summary>
        /// <param name="context">Context for defining UI.</param>
        public void Load(GuiDefineContext context)
        {
            try
            {
                // Register GUI commands, images, and other stuff annotated using [DefineGui...]
                Console.WriteLine("Melmedex.MultiphysicsCoupling.GUI: IDefineGui.Load Started");
                // All types marked with the DefineGui attributes in this assembly are registered
                // before the event subscription, so commands exist when the first events arrive.
                context.RegisterAllFromExecutingAssembly();

                // Register image directory.
                string imageDirectory = Path.Combine(PathHelper.AddinsBaseDirectory, @"Images");
                context.RegisterImageDirectory(imageDirectory);

                // Subscribe to event
                UIManager.Instance.EventManager.Subscribe(this);

                Console.WriteLine("Melmedex.MultiphysicsCoupling.GUI: IDefineGui.Load Finished");
            }
            catch (Exception e)
            {
                Console.WriteLine("Melmedex.MultiphysicsCoupling.GUI: IDefineGui.Load threw an exception \n" + e);
                throw;
            }
        }
        #endregion

        #region AddinBase methods

        /// <summary>
        /// This is the first method called after the constructor. This gives the addin the chance to initialize.
        /// </summary>
        /// <param name="context">
        /// This gives addins a chance to perform any tasks as it is loaded.
        /// </param>
        public override void Load(AddinLoadContext context)
        {
            try
            {
                Console.WriteLine("Melviren.MultiphysicsCoupling.GUI: Load Started");
                TranslationFile.LoadTranslation("Addins/MultiphysicsCoupling");

                // Event Subscription Code
                FrameworkEvents.Instance.EntityModified += InstanceEntityModified;
                FrameworkEvents.Instance.DesignPointChanged += HandleDesignPointChangedEvent;

                // subscribe to the DP Update events.
                DesignPointEventSource.GetEventSource().Update += HandleDesignPointUpdateEvent;

                Console.WriteLine("Melviren.MultiphysicsCoupling.GUI: Load Finished");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Melviren.MultiphysicsCoupling.GUI: Load threw an exception \n" + ex);
                throw;
            }
        }

        /// <summary>
        /// This gives addins a chance to perform any tasks as it is about to be unloaded.
        /// </summary>
        /// <param name="context">
        /// This gives addins a chance to perform any tasks as it is about to be unloaded.
        /// </param>
        public override void Unload(AddinUnloadContext context)
        {
            try
            {
                Console.WriteLine("Melviren.MultiphysicsCoupling.GUI: Unload Started");
                FrameworkEvents.Instance.EntityModified -= InstanceEntityModified;
                FrameworkEvents.Instance.DesignPointChanged -= HandleDesignPointChangedEvent;
                DesignPointEventSource.GetEventSource().Update -= HandleDesignPointUpdateEvent;
                Console.WriteLine("Melviren.MultiphysicsCoupling.GUI: Unload Finished");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Melviren.MultiphysicsCoupling.GUI: Unload threw an exception \n" + ex);
                throw;
            }
        }
        #endregion

        #region Global utility methods

        /// <summary>
        /// RefreshWorkspace method.
        /// </summary>
        /// <param name="workspace">Workspace instance.</param>
        /// <param name="containerRef">DataContainerReference instance.</param>
        internal static void RefreshWorkspace(Workspace workspace, DataContainerReference containerRef)
        {
            var wsView = (TabContextView)workspace.GetView("TabContext");
            var associatedContainerRef = CommandUtilities.GetOtherCouplingContainer(containerRef, "Setup");

            TabContext currentTab = null;
            bool tabFound = false;
            if (wsView != null)
            {
                // An existing tab for the setup container is reused and activated. A new workpage
                // is activated only when no such tab is found.
                currentTab = TabHelper.FindSCTab(workspace, associatedContainerRef);
                if (currentTab != null)
                {
                    currentTab.ShowCoordinate = false;
                    currentTab.Source = associatedContainerRef;
                    // This stops the framework from renaming the tab automatically. The title is
                    // set through TabHelper instead.
                    currentTab["TabContext.ExcludeFromAutoRename"] = true;
                    wsView.ActivateTab(currentTab.Name);
                    tabFound = true;
                }
            }

            if (!tabFound)
            {
                //it does not set to SystemCouplingWorkpage.
                if (!Workspace.WorkpageExists(SystemCouplingWorkpage))
                {
                    var viewNames = new System.Collections.Generic.List<string>() { "Data", "Property", "SidebarHelp", RootSceneViewName, "Solution Information" };
                    Workspace.CreateWorkpage(SystemCouplingWorkpage, viewNames);
                }

                // The tab source is the "Setup" container, which
                // HandleActiveTabContextChangedEvent requires before it starts editing.
                Workspace.ActivateWorkpage(SystemCouplingWorkpage, associatedContainerRef, ActivateLayoutOwner);

                if (wsView != null)
                {
                    currentTab = TabHelper.FindSCTab(workspace, associatedContainerRef);
                    if (currentTab != null)
                    {
                        currentTab.ShowCoordinate = false;
                        currentTab["TabContext.ExcludeFromAutoRename"] = true;
                        TabHelper.UpdateTabTitle(workspace, associatedContainerRef, wsView, currentTab);
                    }
                }
            }
        }

        /// <summary>
        /// EditContainer method.
        /// </summary>
        /// <param name="context">GuiOperationContext instance.</param>
        /// <param name="containerRef">DataContainerReference instance.</param>
        internal static void EditContainer(GuiOperationContext context, DataContainerReference containerRef)
        {
            Addin.RefreshWorkspace(context.Workspace, containerRef);
        }

        /// <summary>
        /// A null workspace means the flag applies to the current workspace.
        /// </summary>
        internal static void SetInSCWorkSpace(Workspace workspace, bool value)
        {
            if (workspace == null)
            {
                Workspace.AttachCustomDataToCurrentWorkspace("SystemCoupling.InSCWorkspace", value);
            }
            else
            {
                workspace.AttachCustomData("SystemCoupling.InSCWorkspace", value);
            }
        }

        internal static bool GetInSCWorkSpace(Workspace workspace)
        {
            if (workspace == null)
            {
                return Workspace.GetCurrentCustomData<bool>("SystemCoupling.InSCWorkspace");
            }

            return workspace.GetCustomData<bool>("SystemCoupling.InSCWorkspace");
        }

        internal static void RemoveInSCWorkSpace(Workspace workspace)
        {
            if (workspace == null)
            {
                Workspace.RemoveCustomDataFromCurrentWorkspace("SystemCoupling.InSCWorkspace");
            }
            else
            {
                workspace.RemoveCustomData("SystemCoupling.InSCWorkspace");
            }
        }

        internal static CreateChartVariableContextMenuMediator GetChartVariableContextMenuMediator(Workspace workspace)
        {
            const string keyValue = "";

            if (workspace == null)
            {
                return Melmedex.UI.Workspaces.Workspace.GetCurrentCustomData<CreateChartVariableContextMenuMediator>(keyValue);
            }

            return workspace.GetCustomData<CreateChartVariableContextMenuMediator>(keyValue);
        }

        internal static void SetChartVariableContextMenuMediator(Workspace workspace, CreateChartVariableContextMenuMediator chartVariableContextMenuMediator)
        {
            if (workspace == null)
            {
                Workspace.AttachCustomDataToCurrentWorkspace<CreateChartVariableContextMenuMediator>(chartVariableContextMenuMediator);
            }
            else
            {
                workspace.AttachCustomData<CreateChartVariableContextMenuMediator>(chartVariableContextMenuMediator);
            }
        }

        internal static void RemoveCreateChartVariableContextMenuMediator(Workspace workspace)
        {
            if (GetChartVariableContextMenuMediator(workspace) == null)
            {
                return;
            }

            if (workspace == null)
            {
                Workspace.RemoveCustomDataFromCurrentWorkspace<CreateChartVariableContextMenuMediator>();
            }
            else
            {
                workspace.RemoveCustomData<CreateChartVariableContextMenuMediator>();
            }
        }

        internal static SCEventListener GetSCEventListener(Workspace workspace)
        {
            const string keyValue = "";

            if (workspace == null)
            {
                return Workspace.GetCurrentCustomData<SCEventListener>(keyValue);
            }

            return workspace.GetCustomData<SCEventListener>(keyValue);
        }

        internal static void SetSCEventListener(Workspace workspace, SCEventListener eventListener)
        {
            if (workspace == null)
            {
                Workspace.AttachCustomDataToCurrentWorkspace<SCEventListener>(eventListener);
            }
            else
            {
                workspace.AttachCustomData<SCEventListener>(eventListener);
            }
        }

        internal static void RemoveSCEventListener(Workspace workspace)
        {
            if (GetSCEventListener(workspace) == null)
            {
                return;
            }

            if (workspace == null)
            {
                Workspace.RemoveCustomDataFromCurrentWorkspace<SCEventListener>();
            }
            else
            {
                workspace.RemoveCustomData<SCEventListener>();
            }
        }

        internal static ChartModel GetChartModel(Workspace workspace)
        {
            const string keyValue = "";

            if (workspace == null)
            {
                return Workspace.GetCurrentCustomData<ChartModel>(keyValue);
            }

            return workspace.GetCustomData<ChartModel>(keyValue);
        }

        internal static void SetChartModel(Workspace workspace, ChartModel chartModel)
        {
            if (workspace == null)
            {
                Workspace.AttachCustomDataToCurrentWorkspace<ChartModel>(chartModel);
            }
            else
            {
                workspace.AttachCustomData<ChartModel>(chartModel);
            }
        }

        internal static void RemoveChartModel(Workspace workspace)
        {
            if (GetChartModel(workspace) == null)
            {
                return;
            }

            if (workspace == null)
            {
                Workspace.RemoveCustomDataFromCurrentWorkspace<ChartModel>();
            }
            else
            {
                workspace.RemoveCustomData<ChartModel>();
            }
        }

        /// <summary>
        /// The method checks whether a Coupling "Setup" cell exists in the current selection.
        /// </summary>
        /// <param name="view">View instance.</param>
        /// <param name="project">Project instance.</param>
        /// <returns>Returns true, if the current selection has a Coupling Setup Cell, otherwise false.</returns>
        internal static bool IsSetupComponentSelected(View view, IReadDataModel project)
        {
            return GetCouplingContainer(view, project, SubLayoutSetup) != null;
        }

        /// <summary>
        /// The method checks whether a Coupling "Solution" cell exists in the current selection.
        /// </summary>
        /// <param name="view">View instance.</param>
        /// <param name="project">Project instance.</param>
        /// <returns>Retuns true, if the current selection has a Coupling Solution Cell, otherwise false.</returns>
        internal static bool IsSolutionComponentSelected(View view, IReadDataModel project)
        {
            return GetCouplingContainer(view, project, SubLayoutSolution) != null;
        }

        /// <summary>
        /// The method retrieves coupling container refernce from current selection.
        /// </summary>
        /// <param name="view">View instance.</param>
        /// <param name="project">Project instance.</param>
        /// <param name="scContainerType">Container type.</param>
        /// <returns>returns valid coupling container reference otherwise if fails, returns null.</returns>
        internal static DataContainerReference GetCouplingContainer(View view, IReadDataModel project, string scContainerType)
        {
            // Only a single selected container counts. Multiple selections or selections of
            // another type return null.
            var containerRef = view.GetSingleUISelection<DataContainerReference>();
            if (containerRef != null && project.GetContainerType(containerRef) == scContainerType)
            {
                return containerRef;
            }

            return null;
        }

        /// <summary>
        /// The method resolves the start editing process to initialize the tree model to be updated, set edited tree view.
        /// </summary>
        /// <param name="workspace">SC workspace instance.</param>
        /// <param name="containerRef">SC container to be edited.</param>
        internal static void StartEditing(Workspace workspace, DataContainerReference containerRef)
        {
            // The editor always works on the "Setup" container, even when a tab or command passes
            // in the paired "Solution" container.
            containerRef = CommandUtilities.GetOtherCouplingContainer(containerRef, "Setup");

            SCTreeTableAdapter scTreeTableAdapter = SCTreeTableAdapter.GetSCTreeTableAdapter(workspace);
            SCTreeModel scTreeModel = SCTreeModel.GetSCTreeModel(workspace);
            if (scTreeTableAdapter == null)
            {
                if (scTreeModel == null)
                {
                    scTreeModel = new SCTreeModel();
                    SCTreeModel.SetSCTreeModel(workspace, scTreeModel);
                }

                scTreeTableAdapter = new SCTreeTableAdapter()
                {
                    TreeModel = scTreeModel
                };
                SCTreeTableAdapter.SetSCTreeTableAdapter(workspace, scTreeTableAdapter);
            }

            scTreeTableAdapter.TreeContext = containerRef;
            scTreeModel.ContainerReference = containerRef;

            // Associate the TreeTableAdapter the Data View (tree)
            // this will show the outline cells in the tree
            var tableView = workspace.GetView("Data", true) as TableView;
            if (tableView != null)
            {
                scTreeTableAdapter.View = tableView;

                // TableView does not look to see the tree model is same...
                if (tableView.TableModel == scTreeTableAdapter)
                {
                    scTreeTableAdapter.NotifyObservers(ViewModelEvent.UPDATE);
                }
                else
                {
                    tableView.TableModel = scTreeTableAdapter;
                }
            }

            scTreeTableAdapter.Label = BuildOutlineModelLabel(workspace, containerRef);

            SCDetailModel scDetailModel = SCDetailModel.GetSCDetailModel(workspace);
            if (scDetailModel == null)
            {
                scDetailModel = new SCDetailModel();
                SCDetailModel.SetSCDetailModel(workspace, scDetailModel);
            }

            var detailView = workspace.GetView("Property", true) as TableView;
            if (detailView != null)
            {
                if (detailView.TableModel == scDetailModel)
                {
                    scDetailModel.NotifyObservers(ViewModelEvent.UPDATE);
                }
                else
                {
                    detailView.TableModel = scDetailModel;
                }
            }

            // Update the solution information view.
            HookTextLogFile(workspace, containerRef);

            // Update the chart information Part
            containerRef = CommandUtilities.GetOtherCouplingContainer(containerRef, "Solution");

            ChartModel chartModel = Addin.GetChartModel(workspace);
            if (chartModel == null)
            {
                chartModel = Core.Addin.GraphicsFactory.CreateChartModel();
                Addin.SetChartModel(workspace, chartModel);
            }

            // the container Type is "Setup", so now switching to "Solution"
            chartModel.Container = containerRef;

            Core.Addin.GraphicsFactory.ActivateChartView(workspace, chartModel.SceneGraphChartModel);
            chartModel.AttachDefaultChart(CurrentContext.AsQueryContext, containerRef);

            // DefaultScenePart name from the chart, appended with chartId.
            DataReference dr = chartModel.ChartReference;
            ConvergenceChartEntity dataObject = null;
            // The chart reference can be missing or no longer alive. In that case the chart tab
            // keeps its previous title.
            if (dr != null && dr.IsAlive)
            {
                dataObject = CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(dr);
            }

            // does not handle plots generically
            string chartName = Core.Addin.GraphicsFactory.GetChartViewName();
            SceneGraphView view = workspace.GetView(chartName, true) as SceneGraphView;
            if (view != null && dataObject != null)
            {
                view.TabText = Locale.SceneViewTabTextBase() + dataObject.DisplayText;
            }

            // Turn on the "InSCWorkSpace" flag
            Addin.SetInSCWorkSpace(workspace, true);

            // Subscribe to event filters to ensure that the appropriate events are being listened to.
            Addin.StartEventListening(workspace);
        }

        /// <summary>
        /// The method ensures, needed events are subscribed. The event listener class handles the event in the SC workspace.
        /// </summary>
        /// <param name="workspace">Workspace instance.</param>
        internal static void StartEventListening(Workspace workspace)
        {
            SCEventListener eventListener = Addin.GetSCEventListener(workspace);
            SCTreeTableAdapter scTreeTableAdapter = SCTreeTableAdapter.GetSCTreeTableAdapter(workspace);
            // A listener is created only when a tree adapter exists for this workspace. When
            // neither exists, the listener passed on below is null.
            if (scTreeTableAdapter != null && eventListener == null)
            {
                eventListener = new SCEventListener(scTreeTableAdapter);
                Addin.SetSCEventListener(workspace, eventListener);
            }

            // The listener registers itself as both observer and filter. The subscription check
            // stops a second StartEditing on the same workspace from subscribing twice and
            // starting the extra events twice.
            if (!UIManager.Instance.EventManager.IsObserverSubscribed(eventListener, eventListener))
            {
                UIManager.Instance.EventManager.Subscribe(eventListener, eventListener);
                eventListener.StartListeningToAdditionalEvents();
            }

            CreateChartVariableContextMenuMediator chartVariableContextMenuMediator = Addin.GetChartVariableContextMenuMediator(workspace);
            if (chartVariableContextMenuMediator == null)
            {
                chartVariableContextMenuMediator = new CreateChartVariableContextMenuMediator(scTreeTableAdapter);
                Addin.SetChartVariableContextMenuMediator(workspace, chartVariableContextMenuMediator);
            }

            // The context menu hooks are attached on every call. The mediator is expected to
            // tolerate repeated hooking, because StopEventListening disconnects it each time
            // editing ends.
            chartVariableContextMenuMediator.HookContextMenuEvents();
        }

        /// <summary>
        /// The method resolves the end editing process to disassociate the tree view.
        /// </summary>
        /// <param name="workspace">SC workspace instance.</param>
        internal static void EndEditing(Workspace workspace)
        {
            if (workspace == null)
            {
                return;
            }

            // Event listening stops first, so that unhooking the views below does not start
            // handlers that still point at the tables being detached.
            Addin.StopEventListening(workspace);

            // Turn off the "InSCWorkSpace" flag
            Addin.SetInSCWorkSpace(workspace, false);

            // Ensure that the edited tree view refers to no tree.
            var scTreeTableAdapter = SCTreeTableAdapter.GetSCTreeTableAdapter(workspace);
            var tableView = workspace.GetView("Data", true) as DataView;
            // The models are detached only when the view still shows this add-in's model. A view
            // that has since been given another model is left alone.
            if (tableView != null && tableView.TableModel == scTreeTableAdapter)
            {
                tableView.UnhookViewModel(scTreeTableAdapter);
            }

            var scDetailModel = SCDetailModel.GetSCDetailModel(workspace);
            var detailView = workspace.GetView("Property", true) as TableView;
            if (detailView != null && detailView.TableModel == scDetailModel)
            {
                detailView.UnhookViewModel(scDetailModel);
            }

            // Unhook the log view file.
            UnHookTextLogFile(workspace);
        }

        /// <summary>
        /// The event method refreshes workspace.
        /// If the solver setup or solver control setting modified through coupling dialog,
        /// The solution log file should be changed.
        /// So, Wiring file should be changed(solution information view).
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">FrameworkEventArgs instance.</param>
        internal static void HandleDesignPointChangedEvent(object sender, FrameworkEventArgs e)
        {
            RefreshSCWorkSpace();
        }

        /// <summary>
        /// The method refreshes new SC worksapce.
        /// </summary>
        internal static void RefreshSCWorkSpace()
        {
            // Batch runs without a UI have no workspaces to refresh.
            if (!UIManager.IsRunningInteractively)
            {
                return;
            }

            if (UIManager.Instance.AllWorkspaces != null)
            {
                try
                {
                    foreach (Workspace aWorkspace in UIManager.Instance.AllWorkspaces)
                    {
                        // The refresh is limited to workspaces whose current tab shows the
                        // coupling workpage. Each one is taken out of edit mode and then
                        // re-entered, so the tree, property table, chart and log are rebound to
                        // the possibly changed containers.
                        if (aWorkspace.CurrentTab?.AssociatedLayout == Addin.SystemCouplingWorkpage)
                        {
                            // Editing ends before the workspace is rebuilt. StartEditing would
                            // otherwise add to listeners and context menu hooks that are still
                            // attached.
                            Addin.EndEditing(aWorkspace);
                            if (aWorkspace.CurrentTab.Source != null)
                            {
                                // RefreshWorkspace must run before StartEditing. It reactivates
                                // the tab and the workpage, and StartEditing looks up views inside
                                // that workpage.
                                Addin.RefreshWorkspace(aWorkspace, (DataContainerReference)aWorkspace.CurrentTab.Source);
                                Addin.StartEditing(aWorkspace, (DataContainerReference)aWorkspace.CurrentTab.Source);
                            }
                        }
                    }
                }
                catch
                {
                    // invalid workspace - do nothing.
                }
            }
        }

        /// <summary>
        /// The method refreshes new solution information view.
        /// </summary>
        internal static void RefreshSolutionInformationView()
        {
            if (!UIManager.IsRunningInteractively)
            {
                return;
            }

            if (UIManager.Instance.AllWorkspaces != null)
            {
                try
                {
                    foreach (Workspace aWorkspace in UIManager.Instance.AllWorkspaces)
                    {
                        if (aWorkspace.CurrentTab?.AssociatedLayout == SystemCouplingWorkpage)
                        {
                            // Remove log file.
                            UnHookTextLogFile(aWorkspace);
                            if (aWorkspace.CurrentTab.Source != null)
                            {
                                var containerRef = (DataContainerReference)aWorkspace.CurrentTab.Source;
                                if (containerRef != null)
                                {
                                    containerRef = CommandUtilities.GetOtherCouplingContainer(containerRef, "Setup");
                                    if (containerRef != null)
                                    {
                                        HookTextLogFile(aWorkspace, containerRef);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // invalid workspace - do nothing.
                }
            }
        }

        /// <summary>
        /// Construct RootViewScene.
        /// </summary>
        /// <param name="workspace">Workspace instance.</param>
        /// <param name="newSceneName">View name.</param>
        /// <returns>returns a valid SceneGraphView.</returns>
        private static SceneGraphView ConstructSceneView(Workspace workspace, string newSceneName)
        {
            UIManager.AssertIsUIThread("Cannot construct a scene view outside of the UI thread");

            // There is a one to one mapping between SceneView and SceneBase
            // This should be constructed once, and then a newbase swapped into.
            var sview = new SceneGraphView(newSceneName, SceneGraphView.CreationFlags.None);
            sview.TabText = newSceneName;
            // The view is registered as a background tab with a default size of 1024 by 768. The
            // size is used only when the view is first shown.
            workspace.RegisterCustomerView(Enum.GetName(typeof(ViewCategory), ViewCategory.BackgroundTabView), sview, new Point(), new Size(1024, 768), true);
            return sview;
        }

        /// <summary>
        /// The method disposes and releases RootSceneView.
        /// </summary>
        /// <param name="applicationAboutToExit">bool flag to check whether the application is about to exit or not.</param>
        /// <param name="sceneView">SceneGraphView instance.</param>
        private static void DisposeSceneView(bool applicationAboutToExit, ref SceneGraphView sceneView)
        {
            UIManager.AssertIsUIThread("Cannot construct a scene view outside of the UI thread");

            // The SceneView has a Dispose Function.
            // however third we need to make sure the Bind to the base has
            // been set to null otherwise the application will crash on shutdown
            if (sceneView != null & applicationAboutToExit)
            {
                // The binding to the scene base is cleared before Dispose. A live binding at this
                // point can crash the application on shutdown.
                sceneView.Bind = null;
                sceneView.Dispose();
                sceneView = null;
            }
        }

        /// <summary>
        /// The method ensures, event subscription for the tree table model is ended/removed.
        /// </summary>
        /// <param name="workspace">Workspace instance.</param>
        private static void StopEventListening(Workspace workspace)
        {
            SCEventListener eventListener = Addin.GetSCEventListener(workspace);
            if (UIManager.Instance.EventManager.IsObserverSubscribed(eventListener, eventListener))
            {
                UIManager.Instance.EventManager.Unsubscribe(eventListener);
                eventListener.StopListeningToAdditionalEvents();
            }

            CreateChartVariableContextMenuMediator chartVariableContextMenuMediator = Addin.GetChartVariableContextMenuMediator(workspace);
            if (chartVariableContextMenuMediator != null)
            {
                chartVariableContextMenuMediator.DisconnectEvents();
            }
        }

        /// <summary>
        /// The method resolves the outline model label for displaying in the sc data workspace in sc tree.
        /// </summary>
        /// <param name="workspace">SC workspace instance.</param>
        /// <param name="containerRef">SC container to be edited.</param>
        /// <returns>Returns a valid string.</returns>
        private static string BuildOutlineModelLabel(Workspace workspace, DataContainerReference containerRef)
        {
            string coordinateLabel = string.Empty;
            View view = workspace.GetView("ProjectSchematic", true);
            if (view == null)
            {
                // Without a project schematic view, an empty label is used for the tree.
                return coordinateLabel;
            }

            var systemReference = Core.Utilities.TryGetSystemReferenceFromContainerReference(containerRef);
            // A system can appear at several schematic coordinates. For example, two coordinates
            // give the label "Schematic A, B: name", with the labels joined by ", ".
            var coordinates = view.CoordinateMap[systemReference];
            if (coordinates != null)
            {
                var coordinateLabels = new System.Collections.Generic.List<string>();

                foreach (var aCoordinate in coordinates)
                {
                    coordinateLabels.Add(IDManager.GetAlphabeticLabelFromCoordinate(aCoordinate));
                }

                coordinateLabel = string.Join(", ", coordinateLabels.ToArray());
            }

            string systemName = DataModelHelper.GetProperty<string>(CurrentContext.AsQueryContext, systemReference, "DisplayText");
            return Message.Format("Schematic {0}: {1}", coordinateLabel, systemName);
        }

        /// <summary>
        /// The method updates files in the workspace.
        /// </summary>
        /// <param name="workspace">SC workspace instance.</param>
        /// <param name="containerRef">SC container to be edited.</param>
        private static void HookTextLogFile(Workspace workspace, DataContainerReference containerRef)
        {
            // The "Solution Information" view is created if it is missing. The cast assumes it is
            // always an SCFileMonitorView.
            var view = (SCFileMonitorView)workspace.GetView("Solution Information", true);
            var fileMonitor = (SCFileMonitor)view.Control;
            var proxySystem = CommandUtilities.GetOtherCouplingContainer(containerRef, "Solution");
            var proxySystemModel = SolutionInformationModel.GetInstance(proxySystem);
            fileMonitor.SubscribeToLog(proxySystemModel);

            bool createSolutionInformation = true;
            SolutionInformationEntity solutionInformation = null;
            // The solution information entities are stored in the container's data object set
            // under SCConstants.MagicKey for the "Solution" proxy system.
            var dataObjectContainer = (DataObjectContainer)CurrentContext.AsQueryContext.Project.GetContainerObject(proxySystem, SCConstants.MagicKey);
            if (dataObjectContainer != null)
            {
                var sols = dataObjectContainer.GetDataObjectsByType<SolutionInformationEntity>();
                // When the model already holds an entity that is still in the container, the model
                // is only reset under a lock on that entity. This keeps concurrent log readers
                // from seeing a half-reset state.
                if (proxySystemModel.SolutionInformation != null)
                {
                    foreach (var sol in sols)
                    {
                        if (sol == proxySystemModel.SolutionInformation)
                        {
                            createSolutionInformation = false;
                            break;
                        }
                    }
                }

                if (createSolutionInformation)
                {
                    // When the model has no current entity, the first entity in the container is
                    // adopted. When there is none, the model's entity is set to null.
                    if (sols.Count > 0)
                    {
                        //// find and carry on as before
                        solutionInformation = sols[0];
                    }
                }
            }

            if (createSolutionInformation)
            {
                proxySystemModel.SolutionInformation = solutionInformation;
            }
            else
            {
                lock (proxySystemModel.SolutionInformation)
                {
                    proxySystemModel.Reset();
                }
            }

            //// Request redraw
            view.TabText = view.TabText;
        }

        /// <summary>
        /// Unhook the text log file.
        /// </summary>
        /// <param name="workspace">SC workspace instance.</param>
        private static void UnHookTextLogFile(Workspace workspace)
        {
            // HACK: Workaround for bug in workbench where SystemCouplingWorkpage does not get attached to the current workspace
            //       during about to close (ie, prior to the workspace be removed from the list)
            var view = (SCFileMonitorView)workspace.GetView("Solution Information", false);
            if (view != null)
            {
                var fileMonitor = (SCFileMonitor)view.Control;
                fileMonitor.Unsubscribe();
            }
        }

        /// <summary>
        /// Handle any ActiveLayoutChangedEvents. When leaving SystemCoupling "SystemCoupling.LayoutFile.wbdat"
        /// the SC edit mode ends; entering it is handled by HandleActiveTabContextChangedEvent.
        /// </summary>
        /// <param name="eventInformation">IEvent instance.</param>
        private static void HandleActiveLayoutChangedEvent(IEvent eventInformation)
        {
            if ("LayoutChanged" != eventInformation.Name)
            {
                return;
            }

            ActiveLayoutChangedEvent activeLayoutChangedEvent = eventInformation as ActiveLayoutChangedEvent;
            if (activeLayoutChangedEvent == null)
            {
                return;
            }

            Workspace workspace = activeLayoutChangedEvent.ActiveWorkspace;
            if (workspace == null)
            {
                return;
            }

            if (activeLayoutChangedEvent.NewLayout != SystemCouplingWorkpage)
            {
                // the "tick out" of the SC edit mode occurs in this case
                Addin.EndEditing(workspace);
            }
        }

        /// <summary>
        /// Handle any ActiveTabContextChangedEvents.
        /// </summary>
        /// <param name="eventInformation">IEvent instance.</param>
        private static void HandleActiveTabContextChangedEvent(IEvent eventInformation)
        {
            if ("TabContextChanged" != eventInformation.Name)
            {
                return;
            }

            ActiveTabContextChangedEvent tabContextChangedEvent = eventInformation as ActiveTabContextChangedEvent;
            if (tabContextChangedEvent == null)
            {
                return;
            }

            // Edit mode is ended for the tab being left before anything is checked about the new
            // tab. Leaving a coupling tab for any other tab still releases its listeners and
            // views.
            EndEditForPreviousSCTab(tabContextChangedEvent.Prior);

            TabContext currentTabContext = tabContextChangedEvent.Current;
            if (currentTabContext == null || tabContextChangedEvent.View == null)
            {
                return;
            }

            // Note that in QD, a tabcontext#Source is a DataContainerReference
            // Other events such as ActiveLayoutChanged tabcontext#Source is a View
            // for SystemCoupling Tabs its as stated above.
            DataContainerReference newContainer = currentTabContext.Source as DataContainerReference;
            // For coupling tabs the source is a DataContainerReference. Other tabs can carry a
            // View as their source, and those are ignored here.
            if (newContainer == null)
            {
                return;
            }

            // Editing starts only for a "Setup" container shown in the coupling workpage. A
            // "Solution" tab or a setup container in another layout does nothing.
            if (newContainer.Type != SubLayoutSetup)
            {
                return;
            }

            if (currentTabContext.AssociatedLayout != SystemCouplingWorkpage)
            {
                return;
            }

            Addin.StartEditing(currentTabContext.Workspace, newContainer);
        }

        /// <summary>
        /// Ends the SC Edit mode when the tab is no longer visible.
        /// </summary>
        /// <param name="prior">TabContext instance.</param>
        private static void EndEditForPreviousSCTab(TabContext prior)
        {
            if (prior != null)
            {
                var associatedContainerRef = prior.Source as DataContainerReference;

                if (associatedContainerRef != null && associatedContainerRef.Type == SubLayoutSetup && prior.AssociatedLayout == SystemCouplingWorkpage)
                {
                    Addin.EndEditing(prior.Workspace);
                }
            }
        }

        /// <summary>
        /// Ends the SC Edit mode when the workspace is about to close.
        /// </summary>
        /// <param name="eventInformation">IEvent instance.</param>
        private static void HandleWorkspaceAboutToCloseEvent(IEvent eventInformation)
        {
            if ("WorkspaceAboutToClose" == eventInformation.Name)
            {
                Workspace workspace = eventInformation.GetData("Workspace") as Workspace;
                if (workspace == null)
                {
                    return;
                }

                Addin.EndEditing(workspace);
                // Per-workspace models, listeners and flags are removed after editing ends. This
                // lets a workspace with the same identity start fresh, and keeps closed workspaces
                // from holding references.
                Addin.RemoveWorkspaceSpecificData(workspace);
            }
        }

        /// <summary>
        /// Refreshes the Tab Name when the coordinate or name is updated.
        /// </summary>
        /// <param name="eventInfo">IEvent instance.</param>
        private static void HandleViewCoordinateMapChanged(IEvent eventInfo)
        {
            if ("View Coordinate Map Changed" == eventInfo.Name)
            {
                ViewCoordinateMapChangedEvent vcmce = eventInfo as ViewCoordinateMapChangedEvent;
                if (vcmce != null)
                {
                    // The tab titles of the workspace that owns the changed view are updated, for
                    // example after a system is moved on the schematic.
                    TabHelper.UpdateTabTitle(vcmce.View.Workspace);
                }
            }
        }

        private static void HandleScSolutionResetEvent(IEvent eventInfo)
        {
            if ("SCSolutionReset" == eventInfo.Topic)
            {
                var containerRef = eventInfo.GetData("Container") as DataContainerReference;

                if (containerRef != null)
                {
                    // get model for this tab container and call ResetLegendViewport()
                    var chartModel = Addin.GetChartModel(null);
                    // Only the chart showing the reset container gets its legend viewport reset.
                    if ((chartModel != null) && (chartModel.Container == containerRef))
                    {
                        chartModel.ResetLegendViewport();
                    }
                }
            }
        }

        private static void RemoveWorkspaceSpecificData(Workspace workspace)
        {
            SCTreeModel.RemoveSCTreeModel(workspace);
            SCTreeTableAdapter.RemoveSCTreeTableAdapter(workspace);
            SCDetailModel.RemoveSCDetailModel(workspace);
            Addin.RemoveChartModel(workspace);
            Addin.RemoveSCEventListener(workspace);
            Addin.RemoveCreateChartVariableContextMenuMediator(workspace);
            Addin.RemoveInSCWorkSpace(workspace);
        }

        /// <summary>
        /// The event handler method modifies the DPUpdateEvent flag.
        /// Flags are used to decide which DP has to be updated,
        /// Whether, the update all DPs, or current DP, or Local DP.
        /// As a result of the update state the flag set/unset.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Update event arguments instance.</param>
        private void HandleDesignPointUpdateEvent(object sender, UpdateEventArgs e)
        {
            if (!UIManager.IsRunningInteractively)
            {
                return;
            }

            // Only a begin event for an update of all design points records its action id. Begin
            // events for a single or local design point leave the flag and the stored id
            // unchanged.
            if (UpdateEventHelper.IsUpdateAllDesignPointsUpdate(e) && e.ActionState == ActionState.Begin)
            {
                this.dpeventactionid = e.ActionId;
                Addin.isDesignPointUpdating = true;
            }
            else if (e.ActionState == ActionState.Finish || e.ActionState == ActionState.Fail)
            {
                // if the ActionId is the same as the one that was set to begin then continue on.
                if (e.ActionId == this.dpeventactionid)
                {
                    // Clearing the stored id means a later finish event with a null action id can
                    // still match. That case still ends in a flag that is already false and one
                    // extra refresh.
                    this.dpeventactionid = null;
                    Addin.isDesignPointUpdating = false;
                    // The workspace refresh waits until the whole design point update has ended,
                    // so the coupling views are rebuilt once rather than after every design point.
                    Addin.RefreshSCWorkSpace();
                }
            }
        }

        private void InstanceEntityModified(object sender, FrameworkEventArgs e)
        {
            var entityRef = e.EventInformation.GetData("Entity") as DataReference;

            if (entityRef == null)
            {
                return;
            }

            // Only renames of "System" entities change tab titles. Other entity changes return
            // early.
            if (entityRef.Type != "System")
            {
                return;
            }

            var properties = (System.Collections.ObjectModel.ReadOnlyCollection<string>)e.EventInformation.GetData("Properties");

            // Tab titles are updated in every workspace, because the same system may be shown in
            // tabs of several workspaces.
            if (properties != null && properties.Contains("DisplayText") && UIManager.IsRunningInteractively)
            {
                foreach (Workspace workspace in UIManager.Instance.AllWorkspaces)
                {
                    TabHelper.UpdateTabTitle(workspace);
                }
            }
        }
        #endregion
    }
}

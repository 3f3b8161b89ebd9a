/*
 * View-menu toggle for the System Coupling chart. The callback enables it only on tabs laid out as
 * the coupling workpage, and checks it when the scene graph view named by Addin.RootSceneViewName
 * is visible. Invoke hides or shows that view according to the same visibility.
 */
namespace Melmedex.MultiphysicsCoupling.GUI.GUIOperations
{
    using Melviren.SceneGraphChart.View;
    using Melmedex.UI;
    using Melmedex.UI.Attributes;
    using Melmedex.UI.Interfaces;
    using Melmedex.UI.Views;
    using Melmedex.UI.Workspaces;

    [GuiOperation("System Coupling Chart", IsNestableOperation=true), MenuEntry("View", Priority=104.9860f), Visibility(AttributeOptions.DisqualifyOnNonDesignDocument | AttributeOptions.DisqualifyIfEditIsDisallowed | AttributeOptions.DisqualifyOnReadOnlyProject), Preferences("SystemCouplingChart", AttributePreferences.EnabledAndDisabled)]
    public class SCSceneView : IGuiOperation, IGuiOperationContainer
    {
        public void GuiItemCallBack(GuiInformationContext context)
        {
            if (context != null)
            {
                context.Visible = context.Enabled = false;
                // Without a workspace, a current tab or a tab owner, the entry stays hidden.
                if ((context.Workspace == null) || ((context.Workspace.CurrentTab == null) || (context.Workspace.CurrentTab.Owner == null)))
                {
                    return;
                }
                // Any exception in this block is swallowed, leaving Visible, Enabled and Checked
                // as they were at that point.
                try
                {
                    if (context.Workspace.CurrentTab.AssociatedLayout == "SystemCouplingWorkpage")
                    {
                        context.Visible = context.Enabled = true;
                        if (context.Workspace.GetView(Addin.RootSceneViewName, true) is SceneGraphView view)
                        {
                            context.Checked = view.Visible;
                        }
                        else
                        {
                            context.Checked = false;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        public void Invoke(GuiOperationContext context)
        {
            // If no SceneGraphView exists under that name, Invoke does nothing; otherwise it flips
            // the view's current visibility by name.
            if (context.Workspace.GetView(Addin.RootSceneViewName, true) is SceneGraphView view)
            {
                if (view.Visible)
                {
                    Workspace.DeactivateView(Addin.RootSceneViewName);
                }
                else
                {
                    Workspace.ActivateView(Addin.RootSceneViewName);
                }
            }
        }
    }
}

/*
 * Supplies the chart part of the directory tree lazily: GetChildren yields one node per
 * convergence chart under a ChartMonitors parent, and one node per chart variable under a
 * ChartMonitor parent. ContainerReference must be set first, because the charts are found in the
 * Solution container reached from it. Chart nodes are also collected in ChartNodes as they are
 * yielded, and CanEditDuringBusy is set on every node produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Addins.Infrastructure.StaticHelpers;
using Melmedex.Core.Commands;
using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.ProjectSystem;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Commands;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.MultiphysicsCoupling.Core.Queries;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Models;
using Melmedex.UI.Views;

namespace Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Chart
{
    /// <summary>
    /// Used to populate the Directory View with the chart nodes
    /// </summary>
    /// 
    internal class SCTreeModelChartExtension
    {
        internal string LastProject = String.Empty;

        /// <summary>
        /// Replaced with a new list each time a ChartMonitors node's children are enumerated, and
        /// filled only as nodes are yielded, so it is complete only after that enumeration
        /// finishes.
        /// </summary>
        internal List<TreeNodeInfo> ChartNodes = new List<TreeNodeInfo>();

        /// <summary>
        /// Used to find the Solution container that holds the charts; it must be set before a
        /// ChartMonitors parent is enumerated.
        /// </summary>
        private DataContainerReference containerReference;
        internal DataContainerReference ContainerReference 
        {
            get { return this.containerReference; }
            set { this.containerReference = value; }
        }

        /// <summary>
        /// As an iterator, it runs nothing until the caller enumerates the result. A parent whose
        /// Tag is not an SCTagInfo, or whose node type is neither ChartMonitors nor ChartMonitor,
        /// yields no children.
        /// </summary>
        public IEnumerable<TreeNodeInfo> GetChildren(TreeNodeInfo parent)
        {
            SCTagInfo tagInfo = parent.Tag as SCTagInfo;

            if (tagInfo == null)
            {
                yield break;
            }

            switch (tagInfo.NodeType)
            {

                case SCTreeNodeType.ChartMonitors:
                    DataContainerReference solutionContainer =
                        CommandUtilities.GetOtherCouplingContainer(ContainerReference, "Solution");

                    IEnumerable<DataReference> references =
                        ProjectSchematicHelper.GetDataReferencesByType(CurrentContext.AsQueryContext, solutionContainer, "ConvergenceChart");
                    
                    // Because the lock sits inside an iterator, it stays held while the caller
                    // handles each yielded node, and it is released only when enumeration ends or
                    // the enumerator is disposed.
                    using (CurrentContext.AsQueryContext.ContainerReadLock(solutionContainer))
                    {
                        ChartNodes = new List<TreeNodeInfo>();
                        foreach (DataReference reference in references)                        
                        {
                            ConvergenceChartEntity chartObject = 
                                CurrentContext.AsQueryContext.Project.TryBind<ConvergenceChartEntity>(reference);

                            TreeNodeInfo node = null;
                            // A chart in the error state gets the attention icon and a message
                            // built from all of its errors.
                            if (chartObject.ObjectState == Melmedex.ProjectSchematic.State.Error)
                            { 
                                // A newline follows each error text, so errors A and B produce A,
                                // newline, B, newline.
                                string message = chartObject.Errors.Keys.Aggregate(string.Empty, (current, key) => current + (chartObject.Errors[key] + "\n" ));
                                node = SCTreeModelUtils.AddNode(
                                   tagInfo,
                                   SCTreeNodeType.ChartMonitor,
                                   reference,
                                   chartObject.DisplayText,
                                   "ConvergenceChart24X16",
                                   false,
                                   "AttentionRequired24x16",
                                   message, 
                                   chartObject.ObjectState,
                                   message);
                            }
                            else
                            {
                                 node = SCTreeModelUtils.AddNode(
                                    tagInfo,
                                    SCTreeNodeType.ChartMonitor,
                                    reference,
                                    chartObject.DisplayText,
                                    "ConvergenceChart24X16",
                                    false);
                            }
                            // Set in both branches, so every chart node carries it.
                            node.CanEditDuringBusy = true;
                            this.ChartNodes.Add(node);
                            yield return node;
                        }
                    }
                    break;
                    
                case SCTreeNodeType.ChartMonitor:
                    // Variable nodes are yielded in the order of chart.Variables; unlike the chart
                    // list, this branch takes no read lock and leaves ChartNodes unchanged.
                    ConvergenceChartEntity chart = QueryHelper.GetDataObjectFromReference<ConvergenceChartEntity>(
                        CurrentContext.AsQueryContext, tagInfo.DataReference);

                    foreach (DataReference chartVariableRef in chart.Variables)
                    {
                        ChartVariableEntity chartVariable =
                            CurrentContext.AsQueryContext.Project.TryBind<ChartVariableEntity>(chartVariableRef);
                        TreeNodeInfo node = SCTreeModelUtils.AddNode(
                            tagInfo, 
                            SCTreeNodeType.ChartVariable,
                            chartVariableRef,
                            chartVariable.DisplayText,
                            "ConvergenceChartVariable",
                            false);

                        node.CanEditDuringBusy = true;
                        yield return node;
                    }
                    break;
             }

            yield break;
        }
    }
}

/*
 * Builds tree node descriptors and option specs for the coupling detail views. The two AddNode
 * overloads share one construction path, and the second only adds a tooltip. CreateBasicOptionSpec
 * yields a single-select, read-write spec whose labels and values are paired by index.
 */
using System;
using Melmedex.Core.DataSpecs;
using Melmedex.UI.Views;
using Melmedex.Utilities;

namespace Melmedex.MultiphysicsCoupling.GUI.MultiphysicsCoupling.GUI.Models
{
    internal static class SCDetailModelUtils
    {
        internal static TreeNodeInfo AddNode(SCDetailTag tag, string displayText, string icon, bool readOnly, Color backColor)
        {
            return new TreeNodeInfo(tag, icon) { DisplayText = displayText, ReadOnly = readOnly, BackColor = backColor };
        }

        internal static TreeNodeInfo AddNode(SCDetailTag tag, string displayText, string icon,
                                             bool readOnly, Color backColor, string toolTipText)
        {
            var node = AddNode(tag, displayText, icon, readOnly, backColor);
            // A null or empty tooltip leaves the node's ToolTipText at whatever TreeNodeInfo
            // defaults to, instead of overwriting it with an empty value.
            if (!String.IsNullOrEmpty(toolTipText))
            {
                node.ToolTipText = toolTipText;
            }
            return node;
        }

        internal static OptionSpec CreateBasicOptionSpec(String[] optionLabels, String[] options)
        {
            // Single selection with read-write access; callers must pass label and option arrays
            // of matching order, since the spec stores them as given.
            var opts = new OptionSpec { IsMultiSelect = false, Access = SpecAccess.ReadWrite };
            opts.OptionLabels = optionLabels;
            opts.Options = options;
            return opts;
        }
    }
}

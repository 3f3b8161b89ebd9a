/*
 * Holds the data attached to one row of the coupling tree table: its parent row's tag, node type,
 * data reference, state and state text, all set by the constructor and settable afterward.
 */
#region Using Directives

using Melmedex.Core.DataModel;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core;
using Melmedex.MultiphysicsCoupling.Core;
using Melmedex.MultiphysicsCoupling.Core.Core;
using Melmedex.MultiphysicsCoupling.Core.DataModel;
using Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects;
using Melmedex.ProjectSchematic;
using Melmedex.MultiphysicsCoupling.GUI.Models;
using Melmedex.UI.Toolkit;
using Melmedex.UI.Views;
#endregion

namespace Melmedex.MultiphysicsCoupling.GUI
{
    /// <summary>
    /// TableView Tag for SCTreeRow.
    /// </summary>
    internal class SCTagInfo
    {
        #region Internal Interface
        /// <summary>
        /// Stores each argument as given, without validation.
        /// </summary>
        internal SCTagInfo(SCTagInfo parent, SCTreeNodeType type, DataReference dataReference, State state, string stateInfo)
        {
            this.Parent = parent;
            this.NodeType = type;
            this.DataReference = dataReference;
            this.State = state;
            this.StateInfo = stateInfo;
        }
        #endregion

        #region private Interface
        /// <summary>
        /// Points to the enclosing row's tag, which lets code walk from a row up the tree.
        /// </summary>
        internal SCTagInfo Parent { get; set; }
        internal SCTreeNodeType NodeType { get; set; }
        /// <summary>
        /// May be null. The selection handler skips such tags when it fills the detail model.
        /// </summary>
        internal DataReference DataReference { get; set; }
        internal State State { get; set; }
        internal string StateInfo { get; set; }
        #endregion
    }
}

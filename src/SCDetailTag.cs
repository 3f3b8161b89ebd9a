using Melmedex.Core.DataModel;

namespace Melmedex.MultiphysicsCoupling.GUI
{
	/// <summary>
	/// Holds information about the selection in the schematic tree
	/// </summary>
	public class SCDetailTag
	{
		/// <summary>
		/// The reference associated with the selected object
		/// </summary>
		public Melmedex.Core.DataModel.DataReference ObjectReference;

		/// <summary>
		/// What Type of object is selected
		/// </summary>
		public ESelectionType SelectionType;

		/// <summary>
		/// The optional index of the Tree node that has been selected.
		/// Needed when the same DataObject is represented multiple times in a TreeNode,
		/// for example in a Scene Coupling chart tree, where the force entity is represnted
		/// more than once.
		/// </summary>
		public int OptionalIndex;

		/// <summary>
		/// The optional index-friendly key that was selected instead of the index.  
		/// </summary>
		public string OptionalKey;

		/// <summary>
		/// Normal constructor, initialize all fields
		/// </summary>
		/// <param name="entity">the Data Object reference</param>
		/// <param name="selectionType">the selection type</param>
		public SCDetailTag(Melmedex.Core.DataModel.DataReference entity, ESelectionType selectionType)
		{
			// Assigns through the properties, which write the public fields; both names refer to
			// the same storage.
			this.Reference = entity;
			this.Selection = selectionType;
			this.OptionalIndex = 0;
		}

		/// <summary>
		/// Constructor with an optional index, used by force plot entity and Scene Coupling Chart
		/// so that when the first Force is selected, it can be differentiated from the second one.
		/// </summary>
		/// <param name="entity">the Data Object reference</param>
		/// <param name="selectionType">the selection type</param>
		/// <param name="index">the optional index of the selected tree node</param>
		public SCDetailTag(Melmedex.Core.DataModel.DataReference entity, ESelectionType selectionType, int index)
		{
			this.Reference = entity;
			this.Selection = selectionType;
			this.OptionalIndex = index;
		}

		/// <summary>
		/// Gets/sets the data reference
		/// </summary>
		public Melmedex.Core.DataModel.DataReference Reference
		{
			get { return this.ObjectReference; }
			set { this.ObjectReference = value; }
		}

		/// <summary>
		/// Gets/sets the selection type
		/// </summary>
		public ESelectionType Selection
		{
			get { return this.SelectionType; }
			set { this.SelectionType = value; }
		}

		/// <summary>
		/// Gets/sets the optional index
		/// </summary>
		public int Index
		{
			get { return this.OptionalIndex; }
			set { this.OptionalIndex = value; }
		}
	}
}

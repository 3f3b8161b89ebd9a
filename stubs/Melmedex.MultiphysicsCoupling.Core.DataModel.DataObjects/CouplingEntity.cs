// Stand-in for the coupling core's entity base: a named object whose state and messages the rules compute from the data.
namespace Melmedex.MultiphysicsCoupling.Core.DataModel.DataObjects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Melmedex.Core.DataModel;
    using Melmedex.Core.DataModel.DataObjects;
    using Melmedex.ProjectSchematic;

    public abstract class CouplingEntity : DataObject
    {
        public string DisplayText { get; set; }

        /// <summary>What needs the user's attention, by message id; computed from the data on each read.</summary>
        public virtual Dictionary<string, string> Errors
        {
            get { return new Dictionary<string, string>(); }
        }

        /// <summary>Notes that do not block a run (e.g. Beta or Expert features), by message id.</summary>
        public virtual Dictionary<string, string> Messages
        {
            get { return new Dictionary<string, string>(); }
        }

        public virtual State ObjectState
        {
            get { return this.Errors.Count > 0 ? State.AttentionRequired : State.UpToDate; }
        }

        /// <summary>Refuses an empty name or one that another entity of this type in the container has.</summary>
        public void ValidateDisplayName(string name, bool allowSame)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new InvalidOperationException("The name must not be empty.");
            }
            if (!allowSame && this.Container != null && this.Container.GetDataObjects().OfType<CouplingEntity>()
                .Any(other => other != this && other.TypeName == this.TypeName && string.Equals(other.DisplayText, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException("The name '" + name + "' is already in use.");
            }
        }

        protected T Bind<T>(DataReference reference)
            where T : class
        {
            return this.Container == null ? null : this.Container.Project.TryBind<T>(reference);
        }

        /// <summary>"Base", then "Base 2", "Base 3"... the first that no entity of this type in the container has.</summary>
        protected static string UniqueName(DataObjectContainer container, string typeName, string baseName)
        {
            var names = new HashSet<string>(container.GetDataObjects().OfType<CouplingEntity>().Where(e => e.TypeName == typeName).Select(e => e.DisplayText), StringComparer.OrdinalIgnoreCase);
            string name = baseName;
            for (int i = 2; names.Contains(name); i++)
            {
                name = baseName + " " + i;
            }
            return name;
        }
    }
}

// Stand-in for the host application's view registration attribute.
namespace Melmedex.UI.Attributes
{
    using System;
    using Melmedex.UI.Views;

    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterViewAttribute : Attribute
    {
        public RegisterViewAttribute(string viewName, ViewCategory category, bool visibleByDefault, bool closable)
        {
            this.ViewName = viewName;
            this.Category = category;
            this.VisibleByDefault = visibleByDefault;
            this.Closable = closable;
        }

        public string ViewName { get; }

        public ViewCategory Category { get; }

        public bool VisibleByDefault { get; }

        public bool Closable { get; }

        public bool RestoreVisibilityFromPriorSession { get; set; }
    }
}

// Stand-in for the host application's attributes that declare GUI operations and where they are shown.
namespace Melmedex.UI.Attributes
{
    using System;
    using Melmedex.UI.Toolkit;

    [Flags]
    public enum AttributeOptions
    {
        None = 0,
        AnySelection = 1,
        AppliesToTreeView = 2,
        AppliesToWindow = 4,
        DataViewSelection = 8,
        DisqualifyIfEditIsDisallowed = 16,
        DisqualifyOnNonDesignDocument = 32,
        DisqualifyOnReadOnlyProject = 64,
        Invoked = 128,
        IsRecognizableInChartView = 256,
        IsRecognizableInDataView = 512,
        IsRecognizableInSchematicView = 1024,
        NotRunning = 2048,
        ProjectIsOpen = 4096,
        Selectable = 8192,
        SetupSelected = 16384,
    }

    public enum AttributePreferences
    {
        Enabled,
        EnabledAndDisabled,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class GuiOperationAttribute : Attribute
    {
        public GuiOperationAttribute(string text)
        {
            this.Text = text;
        }

        public string Text { get; }

        public string ImageName { get; set; }

        public bool IsNestableOperation { get; set; }

        public bool AllowNestedOperations { get; set; }

        public Keys ShortcutKeys { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContextMenuEntryAttribute : Attribute
    {
        public bool IsDefault { get; set; }

        public float Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ToolbarButtonAttribute : Attribute
    {
        public float Priority { get; set; }

        public string ToolTipText { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MenuEntryAttribute : Attribute
    {
        public MenuEntryAttribute(string menu)
        {
            this.Menu = menu;
        }

        public string Menu { get; }

        public float Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class VisibilityAttribute : Attribute
    {
        public VisibilityAttribute()
        {
        }

        public VisibilityAttribute(AttributeOptions options)
        {
            this.Options = options;
        }

        public AttributeOptions Options { get; }

        public bool ToolbarRibbon { get; set; }

        public bool Menu { get; set; }

        public bool TreeContext { get; set; }
    }

    /// <summary>The operation's toolbar button shows only on tabs whose source is of this type.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicableViewAttribute : Attribute
    {
        public string TabSourceType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PreferencesAttribute : Attribute
    {
        public PreferencesAttribute(string name)
        {
            this.Name = name;
        }

        public PreferencesAttribute(string name, AttributePreferences preferences)
        {
            this.Name = name;
            this.Preferences = preferences;
        }

        public string Name { get; }

        public AttributePreferences Preferences { get; }
    }
}

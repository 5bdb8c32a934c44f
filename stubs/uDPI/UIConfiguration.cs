// Stand-in for the maker's framework: the package's UI definitions (uDPI.Common controls, layouts and menus; uDPI.UI widgets, widget sets, method pages) and their look-ups.
// Like every definition they are filled from Package/ by uDPI.Configuration.ConfigurationLoader.
using uDPI.Common;
using uDPI.Configuration;
using uDPI.Core;

namespace uDPI.Common
{
    /// <summary>A control of a widget; Class names the control class that shows it (default: TypeOf).</summary>
    public class ControlDefinition : ConfigurationElement
    {
        public string Class { get; set; }
        public string Margin { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public double Width { get; set; } = -1;
        public double MinWidth { get; set; } = -1;
        public double MaxWidth { get; set; }
    }

    public class LayoutDefinition : ControlDefinition { }

    public class WrapLayoutDefinition : LayoutDefinition
    {
        public string Orientation { get; set; } = string.Empty;
        public string VerticalAlignment { get; set; } = string.Empty;
        public string HorizontalAlignment { get; set; } = string.Empty;
    }

    /// <summary>The menu tree of one view; Mode is "Online" or "Offline".</summary>
    public class MenuGroupDefinition : ConfigurationElement
    {
        public string Mode { get; set; }
    }

    /// <summary>A menu entry; its Name names the widget set it launches.</summary>
    public class MenuItemDefinition : ConfigurationElement
    {
        public string SmallIconPath { get; set; }
        public bool IsLauncher { get; set; }
        public bool IsFirstInGroup { get; set; }
    }

    /// <summary>A submenu: its children are menu entries.</summary>
    public class MenuDefinition : MenuItemDefinition { }
}

namespace uDPI.UI
{
    /// <summary>
    /// A widget: its child control definitions are its controls. Class names the widget class
    /// (default: TypeOf); Mediator names its mediator classes (';'-separated), each
    /// assembly-qualified when its assembly may not be loaded yet.
    /// </summary>
    public class WidgetDefinition : ConfigurationElement
    {
        public string Class { get; set; }
        public string Mediator { get; set; }
    }

    /// <summary>A method: its children are its pages in order; AbortMethod names a public method of the mediator run on cancel.</summary>
    public class MethodWidgetDefinition : WidgetDefinition
    {
        public string AbortMethod { get; set; }
    }

    /// <summary>A page of a method: its child is the page's layout.</summary>
    public class MethodPageDefinition : ConfigurationElement { }

    /// <summary>The widgets shown together as tabs (a menu entry's or a popup's): children are widget definitions, or elements naming one.</summary>
    public class WidgetSetDefinition : ConfigurationElement { }

    /// <summary>Look-ups of UI definitions by name over a loaded package.</summary>
    public class UIConfiguration
    {
        private readonly DPIPackage _Package;
        public UIConfiguration(DPIPackage package) { _Package = package; }
        public MenuGroupDefinition GetMenuGroupDefinition(string name) { return _Package.Find<MenuGroupDefinition>(name); }
        public WidgetDefinition GetWidgetDefinition(string name) { return _Package.Find<WidgetDefinition>(name); }
        public WidgetSetDefinition GetWidgetSetDefinition(string name) { return _Package.Find<WidgetSetDefinition>(name); }
    }
}

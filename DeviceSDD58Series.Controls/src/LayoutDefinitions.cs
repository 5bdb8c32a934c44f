using uDPI.Common;
using uDPI.Configuration;

namespace DeviceSDD58Series.Controls
{
    /// <summary>
    /// Definition of a StackLayout. Sizes of -1 are not set; Orientation "Horizontal" stacks
    /// horizontally, anything else vertically.
    /// </summary>
    public class StackLayoutDefinition : LayoutDefinition
    {
        public double Height { get; set; } = -1;
        public string Orientation { get; set; } = string.Empty;
        public string VerticalAlignment { get; set; } = string.Empty;
        public string HorizontalAlignment { get; set; } = string.Empty;
    }

    /// <summary>
    /// A set of wave options: its children are added flat into the layout that holds it. A Height
    /// of -1 is not set.
    /// </summary>
    public class WaveOptionSetDefinition : ControlDefinition
    {
        public double Height { get; set; } = -1;
    }

    /// <summary>Definition of a TabControlLayout: its children are TabItemDefinitions.</summary>
    public class TabControlDefinition : ControlDefinition
    {
    }

    /// <summary>
    /// Definition of a TabItemControl: it holds a TabHeaderDefinition named "Header" and a
    /// TabBodyDefinition named "Body".
    /// </summary>
    public class TabItemDefinition : ControlDefinition
    {
    }

    /// <summary>The header of a tab: its first child is the control shown as the header.</summary>
    public class TabHeaderDefinition : ConfigurationElement
    {
    }

    /// <summary>The body of a tab: its first child is the control shown as the content.</summary>
    public class TabBodyDefinition : ConfigurationElement
    {
    }

    /// <summary>
    /// Definition of a MethodPageLayout: View holds the page's layout as its first child.
    /// </summary>
    public class MethodPageLayoutDefinition : ControlDefinition
    {
        public ConfigurationElement View { get; set; }
    }
}

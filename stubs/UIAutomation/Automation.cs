// Stand-in for Windows UI Automation (UIAutomationClient, UIAutomationTypes), which Mono does not have.
// Only the members that the applets' /l switch calls. There is no automation tree here: the desktop
// root has no children, so every search finds nothing, as on a desktop without the Control Panel window.
namespace System.Windows.Automation
{
    public enum TreeScope
    {
        Element = 1,
        Children = 2,
        Descendants = 4,
        Subtree = 7
    }

    public class AutomationIdentifier
    {
        public AutomationIdentifier(string programmaticName)
        {
            ProgrammaticName = programmaticName;
        }

        public string ProgrammaticName { get; private set; }

        public override string ToString()
        {
            return ProgrammaticName;
        }
    }

    public class AutomationProperty : AutomationIdentifier
    {
        public AutomationProperty(string programmaticName) : base(programmaticName) { }
    }

    public class AutomationPattern : AutomationIdentifier
    {
        public AutomationPattern(string programmaticName) : base(programmaticName) { }
    }

    public class ControlType
    {
        public static readonly ControlType Tab = new ControlType();
    }

    public class PropertyCondition
    {
        public PropertyCondition(AutomationProperty property, object value)
        {
            Property = property;
            Value = value;
        }

        public AutomationProperty Property { get; private set; }

        public object Value { get; private set; }
    }

    public sealed class AutomationElement
    {
        public static readonly AutomationProperty ProcessIdProperty = new AutomationProperty("AutomationElementIdentifiers.ProcessIdProperty");
        public static readonly AutomationProperty ControlTypeProperty = new AutomationProperty("AutomationElementIdentifiers.ControlTypeProperty");
        public static readonly AutomationProperty NameProperty = new AutomationProperty("AutomationElementIdentifiers.NameProperty");

        private AutomationElement() { }

        public static AutomationElement RootElement
        {
            get { return new AutomationElement(); }
        }

        public AutomationElement FindFirst(TreeScope scope, PropertyCondition condition)
        {
            return null;
        }

        /// <summary>
        /// Throws InvalidOperationException for every pattern, whereas UI Automation throws it only
        /// when the element does not support the requested pattern.
        /// </summary>
        public object GetCurrentPattern(AutomationPattern pattern)
        {
            throw new InvalidOperationException("Unsupported pattern " + pattern);
        }
    }

    public class SelectionItemPattern
    {
        public static readonly AutomationPattern Pattern = new AutomationPattern("SelectionItemPatternIdentifiers.Pattern");

        /// <summary>
        /// An empty body here, while the real pattern selects the item in its container.
        /// </summary>
        public void Select() { }
    }
}

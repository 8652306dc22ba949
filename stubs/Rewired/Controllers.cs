// Stand-in for Rewired's controllers and maps (Rewired): Controller and its kinds, element identifiers, templates, ControllerMap and ActionElementMap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    /// <summary>An input device with its elements (buttons, axes) and their names.</summary>
    public abstract class Controller
    {
        internal readonly List<ControllerElementIdentifier> m_Identifiers = new List<ControllerElementIdentifier>();
        internal readonly List<Element> m_Elements = new List<Element>();
        internal readonly List<IControllerTemplate> m_Templates = new List<IControllerTemplate>();

        internal Controller(int id, string name, ControllerType type) { this.id = id; this.name = name; this.type = type; }

        public int id { get; }
        public string name { get; }
        public ControllerType type { get; }
        public Guid hardwareTypeGuid { get; internal set; }
        public int templateCount => m_Templates.Count;
        public IList<IControllerTemplate> Templates => m_Templates.AsReadOnly();

        public ControllerElementIdentifier GetElementIdentifierById(int elementIdentifierId) => m_Identifiers.FirstOrDefault(i => i.id == elementIdentifierId);
        public Element GetElementById(int elementIdentifierId) => m_Elements.FirstOrDefault(e => e.id == elementIdentifierId);

        public class Element
        {
            public int id { get; internal set; }
            public ControllerElementType type { get; internal set; }
        }
    }

    public abstract class ControllerWithAxes : Controller
    {
        internal ControllerWithAxes(int id, string name, ControllerType type) : base(id, name, type) { }
    }

    public sealed partial class Keyboard : Controller
    {
        /// <summary>
        /// Starts with no element identifiers or elements, so GetElementIdentifierById and
        /// GetElementById give null for every key unless other code fills the lists; Rewired's
        /// keyboard has an identifier for each of its keys, with a name to show.
        /// </summary>
        internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard) { }

        public static bool ModifierKeyFlagsContain(ModifierKeyFlags flags, ModifierKey key)
        {
            switch (key)
            {
                case ModifierKey.Control: return (flags & ModifierKeyFlags.Control) != 0;
                case ModifierKey.Alt: return (flags & ModifierKeyFlags.Alt) != 0;
                case ModifierKey.Shift: return (flags & ModifierKeyFlags.Shift) != 0;
                case ModifierKey.Command: return (flags & ModifierKeyFlags.Command) != 0;
                default: return false;
            }
        }
    }

    public sealed class Mouse : ControllerWithAxes
    {
        internal Mouse() : base(0, "Mouse", ControllerType.Mouse) { }
    }

    public sealed class Joystick : ControllerWithAxes
    {
        internal Joystick(int id, string name) : base(id, name, ControllerType.Joystick) { }
    }

    /// <summary>The name of one element of a controller, with its names for the two halves of an axis.</summary>
    public class ControllerElementIdentifier
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public string positiveName { get; internal set; }
        public string negativeName { get; internal set; }

        public string GetDisplayName(ControllerElementType elementType, AxisRange axisRange)
        {
            if (elementType != ControllerElementType.Axis) return name;
            switch (axisRange)
            {
                case AxisRange.Positive: return string.IsNullOrEmpty(positiveName) ? name + " +" : positiveName;
                case AxisRange.Negative: return string.IsNullOrEmpty(negativeName) ? name + " -" : negativeName;
                default: return name;
            }
        }
    }

    public interface IControllerTemplateElement
    {
        int id { get; }
    }

    public struct ControllerTemplateElementTarget
    {
        public IControllerTemplateElement element { get; }
        public ControllerTemplateElementTarget(IControllerTemplateElement element) { this.element = element; }
    }

    /// <summary>A common layout (e.g. gamepad) that a joystick's elements are matched to.</summary>
    public interface IControllerTemplate
    {
        /// <summary>Adds the template elements the action element map is bound to; returns how many.</summary>
        int GetElementTargets(ActionElementMap actionElementMap, IList<ControllerTemplateElementTarget> results);
    }

    /// <summary>One category/layout of bindings of a player on one controller.</summary>
    public class ControllerMap
    {
        internal readonly List<ActionElementMap> m_Elements = new List<ActionElementMap>();
        internal bool m_EnabledByDefault;
        internal string categoryName, layoutName;

        public Controller controller { get; internal set; }
        public ControllerType controllerType => controller.type;
        public int categoryId { get; internal set; }
        public int layoutId { get; internal set; }
        public bool enabled { get; set; }
        public IList<ActionElementMap> AllMaps => m_Elements.AsReadOnly();
    }

    /// <summary>A binding: one element of a controller bound to one action.</summary>
    public partial class ActionElementMap
    {
        public int actionId { get; internal set; }
        public int elementIdentifierId { get; internal set; }
        public string elementIdentifierName { get; internal set; }
        public ControllerElementType elementType { get; internal set; }
        public AxisType axisType { get; internal set; }
        public AxisRange axisRange { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public ModifierKeyFlags modifierKeyFlags { get; internal set; }
        public ControllerMap controllerMap { get; internal set; }
    }
}

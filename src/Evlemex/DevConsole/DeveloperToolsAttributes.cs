using System;
using System.Text;

namespace Evlemex.DevConsole
{
    /// <summary>
    /// Add this attribute to a class (static or otherwise) that contains methods with the Defined Object.Command format
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public class CheatableAttribute : Attribute
    {
        /// <summary>
        /// Is the Defined Object.Command format applied to the method
        /// </summary>
        public bool EnableCheats { get; private set; }

        /// <summary>
        /// </summary>
        /// <param name="enableCheats">Whether to enable special cheat handling of defined object.method format methods</param>
        /// <summary>Whether the class's cheats are static members.</summary>
        public bool IsStatic { get; private set; }

        /// <summary>Whether the class's cheats are offered only in debug or development builds.</summary>
        public bool ActiveIfInDebugOrDev { get; private set; }

        public CheatableAttribute(bool enableCheats = true, bool isStatic = false, bool activeIfInDebugOrDev = false)
        {
            // Defaults to true, so a bare [Cheatable] enables the special handling.
            EnableCheats = enableCheats;
            IsStatic = isStatic;
            ActiveIfInDebugOrDev = activeIfInDebugOrDev;
        }
    }

    /// <summary>
    /// Add this attribute to static methods that you want to appear as cheats
    /// </summary>
    /// <para>
    /// For quick access to an object having defined access to it's public methods, have a static class for
    /// containing all of the methods of a component, and prefix the class with an unqiue name specific to the
    /// component (i.e. ObjectName.Command). Finally, set the static object property on the class.
    /// </para>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class CheatAttribute : Attribute
    {
        /// <summary>
        /// The description of the cheat
        /// </summary>
        public string Description { get; private set; }
        /// <summary>
        /// The name of the group this cheat belongs to
        /// </summary>
        public string Group { get; private set; }
        /// <summary>
        /// A list of the parameters this cheat method needs
        /// </summary>
        public string[] Parameters { get; private set; }
        
        /// <param name="description"> The description of this cheat</param>
        /// <param name="group">the group this cheat belongs to</param>
        /// <param name="parameters">the list of supported parameters of this cheat method</param>
        public CheatAttribute(string description, string group, params string[] parameters)
        {
            // Nothing is validated here. The one-argument form gets group "_Default", and the
            // two-argument form leaves Parameters null.
            Description = description;
            Group = group;
            Parameters = parameters;
        }

        /// <param name="description"> The description of this cheat</param>
        /// <param name="group">the group this cheat belongs to</param>
        public CheatAttribute(string description, string group) : this(description, group, null)
        {
        }

        /// <param name="description"> The description of this cheat</param>
        public CheatAttribute(string description) : this(description, "_Default") //  Attributes need a default to initialize
        {
        }

        /// <summary>
        /// Format is "Description : Group", plus " : " and each parameter followed by "; " when any
        /// exist, e.g. "Heal : Player : amount; ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder attributes = new StringBuilder();
            attributes.Append(Description);
            attributes.Append(" : ");
            attributes.Append(Group);
            // Parameters is null after the two-argument constructor, and the null-conditional
            // treats that like an empty list.
            if (Parameters?.Length > 0)
            {
                attributes.Append(" : ");
                foreach (string s in Parameters)
                {
                    attributes.Append(s);
                    attributes.Append("; ");
                }
            }
            return attributes.ToString();
        }
    }
}

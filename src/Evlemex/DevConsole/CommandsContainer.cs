/*
 * Builds a registry of console commands by reflecting over the executing assembly in Awake, keyed
 * by the lowercased method name, and stores a colored rich-text help line for each command. Only
 * types marked Cheatable with EnableCheats set contribute, and within them only methods with a
 * Cheat attribute, whether public or not and whether static or instance. AddCommand fills both
 * dictionaries under the same key and RemoveCommand empties both. Command lookup, the name list
 * used for prediction, and the help text all read from these dictionaries. The inspector colors
 * are baked into each help line when it is built, so changing them later does not recolor entries
 * already registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Evlemex.DevConsole
{
    public class CommandsContainer : MonoBehaviour, ICommandsContainer
    {
        /// <summary>
        /// Maps a lowercased command name to the method it runs; the object the method is invoked
        /// on is found elsewhere, by the executor.
        /// </summary>
        private Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Uses the same lowercased keys as commands; each value is the preformatted help line
        /// built in AddCommand.
        /// </summary>
        private Dictionary<string, string> commandDescriptions = new Dictionary<string, string>();

        /// <summary>
        /// The command-name, parameter-type and parameter-name colors are written into help text as
        /// RGB hex through ColorUtility.ToHtmlStringRGB, so alpha is dropped.
        /// </summary>
        [SerializeField]
        private Color commandColor;

        [SerializeField]
        private Color parameterTypeColor;

        [SerializeField]
        private Color parameterNameColor;
        private void Awake()
        {
            CollectCommands();
        }

        /// <summary>
        /// Sorting by Group and then by name makes entries reach AddCommand group by group,
        /// alphabetically within each group. Methods that share a name, as overloads or across
        /// types, collapse to one key: only the first to arrive is kept.
        /// </summary>
        private void CollectCommands()
        {

            foreach (MethodInfo methodInfo in Assembly.GetExecutingAssembly().GetTypes().Where(t =>
                     {
                         CheatableAttribute cheatableAttribute = t.GetCustomAttribute<CheatableAttribute>();
                         return cheatableAttribute != null && cheatableAttribute.EnableCheats;
                     }).SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
                                                     BindingFlags.NonPublic))
                         .Where(m => m.GetCustomAttribute<CheatAttribute>() != null)
                         .OrderBy(m => m.GetCustomAttribute<CheatAttribute>().Group).ThenBy(m => m.Name).ToList())
            {
                AddCommand(methodInfo.Name, methodInfo);
            }
        }

        /// <summary>
        /// Keys are stored lowercased, so the caller must pass a lowercase name. An unknown name
        /// gives null instead of an exception, and the executor reports null as an undefined
        /// command.
        /// </summary>
        public MethodInfo GetCommandMethod(string key)
        {
            if (commands.ContainsKey(key))
            {
                return commands[key];
            }

            return null;
        }

        /// <summary>
        /// Returns a new list of the names in the dictionary's enumeration order; the executor uses
        /// it for prefix prediction.
        /// </summary>
        public List<string> GetCommands()
        {
            return commands.Keys.ToList();
        }

        /// <summary>
        /// Throws ArgumentException when the method lacks a Cheat attribute. A key that already
        /// exists after lowercasing is ignored, so the first registration stays.
        /// </summary>
        public void AddCommand(string key, MethodInfo method)
        {
            CheatAttribute cheatAttribute = method.GetCustomAttribute<CheatAttribute>();
            
            if (cheatAttribute == null)
                throw new ArgumentException("Method must have CheatAttribute!");
            
            if (!commands.ContainsKey(key.ToLower()))
            {
                commands.Add(key.ToLower(), method);
                
                // Example: a method ToggleGod in group Player with one bool parameter gives the
                // colored name togglegod, then " : Player : " plus the description, then " : ",
                // then the colored type Boolean, followed by the parameter name and its text if
                // the attribute lists them.
                StringBuilder info = new StringBuilder($"<color=#{ColorUtility.ToHtmlStringRGB(commandColor)}>{key.ToLower()}</color>");
                info.Append($" : {cheatAttribute.Group} : {cheatAttribute.Description}");
                
                ParameterInfo[] parameters = method.GetParameters();
                
                // A command with no parameters ends with ';'; otherwise ' : ' starts the parameter
                // list.
                if (parameters.Length == 0)
                {
                    info.Append(";");
                }
                else
                {
                    info.Append(" : ");
                }
                
                for (int i = 0; i < parameters.Length; i++)
                {
                    // Only float is shown as a C# keyword; every other type shows its CLR Name,
                    // such as Int32, String or the enum's own name.
                    string type = parameters[i].ParameterType == typeof(float) ? "float" : parameters[i].ParameterType.Name;
                    info.Append($"<color=#{ColorUtility.ToHtmlStringRGB(parameterTypeColor)}>{type}</color> ");
                
                    // Parameter names and descriptions are appended only when the attribute
                    // supplies Parameters, matched to the method's parameters by position;
                    // otherwise only the types appear.
                    if (cheatAttribute.Parameters != null)
                    {
                        info.Append($"<color=#{ColorUtility.ToHtmlStringRGB(parameterNameColor)}>{parameters[i].Name}</color> - {cheatAttribute.Parameters[i]}; ");
                    }
                }
                commandDescriptions.Add(key.ToLower(), info.ToString());
            }
        }

        /// <summary>
        /// Looks the key up exactly as given, without lowercasing, so the caller must pass the
        /// stored lowercase form. An unknown key does nothing.
        /// </summary>
        public void RemoveCommand(string key)
        {
            if (commandDescriptions.ContainsKey(key))
            {
                commands.Remove(key);
                commandDescriptions.Remove(key);
            }
        }

        /// <summary>
        /// Joins fixed usage notes with every stored description line, one per line, in the
        /// descriptions dictionary's enumeration order. The executor's Help command logs the
        /// result.
        /// </summary>
        public string HelpCommand()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("\n<color=red>IMPORTANT INFO:</color>\n");
            stringBuilder.Append("> To invoke any command simply type its name wit given parameters. \n");
            stringBuilder.Append("> int - integer number type. \n");
            stringBuilder.Append("> string - string type. \n");
            stringBuilder.Append("> float - floating point number type; remember that the digits after the decimal point must be separated by a comma ',' \n");
            stringBuilder.Append("> bool - boolean (true/false) type. \n");
            stringBuilder.Append("> other/enum - ask dev for more info; Remember that enum must be written like this: `Type.VALUE` \n");
            stringBuilder.Append("> all letters should be lowered. \n");
            stringBuilder.Append("> To insert autocomplete prediction press TAB key. \n");
            stringBuilder.Append($"Example: <color=#{ColorUtility.ToHtmlStringRGB(commandColor)}>cheat</color> ");
            stringBuilder.Append($"<color=#{ColorUtility.ToHtmlStringRGB(parameterTypeColor)}>ExampleEnum.FIRST</color> ");
            stringBuilder.Append($"<color=#{ColorUtility.ToHtmlStringRGB(parameterTypeColor)}>true</color> ");
            stringBuilder.Append($"<color=#{ColorUtility.ToHtmlStringRGB(parameterTypeColor)}>1,6</color>\n");
            stringBuilder.Append("\n<color=blue>Commands:</color>\n");
            stringBuilder.Append("<color=blue>Name : Description : Category : parameters, separated, with, colons;</color>\n");
            // This local list shadows the commands field; it holds description strings, not
            // methods.
            var commands = commandDescriptions.Values.ToList();
            for (int i = 0; i < commandDescriptions.Count; i++)
            {
                stringBuilder.Append(commands[i]);
                stringBuilder.Append("\n");
            }

            return stringBuilder.ToString();
        }
    }
}

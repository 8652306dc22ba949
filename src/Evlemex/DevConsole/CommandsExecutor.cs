/*
 * Runs a console command by name: it looks up the method in the container, finds a live scene
 * object of the type the method was collected from, converts the string arguments to objects,
 * invokes the method by reflection and reports the result to the console view controller. Target
 * objects are cached after the first scene search. Any exception raised during lookup, parsing or
 * invocation is logged as an error and not rethrown. The input field is cleared after every known
 * command, whether it succeeded or failed, but is left as typed for an unknown one. The class
 * carries the Cheatable attribute, so its private Help method can also be registered as a command.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Rewired.Components;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

namespace Evlemex.DevConsole
{
    [Cheatable(true)]
    public class CommandsExecutor : SerializedMonoBehaviour, ICommandsExecutor
    {
        /// <summary>
        /// These interface-typed serialized fields depend on Odin's SerializedMonoBehaviour,
        /// because Unity's own serializer does not handle interface fields.
        /// </summary>
        [SerializeField]
        private IConsoleViewController consoleViewController;
        
        [SerializeField]
        private ICommandsContainer container;
        /// <summary>
        /// Caches targets already found by FindBestObjectOfType. Destroyed entries compare equal to
        /// null and are skipped but not removed.
        /// </summary>
        private List<MonoBehaviour> monoBehaviours = new List<MonoBehaviour>();

        /// <summary>
        /// The command name is passed to the container unchanged, so it must already match the
        /// lowercase key.
        /// </summary>
        public void Execute(string command, params string[] args)
        {
            MethodInfo methodInfo = container.GetCommandMethod(command);
            if (methodInfo != null)
            {
                try
                {
                    // A target is looked up even for static methods, where Invoke ignores it, so a
                    // matching scene object must still exist or the lookup throws.
                    MonoBehaviour target = FindBestObjectOfType(methodInfo.ReflectedType);
                    // Invoke throws when the parsed values do not match the parameters in count or
                    // type, and the catch block logs that error.
                    object[] objectArgs = ParseArgs(methodInfo, args);
                    methodInfo.Invoke(target, objectArgs);
                    StringBuilder info = new StringBuilder("Invoked command: " + command);
                    // Arguments are listed with ';' between them and ', ' after the last one; for
                    // example, args 5 and true give "with args: 5;true, ".
                    if (args.Length != 0)
                    {
                        info.Append(" with args: ");
                        for (int i = 0; i < args.Length; i++)
                        {
                            if (i >= args.Length - 1)
                            {
                                info.Append(args[i] + ", ");
                                continue;
                            }

                            info.Append(args[i] + ";");
                        }
                    }
                    consoleViewController.Log(LogType.DEBUG, info.ToString());
                }
                catch (Exception exception)
                {
                    // The logged exception includes any TargetInvocationException that Invoke
                    // wraps around the command's own error.
                    consoleViewController.Log(LogType.ERROR, $"Failed to invoke command: {command}! Please check if everything is correctly written!\n{exception}");
                }
                finally
                {
                    // Runs after both success and failure, so the typed input is cleared either
                    // way.
                    consoleViewController.ClearInputField();
                }
                return;
            }

            consoleViewController.Log(LogType.ERROR,
                $"Command {command} is not defined! Type 'help' to see avaliable commands");
        }

        /// <summary>
        /// Returns the first registered name that starts with value, in the container's list order,
        /// or null if none does. StartsWith here is case- and culture-sensitive, so input must be
        /// lowercase to match, and an empty value matches the first command.
        /// </summary>
        public string PredictCommand(string value) => container.GetCommands().Find(s => s.StartsWith(value));

        /// <summary>
        /// The cache matches only the exact runtime type. On a miss it falls back to
        /// FindObjectOfType, which searches active objects, and caches what it finds. It throws
        /// when nothing is found.
        /// </summary>
        private MonoBehaviour FindBestObjectOfType(Type reflectedType)
        {
            for (int i = 0; i < monoBehaviours.Count; i++)
            {
                MonoBehaviour monoBehaviour = monoBehaviours[i];
                if (monoBehaviour != null && monoBehaviour.GetType().Equals(reflectedType))
                {
                    return monoBehaviour;
                }
            }

            MonoBehaviour monoBehaviourFound = UnityEngine.Object.FindObjectOfType(reflectedType) as MonoBehaviour;
            if (monoBehaviourFound)
            {
                monoBehaviours.Add(monoBehaviourFound);
                return monoBehaviourFound;
            }
            throw new Exception($"Couldn't find object to invoke on!");
        }

        /// <summary>
        /// Each argument takes the first parse that succeeds: int, then bool, then float, then the
        /// enum type of the parameter at the same position; otherwise it stays a string. Because of
        /// this order, "1" becomes an int even for a float parameter. float.TryParse uses the
        /// current culture, so whether "1,6" reads as a decimal depends on that culture.
        /// </summary>
        private object[] ParseArgs(MethodInfo method, params string[] args)
        {
            List<object> objectArgs = new List<object>();
            ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                if (int.TryParse(args[i], out int intParse))
                {
                    objectArgs.Add(intParse);
                    continue;
                }
                if (bool.TryParse(args[i], out bool boolParse))
                {
                    objectArgs.Add(boolParse);
                    continue;
                }
                
                if (float.TryParse(args[i], out float floatParse))
                {
                    objectArgs.Add(floatParse);
                    continue;
                }

                if (TryParseToEnum(args[i], parameters[i], out object enumObject))
                {
                    objectArgs.Add(enumObject);
                    continue;
                }
                
                if (string.IsNullOrEmpty(args[i]))
                    continue;
                
                objectArgs.Add(args[i]);
            }

            return objectArgs.ToArray();
        }

        /// <summary>
        /// Expects the form "Type.VALUE" and parses only the part after the first dot, ignoring
        /// case; the type prefix is not checked. For example, "Mode.fast" parses "fast" against the
        /// parameter's enum. It returns false at once for non-enum parameters. An unknown name
        /// makes Enum.Parse throw, and Execute's catch block handles that.
        /// </summary>
        private bool TryParseToEnum(string value, ParameterInfo parameterInfo, out object result)
        {
            string[] splitValue = value.Split('.');
            result = null;
            if (!parameterInfo.ParameterType.IsEnum)
                return false;
            result = Enum.Parse(parameterInfo.ParameterType, splitValue[1], true);
            return Enum.IsDefined(parameterInfo.ParameterType, result);
        }

        /// <summary>
        /// The Cheat attribute registers this as the "help" command.
        /// </summary>
        [Cheat("This command, show every command grouped and its parameters", "_Default")]
        private void Help()
        {
            consoleViewController.Log(LogType.DEBUG, container.HelpCommand());
        }
    }
}

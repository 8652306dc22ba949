/*
 * Contract for a store that maps string keys to reflected methods, so console commands can be
 * added, looked up, listed, removed and summarised as help text.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Evlemex.DevConsole
{
    public interface ICommandsContainer
    {
        void AddCommand(string key, MethodInfo method);

        MethodInfo GetCommandMethod(string key);

        List<string> GetCommands();

        void RemoveCommand(string key);

        string HelpCommand();
    }
}

/*
 * Contract for running a named command with string arguments and for turning partial input into a
 * predicted command.
 */
namespace Evlemex.DevConsole
{
    public interface ICommandsExecutor
    {
        void Execute(string command, params string[] args);

        string PredictCommand(string value);
    }
}

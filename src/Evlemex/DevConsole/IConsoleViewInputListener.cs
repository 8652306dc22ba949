/*
 * Receives input text from the console view, either to predict a command or to execute it.
 */
namespace Evlemex.DevConsole
{
    public interface IConsoleViewInputListener
    {
        void PredictCommand(string value);
        void Execute(string value);
    }
}

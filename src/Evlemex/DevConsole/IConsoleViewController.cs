/*
 * Contract between console logic and its view: it mirrors the view's operations and adds typed
 * logging, an Enabled flag, execution and stepping through previous commands by dir, with a bool
 * reporting whether the selection changed.
 */
namespace Evlemex.DevConsole
{
    public interface IConsoleViewController
    {
        void Show();

        void Hide();

        void Log(LogType type, string message);

        bool Enabled { get; }

        void PredictCommand(string prediction);

        bool TryChangeSelectedPreviousCommand(int dir);

        void Select();

        void InsertPrediction();

        void Execute(string command);

        void ClearInputField();
    }
}

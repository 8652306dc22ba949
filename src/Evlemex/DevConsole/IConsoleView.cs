/*
 * Contract for the console's visible surface: showing and hiding it, logging text, displaying and
 * inserting a prediction, clearing input and selecting it.
 */
namespace Evlemex.DevConsole
{
    public interface IConsoleView
    {
        void Show();

        void Hide();

        void Log(string message);

        void PredictCommand(string prediction);

        void InsertPrediction();

        void ClearInputField();

        void Select();
    }
}

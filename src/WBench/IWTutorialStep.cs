namespace WBench
{
    /// <summary>
    /// Listener of a workbench tutorial step: told when the step is done, so the next one can
    /// start.
    /// </summary>
    public interface IWTutorialStep
    {
        void OnStepFinished(WorkbenchTutorialBaseStep step);
    }
}

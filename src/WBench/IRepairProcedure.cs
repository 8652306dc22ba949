namespace WBench
{
    /// <summary>
    /// Listener of a part's repair recipes: told when one recipe of the schedule is done.
    /// </summary>
    public interface IRepairProcedure
    {
        void OnRepairFinished(BaseRepairRecipe repairRecipe);
    }
}

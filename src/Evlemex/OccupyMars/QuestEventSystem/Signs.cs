namespace Evlemex.OccupyMars.QuestEventSystem
{
    /// <summary>
    /// The named places a player can discover. The names are also the language keys of the places,
    /// and saves keep the int value, so new places go at the end.
    /// </summary>
    public enum Signs
    {
        AresVallis,
        Argentea,
        Cerberus,
        EchusMontes,
        Elysium,
        Endeavour,
        EosChaos,
        Gale,
        GusevCrater,
        Jezero,
        Korolev,
        MelasChasma,
        NereidumMontes,
        Nikoleras,
        NoctisFossae,
        Noctis,
        Olympus,
        ArsiaMons,
        ClaritasFossae,
        ClaritasRupes,
        Newton,
        Lowell
    }
}

/*
 * Lists five experience categories as plain enum values, BIOLOGY as zero through MECHANICS as
 * four.
 */
namespace Evlemex.DevConsole
{
    public enum ExperienceType
    {
        BIOLOGY,
        CHEMISTRY,
        ELECTRICITY,
        MATERIALS,
        MECHANICS
    }
}

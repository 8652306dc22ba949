/*
 * Parent building choices, with None as the zero default ahead of HQ and Greenhouse.
 */
namespace Freeplay
{
    internal enum ParentBuilding
    {
        None,
        HQ,
        Greenhouse
    }
}

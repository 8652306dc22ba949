/*
 * Empty MonoBehaviour with no fields or methods; attaching it adds no behaviour.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.QuestSystem
{
    public class QuestReferenceGetter : MonoBehaviour
    {
        
    }
}

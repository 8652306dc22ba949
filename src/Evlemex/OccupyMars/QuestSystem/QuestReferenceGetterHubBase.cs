/*
 * Empty MonoBehaviour that QuestReferenceGetterHub derives from, adding no state or behaviour.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestSystem
{
public class QuestReferenceGetterHubBase : MonoBehaviour
{

}
}

/*
 * Holds a name string set in the inspector and exposes it read-only.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class NamedGameObject : MonoBehaviour
    {
        [SerializeField]
        private string objetName;

        public string ObjetName => objetName;
    }
}

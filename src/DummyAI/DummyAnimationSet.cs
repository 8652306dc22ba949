/*
 * Asset-menu ScriptableObject holding a serialized list of Avatars, exposed through the
 * getter-only Avatars property.
 */
using System.Collections.Generic;
using UnityEngine;


namespace DummyAI
{
    [CreateAssetMenu]
    public class DummyAnimationSet : ScriptableObject
    {
        [SerializeField]
        private List<Avatar> avatars;
        public List<Avatar> Avatars { get => avatars; }
    }
}

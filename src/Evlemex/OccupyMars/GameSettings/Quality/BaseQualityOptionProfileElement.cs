/*
 * Serializable base for one quality option: an editor-set name, a translation key for its label,
 * and the id that saved settings refer to.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.GameSettings.Quality
{
    [Serializable]
    public class BaseQualityOptionProfileElement
    {
        [SerializeField]
        protected string name;
        [SerializeField]
        protected KeyTranslation translation;
        [SerializeField]
        protected int id;

        public string Name => name;
        public int Id => id;
        public KeyTranslation Translation => translation;
    }
}

/*
 * Abstract ScriptableObject base for a tech-tree task, holding the requirement, the progress value
 * and a completion flag. Subclasses subscribe to game events in assigneEvents and report back to
 * the owning technology through checkRecipe.
 */
using UnityEngine;


namespace Evlemex.OccupyMars.TechTree
{


    public abstract class TreeBaseReceipe : ScriptableObject
    {

        public Sprite receipeImage;
        public KeyTranslation receipeDescription;
        public float taskRequirement;
        public bool isCompleted;
        public float currentValue;
        /// <summary>
        /// Set by subclasses in assigneEvents. invokeEvent dereferences it, so events must be
        /// assigned before any handler fires.
        /// </summary>
        [HideInInspector] public TechTreeTechnology techToEvents;

        public abstract bool CheckReceipeConditions();
        public abstract float GetCurrentTaskValue();


        public abstract void assigneEvents(TechTreeTechnology tech);
        public abstract void unAssigneEvents();

        /// <summary>
        /// Resets only the completion flag. currentValue keeps whatever it last held.
        /// </summary>
        public virtual void Init()
        {
            isCompleted = false;
        }

        public void invokeEvent()
        {
            techToEvents.checkRecipe(this);
        }

        public virtual string GetFullDescription()
        {
            return Language.Get(receipeDescription);
        }
    }
}

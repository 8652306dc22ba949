/*
 * Extends MinerBase with visual feedback. The stored amount is mirrored into a
 * SmallMinerDeviceCreatedItem stack whose item type follows the spot's resource. A falling-rock
 * coroutine plays when the integer part of the store grows. An engine transform moves between two
 * local Y heights in proportion to the resources left in the spot. Assigning a spot rebuilds the
 * stack and snaps the engine, and loading does the same with the restored amount.
 */
using DG.Tweening;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.UI.Testing;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.MinerSpotSytem
{
    public class MinerSmall : MinerBase
    {
        [SerializeField]
        protected SmallMinerDeviceCreatedItem createdItem;

        [SerializeField]
        protected Transform rockAnimationStartPosition;

        [SerializeField]
        protected Transform rockAnimationEndPosition;

        [SerializeField]
        protected Transform rockAnimationRock;

        [SerializeField]
        protected Transform engine;
        [SerializeField]
        protected float engineMaxPositionY = 14.16f;
        [SerializeField]
        protected float engineMinPositionY = 4.575f;

        protected Coroutine rockAnimationCor;

        /// <summary>
        /// Set when the SpotNotMono setter has already built the stack, so Start does not replace
        /// it with a RockResources.None item.
        /// </summary>
        protected bool itemTypeSetted = false;

        /// <summary>
        /// Last engine fraction applied (0 = empty spot, 1 = full). SetEnginePosition uses it to
        /// scale the tween duration.
        /// </summary>
        protected float actualEngineProgress = 1;


        protected override void Start()
        {
            base.Start();
            if (!itemTypeSetted)
            {
                SavableItem savableItem = new SavableItem(RockResources.None.GetItemDataByRockResource(), 1);
                savableItem.CurrentInStack = (int)minedResources;
                createdItem.ItemToAdd = savableItem;
                createdItem.SetCreatedItemStack();
                itemTypeSetted = true;
            }
        }


        protected override void OnLoad()
        {
            base.OnLoad();
            createdItem.ItemToAdd.CurrentInStack = (int)minedResources;
            createdItem.SetCreatedItemStack();
            SetEnginePositionForce();


        }

        /// <summary>
        /// The setter reads the new spot's resource type, so it expects a non-null spot. It builds
        /// a stack of that resource's item, sized to the current store.
        /// </summary>
        public override MinerSpotNotMono SpotNotMono
        {
            get => base.SpotNotMono; protected set
            {
                base.SpotNotMono = value;
                SavableItem savableItem = new SavableItem(SpotNotMono.MinerSpotVariation.ResourceType.GetItemDataByRockResource(), 1);
                savableItem.CurrentInStack = (int)minedResources;
                createdItem.ItemToAdd = savableItem;
                createdItem.SetCreatedItemStack();
                SetEnginePositionForce();
                itemTypeSetted = true;
            }
        }


        #region UpdateResources
        /// <summary>
        /// The animation starts only when the integer part grows. Example: 3.8 + 0.5 = 4.3 goes
        /// from 3 to 4 and animates, while 3.1 + 0.5 = 3.6 does not. The stack count is updated
        /// here, but the visible stack is refreshed at the end of the animation.
        /// </summary>
        public override float After10MinutesUpdate(float added)
        {
            int actualResources = (int)minedResources;
            float addedResourcesInThisUpdate = base.After10MinutesUpdate(added);
            if (actualResources < (int)minedResources)
            {
                if (rockAnimationCor == null)
                {
                    rockAnimationCor = StartCoroutine(RockAnimationEnumerator()); ;
                }
            }
            createdItem.ItemToAdd.CurrentInStack = (int)minedResources;
            return addedResourcesInThisUpdate;
        }
        #endregion
        #region RockAnimation
        /// <summary>
        /// Drops the rock with y = startY - 3.71·t² until it passes the end height; a 2-unit drop
        /// takes about √(2/3.71) ≈ 0.73 s. rockAnimationCor is cleared at the end, so while one
        /// drop is running, further increases do not start a second drop.
        /// </summary>
        protected IEnumerator RockAnimationEnumerator()
        {
            rockAnimationRock.position = rockAnimationStartPosition.position;
            rockAnimationRock.gameObject.SetActive(true);

            float startPositionY = rockAnimationStartPosition.position.y;

            float acceleration = 3.71f;
            var time = Time.time;
            SetEnginePosition();
            while (rockAnimationRock.position.y > rockAnimationEndPosition.position.y)
            {
                rockAnimationRock.position = new Vector3(rockAnimationRock.position.x, startPositionY - (acceleration * MathF.Pow(Time.time - time, 2)), rockAnimationRock.position.z);
                yield return null;
            }
            rockAnimationRock.gameObject.SetActive(false);
            createdItem.SetCreatedItemStack();

            rockAnimationCor = null;
        }

        /// <summary>
        /// Tweens the engine to min + fraction × (max - min), where fraction is remaining over
        /// total spot resources. The duration is 60 times the change in fraction; for example,
        /// going from 0.8 to 0.7 takes 6 s. With no spot, the target fraction is 0.
        /// </summary>
        protected void SetEnginePosition()
        {
            float enginePercent;
            if (SpotNotMono != null)
            {
                enginePercent = SpotNotMono.CurrentResourcesCount / SpotNotMono.MinerSpotVariation.ResourcesCount;
            }
            else
            {
                enginePercent = 0;
            }
            engine.DOLocalMove(new Vector3(engine.localPosition.x, engineMinPositionY + (enginePercent * (engineMaxPositionY - engineMinPositionY)), engine.localPosition.z), Mathf.Abs(actualEngineProgress-enginePercent)*60);

            actualEngineProgress = enginePercent;
        }

        /// <summary>
        /// Sets the engine height immediately with the same formula and records the fraction, for
        /// use on load and when a spot is assigned.
        /// </summary>
        protected void SetEnginePositionForce()
        {
            float enginePercent;
            if (SpotNotMono != null)
            {
                enginePercent = SpotNotMono.CurrentResourcesCount / SpotNotMono.MinerSpotVariation.ResourcesCount;
            }
            else
            {
                enginePercent = 0;
            }
            engine.localPosition = new Vector3(engine.localPosition.x, engineMinPositionY + (enginePercent * (engineMaxPositionY - engineMinPositionY)), engine.localPosition.z);
            actualEngineProgress = enginePercent;
        }

        #endregion

        /// <summary>
        /// Animates the engine when the build finishes during play, and snaps it into place when
        /// the build finishes while save data is loading.
        /// </summary>
        protected override void BuildFinish()
        {
            base.BuildFinish();
            if (!DataManager.isLoadData)
            {
                SetEnginePosition();
            }
            else
            {
                SetEnginePositionForce();
            }
        }

    }
}

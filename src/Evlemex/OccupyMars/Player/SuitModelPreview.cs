/*
 * Singleton that holds the preview suit model and helmet preview objects. While it exists, it asks
 * the actor profile updater to refresh the player avatar data whenever ChangeSuitSystem reports a
 * helmet change. Awake subscribes to that event, OnDestroy unsubscribes, and HelmetPreviewChange
 * shows or hides all helmet preview objects together.
 */
using PlayerProfile;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Player
{
    public class SuitModelPreview : MonoSingleton<SuitModelPreview>
    {
        //Suit model object that is used in conjuction with animator to preview current blend shapes values
        public GameObject SuitModelPreviewGameObject => suitModelPreviewGameObject;

        public List<GameObject> HelmetPreviewObjects => helmetPreviewObjects;

        [SerializeField] private GameObject suitModelPreviewGameObject;
        [SerializeField] private List<GameObject> helmetPreviewObjects;
        [SerializeField] private ActorProfileUpdater actorProfileUpdater;
        public void Awake()
        {
            // Needs the ChangeSuitSystem singleton to be available when this Awake runs.
            MonoSingleton<ChangeSuitSystem>.Instance.OnHelmetChanged += OnChangedHelmetModel;
        }

        private void OnChangedHelmetModel(SuitProfile suitProfile)
        {
            actorProfileUpdater.TryUpdatePlayerAvatarData();
        }

        public void HelmetPreviewChange(bool value)
        {
            // Applies the same active state to every listed object; an empty list does nothing.
            for(int i = 0; i < HelmetPreviewObjects.Count; i++)
            {
                HelmetPreviewObjects[i].SetActive(value);
            }
        }

        public void OnDestroy()
        {
            // While the scene is unloading, ChangeSuitSystem is not accessed and the handler stays
            // attached.
            if (!DataManager.Instance.DuringSceneUnloading)
            {
                MonoSingleton<ChangeSuitSystem>.Instance.OnHelmetChanged -= OnChangedHelmetModel;
            }
        }
    }
}

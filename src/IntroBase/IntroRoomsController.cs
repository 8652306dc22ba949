/*
 * Manages the intro base rooms. Each IntroRoom holds a light group, its renderers and its iris
 * openers. At runtime the controller waits two seconds, lights room 14 and then follows the
 * always-render-environment graphics setting. ActivateEverything restores each room's light from
 * its shouldBeActive flag and moves the simplified meshes to the DEFAULT layer. Because of
 * ExecuteInEditMode, enabling or disabling the component in the editor outside play mode collects
 * the renderers of every room again. An IntroRoom is shown or hidden by moving its renderers
 * between the DEFAULT and NOT_RENDERER layers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.GameSettings;
using GameSettings = Evlemex.OccupyMars.GameSettings;
using UltimateSurvival;
using UnityEngine;

namespace IntroBase
{
    [ExecuteInEditMode]
    public class IntroRoomsController : MonoBehaviour
    {
        [SerializeField] private GameObject[] objectsToEnabledAfterIntro;
        public GameObject terrain;
        public GameObject botsParent;
        public GameObject lightsParent;

        [Header("Rooms managment")]
        public GameObject simplifiedParent;
        public List<IntroRoom> rooms;
        public List<Renderer> simplifiedMeshes;

        public int roomToActivate;

        /// <summary>
        /// Holds the last index passed to ActivateRoom. DeactivateRoom doesn't change it.
        /// </summary>
        public int currentRoom;

        public int roomToDeactivate;

        public IntroRoomNPCAnimatorActivator npcAnimatorActivator;

        public void Awake()
        {
            // Finds the object tagged Terrain. If there is none, terrain is null and
            // ActivateWholeTerrain throws.
            terrain = GameObject.FindWithTag("Terrain");
        }

        IEnumerator Start()
        {
            // ExecuteInEditMode also runs Start in the editor, so the delayed room activation and
            // the settings subscription happen only in play mode. ActivateRoom(14) needs at least
            // 15 rooms.
            if(Application.isPlaying)
            {
                yield return new WaitForSeconds(2);
                ActivateRoom(14);
                GameSettings.Graphics.OnAlwaysRenderEnviromentChanged += OnAlwaysRenderEnviromentChanged;
            }
        }

        public void ActivateRoomsObjects()
        {
            simplifiedParent.SetActive(true);
            foreach(IntroRoom room in rooms)
            {
                room.MakeObjectsRendered();
                room.roomParent.SetActive(true);
                // One coroutine per room, so every room opens its irises at the same moment and
                // closes them one second later.
                StartCoroutine(ClosingAndOpeningBrokenIris(room));
            }
        }

        private IEnumerator ClosingAndOpeningBrokenIris(IntroRoom room)
        {
            room.OpenIrises();
            yield return new WaitForSeconds(1f);
            room.CloseIrises();
        }

        public void ActivateEverything()
        {
            MonoSingleton<QualityController>.Instance.SetEnviromentRenderState(true);
            foreach(IntroRoom room in rooms)
            {
                // Only rooms that ActivateRoom last flagged, and DeactivateRoom hasn't cleared,
                // get their lights on.
                room.lightGroup.SetActive(room.shouldBeActive);
            }

            foreach(Renderer renderer in simplifiedMeshes)
            {
                renderer.gameObject.layer = Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.DEFAULT;
            }
        }

        [ContextMenu("CollectRenderers")]
        public void CollectRenderersInRooms()
        {
            foreach(IntroRoom room in rooms)
            {
                room.CollectRenderers();
            }

            // Simplified meshes are collected as MeshRenderers only, while rooms also collect
            // SkinnedMeshRenderers.
            simplifiedMeshes = new List<Renderer>(simplifiedParent.GetComponentsInChildren<MeshRenderer>());
        }

        public void ActivateRoom(int index)
        {
            currentRoom = index;
            rooms[index].lightGroup.SetActive(true);
            rooms[index].shouldBeActive = true;
            npcAnimatorActivator.EnableAnimatorsInRoom(index);
        }

        public void DeactivateRoom(int index)
        {
            rooms[index].lightGroup.SetActive(false);
            rooms[index].shouldBeActive = false;
            npcAnimatorActivator.DisableAnimatorsInRoom(index);
        }

        public void ActivateWholeTerrain()
        {
            foreach(Transform child in terrain.transform)
            {
                child.gameObject.SetActive(true);
            }
        }

        public void ShowObjectsAfterIntro()
        {
            foreach(GameObject obj in objectsToEnabledAfterIntro)
            {
                obj.gameObject.SetActive(true);
            }
        }

        public void DeactivateLights()
        {
            foreach(Transform child in lightsParent.transform)
            {
                child.gameObject.SetActive(false);
            }
        }

        public void DeactivateBots()
        {
            botsParent.SetActive(false);
        }

        public void OnAlwaysRenderEnviromentChanged(bool value)
        {
            if(value)
            {
                ActivateEverything();
            }
            else
            {
                // When the setting turns off, flagged rooms are rendered again.
                // MakeObjectsRendered switches their light group off and ActivateRoom switches it
                // back on, so this order leaves the light on.
                foreach(IntroRoom room in rooms)
                {
                    if(room.shouldBeActive)
                    {
                        room.MakeObjectsRendered();
                        // IndexOf returns the first matching entry, so a room listed twice always
                        // maps to its first index.
                        ActivateRoom(rooms.IndexOf(room));
                    }
                }
            }
        }

        private void OnEnable()
        {
            CheckCollectStatus();
        }

        private void OnDisable()
        {
            CheckCollectStatus();
            // Removes the handler that Start added after its delay. Removing a handler that was
            // never added does nothing.
            GameSettings.Graphics.OnAlwaysRenderEnviromentChanged -= OnAlwaysRenderEnviromentChanged;
        }

        public void CheckCollectStatus()
        {
            // Runs only in the editor outside play mode, so play sessions and builds keep the
            // serialized lists as they are.
            if(!Application.isPlaying && Application.isEditor)
            {
                CollectRenderersInRooms();
            }
        }
    }

    /// <summary>
    /// Serializable so its lists and flag are stored with the controller. shouldBeActive records
    /// whether the room's light group belongs on when lights are restored.
    /// </summary>
    [Serializable]
    public class IntroRoom
    {
        public GameObject roomParent;
        public GameObject lightGroup;
        public List<Renderer> renderers;
        public List<IntroIrisOpener> irisOpeners;


        public bool shouldBeActive = false;

        public void CloseIrises()
        {
            foreach(IntroIrisOpener opener in irisOpeners)
            {
                // Sets the "Open" animator bool on every iris in the room.
                opener.animator.SetBool("Open", false);
            }
        }

        public void OpenIrises()
        {
            foreach(IntroIrisOpener opener in irisOpeners)
            {
                opener.animator.SetBool("Open", true);
            }
        }


        public void MakeObjectsRendered()
        {
            foreach(Renderer Renderer in renderers)
            {
                // A null entry is logged and skipped, and the remaining renderers are still
                // processed.
                if (Renderer == null)
                {
                    Debug.LogError("Some of renderers are empty. Use CollectRenderers method from ContextMenu of IntroRoomController");
                    continue;
                }
                Renderer.gameObject.layer = Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.DEFAULT;
                // The light group is switched off inside the loop, so with an empty renderers list
                // it keeps its current state.
                lightGroup.SetActive(false);
            }
        }

        public void HideObjectsFromRendering()
        {
            foreach(Renderer Renderer in renderers)
            {
                if (Renderer == null)
                {
                    Debug.LogError("Some of renderers are empty. Use CollectRenderers method from ContextMenu of IntroRoomController");
                    continue;
                }
                Renderer.gameObject.layer = Evlemex.OccupyMars.Utils.Keys.Values.LayerValue.NOT_RENDERER;
                lightGroup.SetActive(false);
            }
        }

        public void CollectRenderers()
        {
            // Replaces both lists. By default GetComponentsInChildren skips components on inactive
            // children, so those are not collected.
            renderers = new List<Renderer>();
            renderers.AddRange(roomParent.GetComponentsInChildren<MeshRenderer>());
            renderers.AddRange(roomParent.GetComponentsInChildren<SkinnedMeshRenderer>());

            irisOpeners = new List<IntroIrisOpener>(roomParent.GetComponentsInChildren<IntroIrisOpener>());
        }
    }
}

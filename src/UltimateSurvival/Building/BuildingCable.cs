/*
 * Manages a cable building piece through preview, placement, loading and saving. SetState switches
 * between a preview look (preview material, colliders off, sockets hidden) and a placed state.
 * When placed, it turns on cable collisions, removes the carried item mesh, creates save data and
 * subscribes onSaveFunc to DataManager.OnSaveData. Start hooks onLoadFunc to
 * DataManager.OnLoadDataAfter2xBuildings while the piece is uninitialized, so a loaded cable
 * restores itself through Cable.onLoad or is deleted with its data. OnDestroy removes those
 * subscriptions and the death listener on the piece it is attached to.
 */
using System.Collections;
using System.Collections.Generic;
using DevionGames.UIWidgets;
using Mirror;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UltimateSurvival;
using UnityEngine.Serialization;

namespace UltimateSurvival.Building
{
    // Outside Building functions
    public class BuildingCable : BuildingPiece
    {
        /// <summary>
        /// Cable supplies the end node, the collision switch and the load and save calls used
        /// below; itemMesh is destroyed once the cable is placed or loaded.
        /// </summary>
        [Header("Cable System")]
        public CableSystem Cable;
        public GameObject itemMesh;
        public string itemName;
        public Material redMaterial;

        public override void SetState(PieceState state, bool buildedInside = false, bool fromTutorial = false)
        {
            // Start runs first when m_Initialized is false, which also registers onLoadFunc for
            // this piece.
            if (!m_Initialized) Start();
            if (state == PieceState.Preview)
            {
                SetMaterials(m_PreviewMat);

                foreach (Collider col in m_Colliders)
                {
                    if (col) col.enabled = false;
                    else {
                        // Null colliders are reported in preview but skipped silently in the
                        // placed branch.
                        Debug.LogError("A collider was found null in the collider list!", this);
                    }
                }
                foreach (Socket sock in m_Sockets)
                {
                    sock.gameObject.SetActive(false);
                }
            }
            else if (state == PieceState.Placed)
            {
                SetMaterials(m_InitialMaterials);

                foreach (Collider col in m_Colliders)
                {
                    if (col) col.enabled = true;
                }
                foreach (Socket sock in m_Sockets)
                {
                    sock.gameObject.SetActive(true);
                }
                if (m_CheckStability && AttachedOn != null) 
                {
                    // Listening to the Death event of the entity this cable is attached on means
                    // On_SocketDeath is called when that entity dies.
                    EntityEventHandler health = AttachedOn.GetComponent<EntityEventHandler>();
                    if (health != null)
                        health.Death.AddListener(On_SocketDeath);
                }

                if (AttachedOn == null) this.Cable.GetEndNode().Free(); // It will be useless if the base is on the ground
                Cable.IsCollisions = true;
                Destroy(itemMesh);
                BuildingData.CreateData(this.ID, this.transform, Color.white); // here we create saving data for the building!
                DataManager.OnSaveData += onSaveFunc;
            }

            m_State = state;
        }

        protected override void OnDestroy()
        {
            if(interiorsToChange)
                interiorsToChange.InteriorsTaken.Remove(this);
            if (AttachedOn != null)
            {
                EntityEventHandler health = AttachedOn.GetComponent<EntityEventHandler>();
                if (health != null)
                    health.Death.RemoveListener(On_SocketDeath);
            }
            // Both handlers are removed whether or not they were added, since removing a delegate
            // that is not subscribed has no effect.
            DataManager.OnLoadDataAfter2xBuildings -= onLoadFunc;
            DataManager.OnSaveData -= onSaveFunc;
        }
        public void DelData()
        {
            BuildingData.DeleteData(this.ID, this.transform);
        }
        public void onLoadFunc()
        {
            try
            {
                SetMaterials(m_InitialMaterials);
                bool idkWhatThisFuckingThing;
                foreach (Socket sock in m_Sockets)
                {
                    sock.gameObject.SetActive(true);
                }
                if (m_CheckStability && AttachedOn != null)
                {
                    EntityEventHandler health = AttachedOn.GetComponent<EntityEventHandler>();
                    if (health != null)
                        health.Death.AddListener(On_SocketDeath);
                }

                // The cable is discarded only when onLoad returns false and its out flag is also
                // false; if either is true, setup continues.
                if (!Cable.onLoad(out idkWhatThisFuckingThing) && !idkWhatThisFuckingThing)
                {
                    DelData();
                    Destroy(gameObject);
                    // Returning here skips the save subscription, so a discarded cable adds no
                    // save handler.
                    return;
                }
                Cable.IsCollisions = true;
                Destroy(itemMesh);
                DataManager.OnSaveData += onSaveFunc;
            }
            catch (System.Exception ex)
            {
                // Handle the exception
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }
        public void onSaveFunc()
        {
            try
            {
                // Exceptions from Cable.onSave are logged here, so a failure does not propagate
                // out of the OnSaveData invocation.
                Cable.onSave();
            }
            catch (System.Exception ex)
            {
                // Handle the exception
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }
        public override void Start()
        {
            if (!m_Initialized)
            {
                // The load hook is added only while m_Initialized is false, and OnDestroy removes
                // it again.
                DataManager.OnLoadDataAfter2xBuildings += onLoadFunc;
            }
            base.Start();
        }
    }
}

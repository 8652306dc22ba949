/*
 * Tracks a meteorite event's state outside the scene object. It creates the falling meteor through
 * WeatherEventSystem, shows the crater and rock when the meteor hits, and saves and restores
 * flight position, velocity and hit flags. OnConnectWithTerrainSpawnedObjec is where work begins.
 * With idInDataToSave at -1 it starts a new meteor and tracked event. Otherwise it rebuilds either
 * a frozen in-flight meteor, which resumes when the start button is clicked, or the landed crater
 * and rock. The first undamaged hit on the rock ends the event through OnEventEnded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.UI;
using DG.Tweening;
using Evlemex;
using UltimateSurvivalMod;
using Evlemex.DevConsole;



namespace Evlemex.OccupyMars.QuestEventSystem.Meteorite
{
    public class MeteoriteObjectNotMono : TerrainSpawnedObjectNotMono, ISpawnedEventNotMono
    {
        /// <summary>
        /// Snapshot written by Save and read back by Load, so Load depends on an earlier Save
        /// having filled it.
        /// </summary>
        private MeteoriteObjectNotMonoES2 meteoriteES2;
        public MeteoriteObject MeteoriteObject { get; private set; }
        public bool WasSpawnedMeteorite { get; private set; }
        public bool MeteoriteHitGround { get; private set; }
        public Vector3 MeteoriteTarget { get; private set; }
        public Vector3 MeteoritePosition { get; private set; }
        public Vector3 Velocity { get; private set; }
        public Vector3 Rotation { get; private set; }
        public Meteor Meteorite { get; private set; }
        /// <summary>
        /// Only true passes through this setter, and only before the meteorite has hit the ground,
        /// so a falling meteorite stays marked and each save takes its live position. After the hit
        /// any value is ignored, so code that must force an update writes needUpdate directly.
        /// </summary>
        public override bool NeedUpdate
        {
            get => base.NeedUpdate; set
            {
                if (!MeteoriteHitGround)
                {
                    if (value)
                    {
                        base.NeedUpdate = value;
                    }
                }
            }
        }
        /// <summary>
        /// Expects a MeteoriteObjectNotMonoES2. The saved ID is assigned before SaveIDManager.GetID
        /// is called. A meteorite that has not landed is marked for update so later saves keep
        /// capturing its live flight data.
        /// </summary>
        public override void SetParametersFromLoad(TerrainSpawnedObjectNotMonoES2 fromES2)
        {
            base.SetParametersFromLoad(fromES2);
            var fromES2Meteorite = fromES2 as MeteoriteObjectNotMonoES2;
            WasSpawnedMeteorite = fromES2Meteorite.WasSpawnedMeteorite;
            MeteoriteHitGround = fromES2Meteorite.MeteoriteHitGround;
            MeteoriteTarget = fromES2Meteorite.MeteoriteTarget;
            MeteoritePosition = fromES2Meteorite.MeteoritePosition;
            Velocity = fromES2Meteorite.Velocity;
            Rotation = fromES2Meteorite.Rotation;
            ID = fromES2Meteorite.ID;
            GameControllerSecond.Instance.SaveIDManager.GetID(this);
            if (!MeteoriteHitGround)
            {
                NeedUpdate = true;
            }
        }
        /// <summary>
        /// The Unity bool check skips the save hand-off once the GameControllerSecond singleton no
        /// longer exists.
        /// </summary>
        public override void UpdateValueOnDestroy()
        {
            if (GameControllerSecond.Instance)
            {
                GameControllerSecond.Instance.MeteoriteEventSystemObjectController.AddToSave(this);
            }
        }
        public void Save()
        {
            meteoriteES2 = new MeteoriteObjectNotMonoES2();
            meteoriteES2.Init(this);
        }
        public void Load()
        {
            SetParametersFromLoad(meteoriteES2);
        }
        /// <summary>
        /// Hides the crater and rock until impact, asks the weather system for a meteor aimed at
        /// position, and marks this meteorite as in flight with that point as its target.
        /// </summary>
        public void CreateMeteorite(MeteoriteObject meteoriteObject, Vector3 position)
        {

            this.MeteoriteObject = meteoriteObject;
            this.MeteoriteObject.CraterPrefab.SetActive(false);
            MeteoriteObject.RockPrefab.gameObject.SetActive(false);
            Meteorite = WeatherEventSystem.Instance.EventMeteor(position);
            this.Meteorite.OnHit += MeteoriteHit;
            this.MeteoriteHitGround = false;
            this.WasSpawnedMeteorite = true;
            MeteoriteTarget = position;
        }
        /// <summary>
        /// Unsubscribes first so a second hit report does nothing. The crater appears at once and
        /// the rock follows through a coroutine hosted on GameControllerSecond, since this class
        /// has no MonoBehaviour of its own. Flight fields are then cleared so later saves record a
        /// landed meteorite.
        /// </summary>
        void MeteoriteHit()
        {
            this.Meteorite.OnHit -= MeteoriteHit;
            if (MeteoriteObject != null)
            {
                GameControllerSecond.Instance.StartCoroutine(DelayedRockEnable());
                MeteoriteObject.CraterPrefab.SetActive(true);
            }
            this.MeteoriteHitGround = true;
            this.WasSpawnedMeteorite = false;
            this.MeteoriteTarget = Vector3.zero;
            this.Meteorite = null;
            // Written to the field because the NeedUpdate setter ignores any value after the hit.
            needUpdate = true;
        }
        /// <summary>
        /// WaitForSeconds uses scaled game time, so the rock appears one second of game time after
        /// the crater.
        /// </summary>
        IEnumerator DelayedRockEnable()
        {
            yield return new WaitForSeconds(1f);
            MeteoriteObject.RockPrefab.gameObject.SetActive(true);
        }
        /// <summary>
        /// Only the first scene object to connect is kept; later calls return at once.
        /// </summary>
        public override void OnConnectWithTerrainSpawnedObjec(TerrainSpawnedObject terrainSpawnedObject)
        {
            if (this.MeteoriteObject != null)
            {
                return;
            }
            this.MeteoriteObject = terrainSpawnedObject as MeteoriteObject;
            // A value of -1 takes the new-event path: a fresh meteor, a rock-damage subscription
            // and a tracked event notification. Any other value restores from saved fields.
            if (idInDataToSave == -1)
            {
                NeedUpdate = true;
                CreateMeteorite(MeteoriteObject, MeteoriteObject.transform.position);
                MeteoriteObject.RockPrefab.OnRockDamaged += OnEventEnded;
                CreateTrackedEventData(Language.Get(KeyTranslation.MeteotireEventNotification));
            }
            else
            {
                // The saved crater rotation is applied even while the crater is still hidden, so
                // it is correct when impact shows it.
                this.MeteoriteObject.CraterPrefab.transform.rotation = Quaternion.Euler(Rotation);
                // Restoring a meteor still in flight replaces any existing meteor with one at the
                // saved position and velocity.
                if (WasSpawnedMeteorite)
                {
                    MeteoriteObject.CraterPrefab.SetActive(false);
                    MeteoriteObject.RockPrefab.gameObject.SetActive(false);
                    if (this.Meteorite != null)
                    {
                        UnityEngine.Object.Destroy(this.Meteorite.gameObject);
                    }
                    this.Meteorite = WeatherEventSystem.Instance.MeteorSaved(MeteoritePosition, Velocity);
                    this.Meteorite.OnHit += MeteoriteHit;
                    MeteoriteObject.RockPrefab.OnRockDamaged += OnEventEnded;
                    // Kinematic keeps the restored meteor frozen in place until
                    // OnMeteoriteActivate runs on the start button click.
                    this.Meteorite._rb.isKinematic = true;
                    DataManager.OnStartButtonClick += OnMeteoriteActivate;
                }
                // A meteorite that has already landed gets its crater and rock shown at once,
                // without the one-second delay used after a live hit.
                if (MeteoriteHitGround)
                {
                    MeteoriteObject.CraterPrefab.SetActive(true);
                    MeteoriteObject.RockPrefab.gameObject.SetActive(true);
                    MeteoriteObject.RockPrefab.OnRockDamaged += OnEventEnded;
                }
                else
                {
                    NeedUpdate = true;
                }
            }
        }
        /// <summary>
        /// The handler unsubscribes on the first damage report it receives. The ending steps then
        /// run only if that report is for a rock not damaged before, no scene is unloading, and
        /// GameControllerSecond still exists.
        /// </summary>
        void OnEventEnded(BaseRockDestroyer.RockDamageData rockDamageData)
        {
            MeteoriteObject.RockPrefab.OnRockDamaged -= OnEventEnded;
            if (rockDamageData.WasDamagedBefore)
            {
                return;
            }
            if (DataManager.Instance.DuringSceneUnloading)
            {
                return;
            }
            if (GameControllerSecond.Instance != null)
            {
                GameControllerSecond.Instance.PipboyGUI.questLog.TabGroup.AddNotification(2);
                NewQuestMessageController.instance.InitEventEndedMessage();
                Debug.Log("MeteoriteObjectNotMono: event ended");
                ModifyTrackedEventData(true);
                RemoveTrackedEventData();
            }
        }
        public override bool HasTerrainSpawnedObjectRefference()
        {
            return this.MeteoriteObject != null;
        }
        /// <summary>
        /// Unsubscribes so it runs once. It then restores physics and the saved Velocity, or
        /// returns early if the meteor no longer exists.
        /// </summary>
        public void OnMeteoriteActivate()
        {
            DataManager.OnStartButtonClick -= OnMeteoriteActivate;
            if (this.Meteorite == null)
            {
                return;
            }
            this.Meteorite._rb.isKinematic = false;
            this.Meteorite._rb.velocity = Velocity;

        }
        public string GetHeader()
        {
            return Language.Get(KeyTranslation.MeteotireEventName);
        }
        public string GetDescription()
        {
            return Language.Get(KeyTranslation.MeteotireEventDesc);
        }
        /// <summary>
        /// Points at the crater when both it and the scene object are alive by Unity's null check,
        /// otherwise falls back to GetFakeTarget.
        /// </summary>
        public GameObject GetTarget()
        {
            if (this.MeteoriteObject && this.MeteoriteObject.CraterPrefab)
            {
                return this.MeteoriteObject.CraterPrefab;
            }
            return GetFakeTarget();
        }
    }
    public class MeteoriteObjectNotMonoES2 : TerrainSpawnedObjectNotMonoES2
    {
        public bool WasSpawnedMeteorite;
        public bool MeteoriteHitGround;
        public Vector3 MeteoriteTarget;
        public Vector3 MeteoritePosition;
        public Vector3 Velocity;
        public Vector3 Rotation;
        /// <summary>
        /// Rotation is copied only when a scene object is attached, so it otherwise stays at the
        /// zero default. Target, position and velocity are read from the live meteor only while it
        /// is in flight, which needs Meteorite to be non-null whenever WasSpawnedMeteorite is set.
        /// A landed meteorite saves them as zero vectors.
        /// </summary>
        public override TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            base.Init(terrainSpawnedObjectNotMono);
            var notMonoMeteorite = terrainSpawnedObjectNotMono as MeteoriteObjectNotMono;
            WasSpawnedMeteorite = notMonoMeteorite.WasSpawnedMeteorite;
            MeteoriteHitGround = notMonoMeteorite.MeteoriteHitGround;
            if (notMonoMeteorite.MeteoriteObject)
            {
                Rotation = notMonoMeteorite.MeteoriteObject.CraterPrefab.transform.eulerAngles;
            }
            if (WasSpawnedMeteorite)
            {
                MeteoriteTarget = notMonoMeteorite.MeteoriteTarget;
                MeteoritePosition = notMonoMeteorite.Meteorite.transform.position;
                Velocity = notMonoMeteorite.Meteorite.Velocity;
            }
            return this;
        }
    }
}

/*
 * Manages a cable socket's visual and health state. The emission color of its light renderers and
 * its collider follow the connection state. A broken-state particle effect is picked from
 * dataStorage by substance type. SetStatus moves the socket between Work and Broken: the first
 * break sets HP to 0 and spawns the effect, which is shown only while havePower is true. Repair
 * adds HP while broken and returns the socket to Work once HP reaches 100; a methane socket
 * instead triggers an explosion on its effect object. changeBrokenFxSubstance rebuilds an existing
 * effect after the substance changes, and interaction hold/end calls are forwarded to
 * interactableUse only while interactableUseStarted is true.
 */
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;
using UltimateSurvival.Building;
using System.Collections.Generic;
using Evlemex.OccupyMars.PowerSystem;

namespace Evlemex.OccupyMars.ElecSubsSystem
{
    public class BasePlugSocket : Door
    {
        /// <summary>
        /// Work/broken state; SetStatus uses it to run the break setup only once, and Repair does
        /// nothing unless it is Broken.
        /// </summary>
        protected PlugSocketStatus socketStatus;

        [HeaderAttribute("PlugSocket")]
        [SerializeField]
        protected Socket socket = null;
        [SerializeField]
        protected Renderer[] lightElems = null;
        /// <summary>
        /// Written only by changeEmission and read through Connected.
        /// </summary>
        protected bool connected = false;
        protected bool toogle = false;
        [SerializeField]
        protected InteractableObject interactableUse;
        protected ParticleSystem sparkParticle;
        protected UnitVitals pieceVitals;
        [SerializeField]
        protected SubstanceType substanceType;
        /// <summary>
        /// Effect instance parented to this transform. It stays null until the first break, and
        /// changeBrokenFxSubstance replaces it.
        /// </summary>
        protected GameObject BrokenFX;
        [SerializeField]
        protected Vector3 fxOffset = new Vector3(0, 0,0);
        [SerializeField]
        protected ElecSubsDataStorage dataStorage;


        public virtual SubstanceType SubstanceType
        {
            get => substanceType;
            set => substanceType = value;
        }

        public Socket Socket => socket;
        public bool Connected => connected;
        public InteractableObject InteractableUse { get => interactableUse; set => interactableUse = value; }
        public ParticleSystem SparkParticle { get => sparkParticle; set => sparkParticle = value; }
        /// <summary>
        /// Invoked at the end of every changeEmission call, on connect and on disconnect alike.
        /// </summary>
        public System.Action actionAfterConnetCable;

        /// <summary>
        /// SetStatus sets it to 0 when the socket breaks and to 100 when it works; Repair raises it
        /// in between.
        /// </summary>
        protected float currentHP = 100;
        [SerializeField]
        protected bool canConnectCable = true;
        /// <summary>
        /// While true, hold and end interactions are also passed to interactableUse; OnInteractEnd
        /// clears it after forwarding the end.
        /// </summary>
        protected bool interactableUseStarted = false;
        public virtual void Init(UnitVitals vitals)
        {
            pieceVitals = vitals;
        }

        /// <summary>
        /// The base version reports no plugs: it writes 0 to plugsCount and returns index 0. The
        /// ref parameter lets overrides return both an index and a count.
        /// </summary>
        public virtual int getIdInPlugs(ref int plugsCount)
        {
            plugsCount = 0;
            return 0;
        }

        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            // Uses crosshair message slot 0. Its visibility depends on toogle and
            // allowInteraction, and its text color on allowInteraction.
            GameController.Crossair.listOfMessages[0].Toggle(toogle, allowInteraction);
            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }
        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            // Undoes what OnRaycastUpdate showed: hides the HP panel, hides and empties message 0,
            // resets toogle and shows the normal crosshair again.
            MonoSingleton<HPCirclePanel>.Instance.hide();
            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            toogle = false;
            GameController.Crossair.listOfMessages[0].SetText("");
            GameController.Crossair.m_CurrentCrosshair.SetActive(true);
        }

        override public void OnInteractHold(PlayerEventHandler player)
        {
            base.OnInteractHold(player);
            if (interactableUseStarted)
            {
                InteractableUse.OnInteractHold(player);
            }
        }

        override public void OnInteractEnd(PlayerEventHandler player)
        {
            base.OnInteractEnd(player);
            if (interactableUseStarted)
            {
                InteractableUse.OnInteractEnd(player);
                interactableUseStarted = false;
            }
        }
        /// <summary>
        /// Static list shared by all sockets and reused for every renderer, so the material lookup
        /// allocates no new list each call.
        /// </summary>
        static List<Material> emissionsMaterials = new List<Material>();
        public void changeEmission(Color lightColor, bool connected)
        {
            foreach (Renderer r in lightElems)
            {
                emissionsMaterials.Clear();
                r.GetMaterials(emissionsMaterials);
                // Only the material at index 1 gets the new emission color, so every light
                // renderer needs at least two materials.
                emissionsMaterials[1].SetColor("_EmissionColor", lightColor);
            }
            this.connected = connected;

            // The collider is enabled exactly when the socket is not connected.
            if (Connected)
                GetComponent<Collider>().enabled = false;
            else
                GetComponent<Collider>().enabled = true;
            actionAfterConnetCable?.Invoke();
        }

        //substance type me be change after init
        public void changeBrokenFxSubstance()
        {
            if (BrokenFX != null)
            {
                // The active state is read before the old effect is destroyed, so the replacement
                // can start hidden if the old one was hidden.
                bool active = BrokenFX.gameObject.activeSelf;
                Destroy(BrokenFX.gameObject);
                if (SubstanceType == global::SubstanceType.Methane)
                    BrokenFX = GameObject.Instantiate(dataStorage.methaneParticle, transform);
                else if (SubstanceType == global::SubstanceType.Oxygen)
                    BrokenFX = GameObject.Instantiate(dataStorage.airParticle, transform);
                else if (SubstanceType == global::SubstanceType.Water)
                    BrokenFX = GameObject.Instantiate(dataStorage.waterParticle, transform);
                else if (SubstanceType == global::SubstanceType.Power)
                    BrokenFX = GameObject.Instantiate(dataStorage.powerParticle, transform);
                BrokenFX.transform.localPosition = fxOffset;
                // With the piece scaled (1,1,-1) the effect keeps zero rotation; in every other
                // case, including no vitals, it is turned 180 degrees about X.
                if (pieceVitals && pieceVitals.transform.localScale == new Vector3(1, 1, -1))
                    BrokenFX.transform.localEulerAngles = new Vector3(0, 0, 0);
                else
                    BrokenFX.transform.localEulerAngles = new Vector3(180, 0, 0);
                if (!active)
                    BrokenFX.SetActive(false);
            }
        }

        public void SetStatus(PlugSocketStatus _status, bool havePower)
        {
            if (_status == PlugSocketStatus.Broken)
            {
                // Only the first transition to Broken resets HP and creates the effect. Later
                // Broken calls just show or hide the effect.
                if (socketStatus != PlugSocketStatus.Broken)
                {
                    socketStatus = _status;
                    currentHP = 0f;
                    if (BrokenFX == null)
                    {
                        if (SubstanceType == global::SubstanceType.Methane)
                            BrokenFX = GameObject.Instantiate(dataStorage.methaneParticle, transform);
                        else if (SubstanceType == global::SubstanceType.Oxygen)
                            BrokenFX = GameObject.Instantiate(dataStorage.airParticle, transform);
                        else if (SubstanceType == global::SubstanceType.Water)
                            BrokenFX = GameObject.Instantiate(dataStorage.waterParticle, transform);
                        else if (SubstanceType == global::SubstanceType.Power)
                            BrokenFX = GameObject.Instantiate(dataStorage.powerParticle, transform);
                        BrokenFX.transform.localPosition = fxOffset;
                        if (pieceVitals && pieceVitals.transform.localScale == new Vector3(1, 1, -1))
                            BrokenFX.transform.localEulerAngles = new Vector3(0, 0, 0);
                        else BrokenFX.transform.localEulerAngles = new Vector3(180, 0, 0);
                    }
                }
                // Example: a broken power socket whose network loses power gets SetStatus(Broken,
                // false), which hides the effect while the socket stays Broken.
                if (havePower)
                    BrokenFX.SetActive(true);
                else
                {
                    BrokenFX.SetActive(false);
                }
            }
            else if (_status == PlugSocketStatus.Work)
            {
                // Working restores full HP and hides the effect, but keeps it for the next break.
                socketStatus = _status;
                currentHP = 100f;
                if (BrokenFX != null)
                    BrokenFX.SetActive(false);
            }
        }
        public float GetHP() => currentHP;
        /// <summary>
        /// Example: broken at 0 HP, Repair(40) three times gives 40, then 80, then 120. The third
        /// call reaches 100 or more, so SetStatus(Work) sets HP to exactly 100.
        /// </summary>
        public void Repair(float value)
        {
            if (socketStatus != PlugSocketStatus.Broken)
                return;
            if (SubstanceType == global::SubstanceType.Methane)
            {
                // A methane socket returns here before any HP change, so it never reaches Work
                // through Repair. Its effect object must carry an ExplosionMethane component.
                BrokenFX.GetComponent<ExplosionMethane>().Explode();
                return;
            }
            if (currentHP < 100)
            {
                currentHP += value;
                if (currentHP >= 100f)
                    SetStatus(PlugSocketStatus.Work, true);
            }
        }

        /// <summary>
        /// The base version always allows connection; overrides can refuse it.
        /// </summary>
        public virtual bool CanDeviceConnect()
        {
            return true;
        }
    }
}

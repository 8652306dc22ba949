/*
 * Drives one helmet message for rover loading and unloading zones, picking among four texts by
 * priority. Enable and Disable are both routed to SetState, so every toggling setter, true or
 * false, re-evaluates all flags instead of simply showing or hiding. ConditionNoElectricity and
 * ConditionInventoryFull do not toggle and take effect only at the next zone or drive-mode change.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
    [Serializable]
    public class UnloadZoneMessageGUITPP : MessageDisplayGUITPP
    {
        public enum State
        {
            NONE,
            UNLOAD,
            NO_ELECTRICITY,
            FULL_CRUSHER_INVENTORY,
            LOAD
        }
        /// <summary>
        /// Which message is shown, with NONE meaning hidden; SetState compares against it so an
        /// unchanged state does not re-run Enable.
        /// </summary>
        State state = State.NONE;

        [SerializeField]
        protected Color errorImageColor, errorTextColor;

        bool conditionRoverDriveMode = false;
        bool conditionUnloadZone = false;
        bool conditionLoadZone = false;
        bool conditionNoElectricity = false;
        bool conditionInventoryFull = false;
        public bool ConditionUnloadZone 
        { 
            protected get => conditionUnloadZone;
            set
            {
                conditionUnloadZone = value;
                Toggle(value);
            }
        }

        public bool ConditionLoadZone
        {
            protected get => conditionLoadZone;
            set
            {
                conditionLoadZone = value;
                Toggle(value);
            }
        }
       
        public bool ConditionRoverDriveMode
        {
            protected get => conditionRoverDriveMode;
            set
            {
                conditionRoverDriveMode = value;
                Toggle(value);
            }
        }

        public bool ConditionNoElectricity { protected get => conditionNoElectricity; set => conditionNoElectricity = value; }

        public bool ConditionInventoryFull { protected get => conditionInventoryFull; set => conditionInventoryFull = value; }


        protected override void Enable()
        {
            SetState();
        }
        protected override void Disable()
        {
            SetState();
        }

        /// <summary>
        /// Priority inside a zone in drive mode is full inventory, then no electricity, then
        /// unload, then load. For example an unload zone in drive mode with no electricity gives
        /// NO_ELECTRICITY with the error colors, although the zone is an unload one.
        /// </summary>
        protected void SetState()
        {
            if (conditionUnloadZone || conditionLoadZone)
            {
                if (conditionRoverDriveMode)
                {
                    if (ConditionInventoryFull)
                    {
                        if(state != State.FULL_CRUSHER_INVENTORY)
                        {
                            // Clearing actived lets base Enable pass its already-shown guard, so
                            // the objects stay on and Update runs again with the new state.
                            actived = false;
                            state = State.FULL_CRUSHER_INVENTORY;
                            base.Enable();
                        }
                    }
                    else if (ConditionNoElectricity)
                    {
                        if (state != State.NO_ELECTRICITY)
                        {
                            actived = false;
                            state = State.NO_ELECTRICITY;
                            base.Enable();
                        }
                    }
                    else if (conditionUnloadZone)
                    {
                        if (state != State.UNLOAD)
                        {
                            actived = false;
                            state = State.UNLOAD;
                            base.Enable();
                        }
                    }
                    else if (conditionLoadZone)
                    {
                        if (state != State.LOAD)
                        {
                            actived = false;
                            state = State.LOAD;
                            base.Enable();
                        }
                    }
                    // Inside a zone in drive mode the state never drops to NONE; an unchanged
                    // state leaves the current message as it is.
                    return;
                } 
            }
            // Reached when outside both zones or not in drive mode; base Disable hides the
            // objects.
            state = State.NONE;
            base.Disable();
        }

        public override void Update()
        {
            // NONE sets no text, so the last message stays in the hidden text component.
            base.Update();

            if(state == State.UNLOAD)
            {
                SetInfo(Language.Get(KeyTranslation.UnloadingZone), imageColor, textColor);
            }
            else if(state == State.LOAD)
            {
                SetInfo(Language.Get(KeyTranslation.LoadingZone), imageColor, textColor);
            }
            else if (state == State.NO_ELECTRICITY)
            {
                SetInfo(Language.Get(KeyTranslation.CrusherNeedsPowerToWork), errorImageColor, errorTextColor);
            }
            else if (state == State.FULL_CRUSHER_INVENTORY)
            {
                SetInfo(Language.Get(KeyTranslation.RoverErrorMsgDescription8), errorImageColor, errorTextColor);
            }
        }
    }
}

/*
 * Runs one fuse box in which fuses[0] is the global fuse that gates the others. Each fuse carries
 * a PowerDirection, and those not None form requiredFuses, built either at random by
 * SetRandomCorrectPaths or from loaded directions by UpdateRequiredFuses. FusePanel's button
 * handlers call SaveGlobaFuseStateBeforeChange and then TurnAction or SwitchAction, which decide
 * which fuses to report to eventAfterChange listeners. UpdateLight turns the lamp green or red and
 * raises FusesFixed. Burning a fuse locks the global switch and starts smoke until that fuse is
 * pulled, which runs the callbacks left on it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.FuseManagement
{
    public class FuseBox : MonoBehaviour
    {
        #region Events
        /// <summary>
        /// Raised by UpdateLight each time it finds the box healthy, so repeated refreshes raise it
        /// repeatedly.
        /// </summary>
        public event System.Action FusesFixed;
        #endregion

        /// <summary>
        /// Order matters: index 0 is the global fuse, and the panel buttons, icons and save entries
        /// match fuses by index.
        /// </summary>
        public Fuse[] fuses;

        /// <summary>
        /// List of fuses whitch are nedded to turn on light.
        /// </summary>
        private List<Fuse> requiredFuses = new List<Fuse>();

        /// <summary>
        /// Its material colour shows the box's status: green when powered and red otherwise.
        /// </summary>
        [SerializeField] private Renderer fuseboLamp;
        /// <summary>
        /// Selects the lamp rule. True needs every required fuse present and undamaged; false needs
        /// only the global fuse. SwitchAction and TurnAction also branch on this flag.
        /// </summary>
        public bool isOnStartAllFusesAreRequied = true;
        /// <summary>
        /// A snapshot of the global fuse taken before each change. TurnAction reads it to tell that
        /// the global fuse was just pulled while it was on.
        /// </summary>
        private bool wasGlobalFuseInslot = true;
        private bool wasGlobalFuseOn = true;

        /// <summary>
        /// Delegate for action after turn to send informations.
        /// </summary>
        /// <param name="fuse">Fuse that Turn or Switch was pressed on.</param>
        /// <param name="anyAction">False = TurnFuse pressed.</param>
        public delegate void EventAfterChange(FuseBox fuseBox, Fuse fuse, bool anyAction);
        /// <summary>
        /// Receives anyAction=true once per click for the touched fuse, then anyAction=false for
        /// each fuse whose powered state should be evaluated again.
        /// </summary>
        public EventAfterChange eventAfterChange;

        /// <summary>
        /// Particle effect resembling smoke.
        /// </summary>
        [SerializeField]
        private ParticleSystem particleSmoke;

        /// <summary>
        /// It sends complete information about the state of all fuses.
        /// </summary>
        [SerializeField]
        private bool alwaysSendOnlyChangedFuseInformation = false;

        /// <summary>
        /// When set, UpdateLight leaves the lamp alone, which leaves SetLightColor as the way to
        /// colour it.
        /// </summary>
        [SerializeField]
        private bool externalLightControl = false;
        /// <summary>
        /// Put request for correct paths into list using subpath algoritmus.
        /// </summary>
        /// <param name="listOfPowerPaths">List of all required paths.</param>
        /// <param name="howManyAreInSlotOnStart">Specifying the number of fuses that are set at the beginning.</param>
        public void SetRandomCorrectPaths(List<PowerDirection> listOfPowerPaths, int howManyAreInSlotOnStart)
        {
            // Starts from no requirements so that fuses from an earlier layout keep no direction.
            ClearRequieredFuse();

            // Global fuse
            fuses[0].powerDirection = listOfPowerPaths[0];
            // listOfPowerPaths must have at least one entry, and its first entry is always
            // assigned to the global fuse.
            requiredFuses.Add(fuses[0]);

            if (!fuses[0].IsInSlot())
            {
                // TurnFuse(false) toggles without using the inventory, so this only inserts the
                // global fuse when it is missing.
                fuses[0].TurnFuse(false);
            }

            // Rest fuses
            for (int i = 1; i < listOfPowerPaths.Count; i++)
            {
                // Unity's integer Random.Range excludes its max. With 6 fuses and
                // howManyAreInSlotOnStart 4, the bound is min(5, 3) = 3, so r starts at 1 or 2.
                int r = Random.Range(1, Mathf.Min((fuses.Length - 1), (howManyAreInSlotOnStart - 1)));

                if (fuses[r].powerDirection == PowerDirection.None)
                {
                    fuses[r].powerDirection = listOfPowerPaths[i];
                    requiredFuses.Add(fuses[r]);
                }
                else
                {
                    // Linear probing steps up to the bound and wraps to 1, skipping the global
                    // fuse; with bound 3 it visits 1, 2 and 3. There must be a free fuse in that
                    // range for each remaining path, or this loop keeps circling.
                    while (fuses[r].powerDirection != PowerDirection.None)
                    {
                        if (r < Mathf.Min((fuses.Length - 1), (howManyAreInSlotOnStart - 1))) r++;
                        else r = 1;
                    }

                    fuses[r].powerDirection = listOfPowerPaths[i];
                    requiredFuses.Add(fuses[r]);
                }
            }
        }

        /// <summary>
        /// Make all required fuses variables clear.
        /// </summary>
        public void ClearRequieredFuse()
        {
            requiredFuses.Clear();

            foreach (Fuse fuse in fuses)
            {
                fuse.powerDirection = PowerDirection.None;
            }
        }

        /// <summary>
        /// Appends without clearing, so it expects ClearRequieredFuse to run first, as LoadFuseData
        /// does. The list follows fuses order, so the global fuse comes first when it has a
        /// direction.
        /// </summary>
        public void UpdateRequiredFuses()
        {
            foreach(Fuse fuse in fuses)
            {
                if(fuse.powerDirection != PowerDirection.None)
                {
                    requiredFuses.Add(fuse);
                }
            }
        }

        /// <summary>
        /// Send state of all fuses.
        /// </summary>
        public void SendFuseState()
        {
            // Reports every fuse with anyAction false, required or not. The save loaders call it
            // after restoring state.
            foreach(Fuse fuse in fuses)
            {
                SendInformation(fuse, false);
            }
        }


        /// <summary>
        /// Uses the same colours as UpdateLight but without its checks and without raising
        /// FusesFixed.
        /// </summary>
        public void SetLightColor(bool enabledColor)
        {
            if (enabledColor == true)
            {
                fuseboLamp.material.color = Color.green;
            }
            else
            {
                fuseboLamp.material.color = Color.red;
            }
        }

        /// <summary>
        /// Set diode blue on correct set fuses with correct turn direction.
        /// </summary>
        public void UpdateLight()
        {
            if (externalLightControl) return;

            bool lightTurnerOn = true;

            // In all-required mode an empty required list leaves the lamp green.
            if (isOnStartAllFusesAreRequied)
            {
                foreach (Fuse fuse in requiredFuses)
                {
                    if ((!fuse.IsInSlot()) || fuse.damaged)
                    {
                        lightTurnerOn = false;
                        break;
                    }
                }
            }
            else
            {
                // Otherwise only the global fuse counts, and other fuses may be missing or burnt.
                if (!fuses[0].IsInSlot() || fuses[0].damaged) lightTurnerOn = false;
            }

            if (lightTurnerOn == true)
            {
                fuseboLamp.material.color = Color.green;
                if(FusesFixed != null) FusesFixed();
            }
            else
            {
                fuseboLamp.material.color = Color.red;
            }
        }

        /// <summary>
        /// Random select one required fuse and demage.
        /// </summary>
        public void DemageRandomFuse()
        {
            // Needs at least one required fuse; requiredFuses[rand] throws on an empty list.
            int rand = Random.Range(0, requiredFuses.Count - 1);

            if (!requiredFuses[rand].damaged && requiredFuses[rand].IsInSlot())
            {
                BurnFuse(rand);
            }
            else
            {
                // Takes up to five steps forward, wrapping to 0, looking for a present and
                // undamaged fuse. If none is found it returns before RunSmoke, so nothing burns.
                int maxTryWhileBeyondLoop = 5;

                while (requiredFuses[rand].damaged || !requiredFuses[rand].IsInSlot())
                {
                    if (rand < requiredFuses.Count - 1)
                    {
                        rand++;
                    }
                    else
                    {
                        rand = 0;
                    }

                    maxTryWhileBeyondLoop--;
                    if (maxTryWhileBeyondLoop <= 0) return;
                }

               BurnFuse(rand);
            }

            RunSmoke();
        }

        /// <summary>
        /// Switch button action.
        /// </summary>
        /// <param name="index">Index of fuseswitch.</param>
        public void SwitchAction(int index)
        {
            // Every switch press is announced first with anyAction true, before any powered-state
            // reports.
            SendInformation(fuses[index], true);

            // In this mode only the pressed fuse is reported, and the global-fuse rules below are
            // skipped.
            if (alwaysSendOnlyChangedFuseInformation)
            {
                SendInformation(fuses[index], false);
                return;
            }

            if(isOnStartAllFusesAreRequied)
            {
                // In all-required mode, a locked global switch (locked by BurnFuse) blocks all
                // reports.
                if (fuses[0].IsInSlot() && fuses[0].fuseSwitch.IsLocked == false)
                {
                    if (fuses[0].fuseSwitch.IsOn == true)
                    {
                        if (fuses[index].powerDirection != PowerDirection.None && !fuses[index].damaged)
                        {
                            // Flipping a Global-direction fuse affects everything, so every
                            // present and switched-on required fuse is reported.
                            if (fuses[index].powerDirection == PowerDirection.Global)
                            {
                                foreach (Fuse checkingFuse in requiredFuses)
                                {
                                    if (checkingFuse.IsInSlot() && checkingFuse.fuseSwitch.IsOn) SendInformation(checkingFuse, false);
                                }
                            }
                            else
                            {
                                SendInformation(fuses[index], false);
                            }
                        }
                    }
                    else
                    {
                        // With the global switch off, only a Global-direction fuse can change
                        // anything.
                        if (fuses[index].powerDirection == PowerDirection.Global && !fuses[index].damaged)
                        {
                            foreach (Fuse checkingFuse in requiredFuses)
                            {
                                if (checkingFuse.IsInSlot() && checkingFuse.fuseSwitch.IsOn) SendInformation(checkingFuse, false);
                            }
                        }
                    }
                }
            }
            else 
            {
                // Unlike the branch above, there is no lock check, and every required fuse is
                // reported whether it is present or switched on.
                if (fuses[0].IsInSlot())
                {
                    if (fuses[0].fuseSwitch.IsOn == true)
                    {
                        if (fuses[index].powerDirection != PowerDirection.None && !fuses[index].damaged)
                        {
                            if (fuses[index].powerDirection == PowerDirection.Global)
                            {
                                foreach (Fuse checkingFuse in requiredFuses)
                                {
                                    SendInformation(checkingFuse, false);
                                }
                            }
                            else
                            {
                                SendInformation(fuses[index], false);
                            }
                        }
                    }
                    else
                    {
                        if (fuses[index].powerDirection == PowerDirection.Global && !fuses[index].damaged)
                        {
                            foreach (Fuse checkingFuse in requiredFuses)
                            {
                                SendInformation(checkingFuse, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turn fuse action.
        /// </summary>
        /// <param name="index">Index of fuse.</param>
        public void TurnAction(int index)
        {
            SendInformation(fuses[index], true);

            if (alwaysSendOnlyChangedFuseInformation)
            {
                SendInformation(fuses[index], false);
                return;
            }

            if (isOnStartAllFusesAreRequied)
            {
                // With the global fuse present and on, the touched fuse is reported only if its
                // switch is on; if it is Global-direction, the whole set is reported instead.
                if (fuses[0].IsInSlot() && fuses[0].fuseSwitch.IsOn == true)
                {
                    if (fuses[index].powerDirection != PowerDirection.None && !fuses[index].damaged)
                    {
                        if (fuses[index].powerDirection == PowerDirection.Global)
                        {
                            foreach (Fuse checkingFuse in requiredFuses)
                            {
                                if (checkingFuse.IsInSlot() && checkingFuse.fuseSwitch.IsOn) SendInformation(checkingFuse, false);
                            }
                        }
                        else if (fuses[index].fuseSwitch.IsOn == true) SendInformation(fuses[index], false);
                    }
                }
                else if (fuses[0].IsInSlot() == false && wasGlobalFuseInslot && wasGlobalFuseOn)
                {
                    // Reached when the global fuse was just pulled while on, according to the
                    // snapshot from SaveGlobaFuseStateBeforeChange, so the present and switched-on
                    // fuses are reported again.
                    foreach (Fuse checkingFuse in requiredFuses)
                    {
                        if (checkingFuse.IsInSlot() && checkingFuse.fuseSwitch.IsOn) SendInformation(checkingFuse, false);
                    }
                }
            }
            else 
            {
                if (fuses[0].IsInSlot() && fuses[0].fuseSwitch.IsOn == true)
                {
                    if (fuses[index].powerDirection != PowerDirection.None && !fuses[index].damaged)
                    {
                        if (fuses[index].powerDirection == PowerDirection.Global)
                        {
                            foreach (Fuse checkingFuse in requiredFuses)
                            {
                                // In this mode a missing required fuse is reported too, alongside
                                // the present and switched-on ones.
                                if ((checkingFuse.IsInSlot() && checkingFuse.fuseSwitch.IsOn) || !checkingFuse.IsInSlot())
                                {
                                    SendInformation(checkingFuse, false);
                                }
                            }
                        }
                        else if (fuses[index].fuseSwitch.IsOn == true) SendInformation(fuses[index], false);
                    }
                }
                else if (fuses[0].IsInSlot() && fuses[0].fuseSwitch.IsOn == false)
                {
                    if ((fuses[index].powerDirection == PowerDirection.Global) && !fuses[index].damaged)
                    {
                        foreach (Fuse checkingFuse in requiredFuses)
                        {
                            SendInformation(checkingFuse, false);
                        }
                    }
                }
                else if (fuses[0].IsInSlot() == false)
                {
                    // With the global fuse absent, fuses are reported without any snapshot check,
                    // unlike the all-required mode.
                    foreach (Fuse checkingFuse in requiredFuses)
                    {
                        if ((checkingFuse.IsInSlot() && checkingFuse.fuseSwitch.IsOn) || !checkingFuse.IsInSlot()) SendInformation(checkingFuse, false);
                    }
                }
            }
        }

        private void SendInformation(Fuse fuse, bool anyAction)
        {
            // Null-conditional, so actions with no listeners do nothing.
            eventAfterChange?.Invoke(this, fuse, anyAction);
        }

        /// <summary>
        /// Burn first fuse.
        /// </summary>
        public void BurnQuestFuse()
        {
            // Index 0 of requiredFuses is taken as the global fuse, so this burns it without
            // locking the global switch.
            BurnFuse(0);
            RunSmoke();
        }

        /// <summary>
        /// Demage selected fuse.
        /// </summary>
        /// <param name="random">Index of fuse.</param>
        private void BurnFuse(int random)
        {
            // random indexes requiredFuses, not fuses, and index 0 is treated as the global fuse.
            requiredFuses[random].BurnYourself();
            UpdateLight();

            if (random != 0) //Random not random cause demage fuse for quest.
            {
                // Any non-global burn turns the global switch off if it was on and locks it. The
                // unlock is attached to the burnt fuse's unlockGlobalFuse, so pulling that fuse
                // unlocks the switch.
                if (fuses[0].fuseSwitch.IsOn)
                {
                    fuses[0].PlaySwitchAnimation();
                    fuses[0].fuseSwitch.LockSwitch();
                }
                else
                {
                    fuses[0].fuseSwitch.LockSwitch();
                }

                requiredFuses[random].unlockGlobalFuse += fuses[0].fuseSwitch.UnLockSwitch;
            }
            else
            {
                if(random == 0 && fuses[0].fuseSwitch.IsOn)
                {
                    fuses[0].PlaySwitchAnimation();
                }
            }

            // The smoke stops when this fuse is repaired through TurnFuse.
            requiredFuses[random].unlockGlobalFuse += StopSmoke;

            // Reports every present, switched-on required fuse so that listeners see the outage.
            foreach (Fuse fuse in requiredFuses)
            {
                if(fuse.fuseSwitch.IsOn && fuse.IsInSlot()) SendInformation(fuse, false);
            }
        }

        /// <summary>
        /// Must run before the fuse or switch changes, and FusePanel's listeners call it first.
        /// </summary>
        public void SaveGlobaFuseStateBeforeChange()
        {
            wasGlobalFuseInslot = fuses[0].IsInSlot();
            wasGlobalFuseOn = fuses[0].fuseSwitch.IsOn;
        }

        private void RunSmoke()
        {
            particleSmoke.Play();
            ParticleSystem.MainModule mainParticleSmoke = particleSmoke.main;
            // playOnAwake follows the smoke state: it is set true here and false in StopSmoke.
            mainParticleSmoke.playOnAwake = true;
        }

        public void StopSmoke()
        {
            if (particleSmoke.isPlaying) particleSmoke.Stop();
            ParticleSystem.MainModule mainParticleSmoke = particleSmoke.main;
            mainParticleSmoke.playOnAwake = false;
        }

        /// <summary>
        /// Gets fuse by desired power direction.
        /// </summary>
        /// <param name="searchingDirection">Fuse power direction for finding.</param>
        /// <returns></returns>
        public Fuse GetFuseByDirection(PowerDirection searchingDirection)
        {
            foreach(Fuse fuseSearching in fuses)
            {
                // Returns the first match in array order, or null when there is none. Searching
                // for None returns the first fuse without a direction.
                if (searchingDirection == fuseSearching.powerDirection) return fuseSearching;
            }

            return null;
        }
    }
}

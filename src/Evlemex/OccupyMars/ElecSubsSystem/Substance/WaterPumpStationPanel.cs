/*
 * Displays and edits a pump station that routes three substances, Water, Oxygen and Methane, from
 * input hub slots to output hub slots. Each row has a button; clicking it cycles that slot's
 * substance, and the change is pushed through the plugged cable to the device at the other end.
 * Each output slot also holds a share of the total input of its own substance. updateInValue sums
 * the inputs per substance into cached fields, and updateOutValue reads those fields, so inputs
 * must be summed before outputs are shown. The panel refreshes on the water manager's update
 * event, and onLoad restores shares and substances from a save.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.ElecSubsSystem.Substance
{
    public class WaterPumpStationPanel : ElecSubsPanel<SingleWaterDevice,WaterSectionManager,WaterDragCable,WaterHubManager,WaterContainer> {
        
        /// <summary>
        /// One on-screen row button; it keeps the substance the row currently shows and colors its
        /// underline to match.
        /// </summary>
        [System.Serializable]
        public class WPSButton{
            public Image underLine;

            public SubstanceType actualSubs;


            /// <summary>
            /// For Undef, actualSubs is still set but the underline keeps its previous color,
            /// because no case matches.
            /// </summary>
            public void changeColor(WaterPumpStationPanel WPSP, SubstanceType subsType){
                actualSubs = subsType;

                switch(actualSubs){
                case SubstanceType.Water:
                    underLine.color = WPSP.elecSubsSwitch.dataStorage.pumpStationUnderlineWater;
                    break;
                case SubstanceType.Oxygen:
                    underLine.color = WPSP.elecSubsSwitch.dataStorage.pumpStationUnderlineO2;
                    break;
                case SubstanceType.Methane:
                    underLine.color = WPSP.elecSubsSwitch.dataStorage.pumpStationUnderlineMethane;

                    break;
                }
            }
        }

        //---------------------------------

        public List<WPSButton> inButtons = new List<WPSButton>();

        public List<WPSButton> outButtons = new List<WPSButton>();


        /// <summary>
        /// The Water totals use the base panel's totalInputTMP and totalOutputTMP, so only Oxygen
        /// and Methane need labels here.
        /// </summary>
        public TextMeshProUGUI totalInputOxygenTMP;
        public TextMeshProUGUI totalOutputOxygenTMP;

        public TextMeshProUGUI totalInputMethaneTMP;
        public TextMeshProUGUI totalOutputMethaneTMP;

        /// <summary>
        /// Per-substance input totals written by updateInValue and read by updateOutValue; they
        /// stay stale until updateInValue runs again.
        /// </summary>
        private float allValueInputWater;
        private float allValueInputOxygen;
        private float allValueInputMethane;





        /// <summary>
        /// id is the row on screen and id + pageStart the slot on the hub. The cycle runs Methane, Oxygen,
        /// Water, then Methane again; any other value becomes Undef.
        /// </summary>
        public override void setNextSubstanceButtonOut(int id){
            SubstanceType newSub = SubstanceType.Undef;

            switch(outButtons[id].actualSubs){
            case SubstanceType.Methane:
                newSub = SubstanceType.Oxygen;
                break;
            case SubstanceType.Oxygen:
                newSub = SubstanceType.Water;
                break;
            case SubstanceType.Water:
                newSub = SubstanceType.Methane;
                break;
            }
            // Every hub lookup below uses the absolute slot id + pageStart. For example, row 1 on
            // page 2 with 3 rows per screen is slot 7.
            int pageStart = outPageManager.actualPage * elementsInOneScreen;
            WaterDragCable thisCable = elecSubsSwitch.outHub.pluggedDragCable[id + pageStart];
            if (thisCable!= null){
                // If the far end sits on a switch, its plug and panel button are retyped directly.
                // A device outside a section is retyped recursively only if it allows the swap. In
                // every other case the method returns and nothing changes, including this row's
                // button.
                if (thisCable.secondDragCable.connectedHub != null){
                    if (thisCable.secondDragCable.connectedHub.currentDevice.isSwitch()){
                        int inIndex = thisCable.secondDragCable.connectedHub.pluggedDragCable.IndexOf(thisCable.secondDragCable);
                        bool refreshPannels = false;
                        // This call runs before the cable is retyped, so it still receives the old
                        // substance. The matching call at the end passes the new one, with
                        // refreshPannels set to true.
                        elecSubsSwitch.outHub.PlugInDoIfSwitch(elecSubsSwitch.outHub.pluggedDragCable[id + pageStart], ref refreshPannels, false, false, elecSubsSwitch.outHub.sockets[id + pageStart], true, elecSubsSwitch.outHub.pluggedDragCable[id + pageStart].SubstanceType, true);
                        thisCable.secondDragCable.connectedHub.plugs[inIndex].SubstanceType = newSub;

                        // The far switch's own panel must be told whether the cable landed on its
                        // output hub or its input hub, because the two sides use different button
                        // lists.
                        if (thisCable.secondDragCable.connectedHub == thisCable.secondDragCable.connectedHub.currentDevice.outHub){
                            thisCable.secondDragCable.connectedHub.currentDevice.getPanel().forceChangeSubstanceButtonOut(inIndex,newSub);
                        }
                        else{
                            thisCable.secondDragCable.connectedHub.currentDevice.getPanel().forceChangeSubstanceButtonIn(inIndex,newSub);
                        }
                        
                        thisCable.SubstanceType = newSub; 
                        thisCable.secondDragCable.SubstanceType = newSub;
                    }
                    else if (! thisCable.secondDragCable.connectedHub.currentDevice.getSection()){
                        if (thisCable.secondDragCable.connectedHub.currentDevice.canSwapSubstance(thisCable.secondDragCable.connectedHub)){
                            bool refreshPannels = false;
                            elecSubsSwitch.outHub.PlugInDoIfSwitch(elecSubsSwitch.outHub.pluggedDragCable[id + pageStart], ref refreshPannels, false, false, elecSubsSwitch.outHub.sockets[id + pageStart], true, elecSubsSwitch.outHub.pluggedDragCable[id + pageStart].SubstanceType, true);

                            thisCable.secondDragCable.connectedHub.currentDevice.setSubstanceRecursively(newSub,thisCable.secondDragCable.connectedHub);

                            thisCable.SubstanceType = newSub;
                            thisCable.secondDragCable.SubstanceType = newSub;
                        }    
                        else
                            return;                    
                    }
                    else
                        return;
                }
                else{
                    thisCable.SubstanceType = newSub;
                    thisCable.secondDragCable.SubstanceType = newSub;
                }
            }
            outButtons[id].changeColor(this,newSub);
            elecSubsSwitch.outHub.plugs[id + pageStart].SubstanceType = newSub;
            // Changing the substance moves this slot into a different group, so its share is reset
            // to whatever the other slots of the new substance have left.
            recalculateDistrubutionOut(id + pageStart);
            if (thisCable != null && thisCable.secondDragCable.connectedHub !=null){
                bool refreshPannels = true;
                 elecSubsSwitch.outHub.PlugInDoIfSwitch(elecSubsSwitch.outHub.pluggedDragCable[id + pageStart], ref refreshPannels, false, false, elecSubsSwitch.outHub.sockets[id + pageStart], true, elecSubsSwitch.outHub.pluggedDragCable[id + pageStart].SubstanceType, true);
            }
        }


        /// <summary>
        /// id is an absolute slot. The slot gets 1 minus the shares of every other output slot with
        /// the same substance, rounded to hundredths. For example, if other Water slots hold 0.3
        /// and 0.25, a slot switched to Water gets 0.45 and its label shows 45.
        /// </summary>
        private void recalculateDistrubutionOut(int id){
            float myRest = 1f;
            // The loop runs over valueDistribution but indexes outHub.plugs, so the plug list must
            // be at least as long as the distribution list.
            for (int i = 0; i < elecSubsSwitch.valueDistribution.Count; i++){
                if (id != i && elecSubsSwitch.outHub.plugs[i].SubstanceType == elecSubsSwitch.outHub.plugs[id].SubstanceType)
                    myRest -= elecSubsSwitch.valueDistribution[i];
            }
            myRest = Mathf.Round(myRest * 100f) / 100f;
            elecSubsSwitch.distributionChanged(id, myRest);
            distributionTMP[id % elementsInOneScreen].text = Mathf.Round(myRest*100f).ToString();
            updateOutValue();
        }


        /// <summary>
        /// Same steps as setNextSubstanceButtonOut, applied to inHub and inPageManager. Input slots
        /// carry no share, so no distribution is recalculated.
        /// </summary>
        public override void setNextSubstanceButtonIn(int id){
            SubstanceType newSub = SubstanceType.Undef;

            switch(inButtons[id].actualSubs){

            case SubstanceType.Methane:
                newSub = SubstanceType.Oxygen;
                break;
            case SubstanceType.Oxygen:
                newSub = SubstanceType.Water;
                break;
            case SubstanceType.Water:
                newSub = SubstanceType.Methane;
                break;
            }
            int pageStart = inPageManager.actualPage * elementsInOneScreen;
            WaterDragCable thisCable = elecSubsSwitch.inHub.pluggedDragCable[id + pageStart];
            if (thisCable!= null){
                if (thisCable.secondDragCable.connectedHub != null){
                    if (thisCable.secondDragCable.connectedHub.currentDevice.isSwitch()){
                        int inIndex = thisCable.secondDragCable.connectedHub.pluggedDragCable.IndexOf(thisCable.secondDragCable);
                        bool refreshPannels = false;
                        elecSubsSwitch.inHub.PlugInDoIfSwitch(elecSubsSwitch.inHub.pluggedDragCable[id + pageStart], ref refreshPannels, false, false, elecSubsSwitch.inHub.sockets[id + pageStart], true, elecSubsSwitch.inHub.pluggedDragCable[id + pageStart].SubstanceType, true);
                        thisCable.secondDragCable.connectedHub.plugs[inIndex].SubstanceType = newSub;

                        if (thisCable.secondDragCable.connectedHub == thisCable.secondDragCable.connectedHub.currentDevice.outHub){
                            thisCable.secondDragCable.connectedHub.currentDevice.getPanel().forceChangeSubstanceButtonOut(inIndex,newSub);
                        }
                        else{
                            thisCable.secondDragCable.connectedHub.currentDevice.getPanel().forceChangeSubstanceButtonIn(inIndex,newSub);
                        }

                        thisCable.SubstanceType = newSub; 
                        thisCable.secondDragCable.SubstanceType = newSub;
                    }
                    else if (! thisCable.secondDragCable.connectedHub.currentDevice.getSection()){
                        if (thisCable.secondDragCable.connectedHub.currentDevice.canSwapSubstance(thisCable.secondDragCable.connectedHub)){
                            bool refreshPannels = false;
                            elecSubsSwitch.inHub.PlugInDoIfSwitch(elecSubsSwitch.inHub.pluggedDragCable[id + pageStart], ref refreshPannels, false, false, elecSubsSwitch.inHub.sockets[id + pageStart], true, elecSubsSwitch.inHub.pluggedDragCable[id + pageStart].SubstanceType, true);

                            thisCable.secondDragCable.connectedHub.currentDevice.setSubstanceRecursively(newSub,thisCable.secondDragCable.connectedHub);

                            thisCable.SubstanceType = newSub;
                            thisCable.secondDragCable.SubstanceType = newSub;
                        }    
                        else
                            return;                    
                    }
                    else
                        return;
                }
                else{
                    thisCable.SubstanceType = newSub;
                    thisCable.secondDragCable.SubstanceType = newSub;
                }
            }
            inButtons[id].changeColor(this,newSub);
            elecSubsSwitch.inHub.plugs[id + pageStart].SubstanceType = newSub;
            if (thisCable != null && thisCable.secondDragCable.connectedHub !=null){
                bool refreshPannels = true;
                 elecSubsSwitch.inHub.PlugInDoIfSwitch(elecSubsSwitch.inHub.pluggedDragCable[id + pageStart], ref refreshPannels, false, false, elecSubsSwitch.inHub.sockets[id + pageStart], true, elecSubsSwitch.inHub.pluggedDragCable[id + pageStart].SubstanceType, true);
            }
        }


        /// <summary>
        /// id is an absolute slot and the row is id % elementsInOneScreen. Passing withRecalculate
        /// = false changes only the color and leaves the stored shares untouched; onLoad and the
        /// color check rely on this.
        /// </summary>
        public override void forceChangeSubstanceButtonOut(int id, SubstanceType newSubstance, bool withRecalculate = true){
            outButtons[id % elementsInOneScreen].changeColor(this, newSubstance);
            if (withRecalculate) 
                recalculateDistrubutionOut(id); 
        }

        public override void forceChangeSubstanceButtonIn(int id, SubstanceType newSubstance){
            inButtons[id % elementsInOneScreen].changeColor(this, newSubstance);            
        }


        /// <summary>
        /// ContextMenu lets the full refresh be run from the component's menu in the Unity editor.
        /// updateInValue comes last because it also calls updateOutValue.
        /// </summary>
        [ContextMenu("update")]
        public override void updateAllPanel(){
            base.updateAllPanel();
            CheckForCorrectColorIdentificators();
            updateInValue();
        }

        public override void subscribeEvent(){
            // The flag keeps SetImages and the handler from being added more than once when
            // subscribeEvent is called repeatedly.
            if (!updateEventSubscribed){
                SetImages();
                MainTimeControler.waterManager.updateEvent += updateAllPanel;
                updateEventSubscribed = true;
            }
        }
        public override void unSubscribeEvent(){
            // Removing a handler that is not attached leaves a C# event unchanged, so this can run
            // even when nothing was subscribed.
            MainTimeControler.waterManager.updateEvent -= updateAllPanel;
            updateEventSubscribed = false;
        }

        protected override void OnDestroy(){
            // The handler lives on the manager's event, so without this the event would keep
            // calling updateAllPanel on a destroyed panel.
            unSubscribeEvent();

        }


        /// <summary>
        /// Sets the share of currentIndex, clamped to 0..1. If the shares of that substance then
        /// add up to more than 1, the excess is taken from the other same-substance slots in
        /// proportion to their shares.
        /// </summary>
        public override void setDistrbution(float value){
            if (value < 0)
                value = 0;
            if (value > 1)
                value = 1;

            int pageStart = outPageManager.actualPage * elementsInOneScreen;
            elecSubsSwitch.distributionChanged(currentIndex, value);

            float currentOfThisType = 0;
            for (int i = 0; i < elecSubsSwitch.valueDistribution.Count; i++){
                if (elecSubsSwitch.outHub.plugs[i].SubstanceType == elecSubsSwitch.outHub.plugs[currentIndex].SubstanceType){
                    currentOfThisType += elecSubsSwitch.valueDistribution[i];
                }
            }
            // Worked case: the other Water slots hold 0.5 and 0.5, and this slot is set to 0.5.
            // The sum is 1.5, so overflow = 0.5 and rest = 1.0. Each slot loses ceil(0.5 × 0.5 /
            // 1.0) = 0.25, and the result is 0.5, 0.25, 0.25.
            if (currentOfThisType > 1)
            {
                float rest = 0;
                for (int i = 0; i < elecSubsSwitch.valueDistribution.Count; i++)
                {
                    if (currentIndex != i && elecSubsSwitch.outHub.plugs[i].SubstanceType == elecSubsSwitch.outHub.plugs[currentIndex].SubstanceType)
                    {
                        rest += elecSubsSwitch.valueDistribution[i];
                    }
                }
                float overflow = (currentOfThisType - 1);
                overflow = Mathf.Round(overflow * 100f) / 100f;
                float overflowMaker = overflow;
                for (int i = 0; i < elecSubsSwitch.valueDistribution.Count; i++)
                {
                    if (currentIndex != i && elecSubsSwitch.outHub.plugs[i].SubstanceType == elecSubsSwitch.outHub.plugs[currentIndex].SubstanceType)
                    {
                        // Each cut is rounded up to whole hundredths. overflowMaker tracks how
                        // much is still to be removed, so the loop can stop early once the
                        // overflow is covered.
                        float overflowOne = Mathf.Ceil((overflow * elecSubsSwitch.valueDistribution[i] / rest) * 100f) / 100f;
                        overflowMaker -= overflowOne;
                        overflowMaker = Mathf.Round(overflowMaker * 100f) / 100f;
                        // When rounding up makes the cuts overshoot the overflow, the slot that
                        // overshoots gives back one hundredth less, and the remaining amount is
                        // pinned at zero.
                        if (overflowMaker < 0)
                        {
                            overflowMaker = 0;
                            overflowOne -= 0.01f;
                        }
                        elecSubsSwitch.distributionChanged(i, Mathf.Round((elecSubsSwitch.valueDistribution[i] - overflowOne) * 100f) / 100f);
                        // Only slots visible on the current output page get their label rewritten
                        // here; the others show their new share when their page is drawn.
                        if (i >= pageStart && i < pageStart + elementsInOneScreen){
                            distributionTMP[i % elementsInOneScreen].text = Mathf.Round(elecSubsSwitch.valueDistribution[i] * 100f).ToString();

                        }
                        if (overflowMaker == 0) break;
                    }
                }
            }
                    distributionTMP[currentIndex % elementsInOneScreen].text = Mathf.Round(value*100f).ToString();

            // Recomputes the flow values, because the changed shares alter every row of this
            // substance.
            updateOutValue();
        }


        /// <summary>
        /// Labels show the input of the visible slots. The totals, however, cover every input slot,
        /// grouped by the slot's substance; Undef slots count toward no total.
        /// </summary>
        public override void updateInValue(){
            int pageStart = inPageManager.actualPage * elementsInOneScreen;
            for (int i = 0; i < inputValueTMP.Count; i++){
                inputValueTMP[i].text  = elecSubsSwitch.valueInput[i + pageStart].ToString("F1");
            }
            allValueInputWater = 0;
            allValueInputOxygen = 0;
            allValueInputMethane = 0;
            for (int i = 0; i < elecSubsSwitch.inHub.plugs.Count; i++){
                if (elecSubsSwitch.inHub.plugs[i].SubstanceType == SubstanceType.Water){
                    allValueInputWater += elecSubsSwitch.valueInput[i];
                }
                else if (elecSubsSwitch.inHub.plugs[i].SubstanceType == SubstanceType.Oxygen){
                    allValueInputOxygen += elecSubsSwitch.valueInput[i];
                }
                else if (elecSubsSwitch.inHub.plugs[i].SubstanceType == SubstanceType.Methane){
                    allValueInputMethane += elecSubsSwitch.valueInput[i];
                }
            }
            totalInputTMP.text = allValueInputWater.ToString("F1");
            totalInputOxygenTMP.text = allValueInputOxygen.ToString("F1");
            totalInputMethaneTMP.text = allValueInputMethane.ToString("F1");

            // Output values are shares of these totals, so they must be redrawn after the totals
            // change.
            updateOutValue();
        }

        /// <summary>
        /// Each visible row shows its substance's input total times its share. For example, an
        /// Oxygen total of 12.0 and a share of 0.25 shows 3.0. Any row that is neither Water nor
        /// Methane, Undef included, uses the Oxygen total.
        /// </summary>
        public override void updateOutValue()
        {
            int pageStart = outPageManager.actualPage * elementsInOneScreen;
            float rowValue;
            for (int i = 0; i < distributionTMPValue.Count; i++)
            {
                // Rows take their substance from the button, while the totals below take it from
                // the hub plugs; CheckForCorrectColorIdentificators keeps the two in step.
                if (outButtons[i].actualSubs == SubstanceType.Water)
                {
                    rowValue = allValueInputWater;
                }
                else if (outButtons[i].actualSubs == SubstanceType.Methane)
                {
                    rowValue = allValueInputMethane;
                }
                else
                {
                    rowValue = allValueInputOxygen;
                }

                rowValue *= elecSubsSwitch.valueDistribution[i + pageStart];

                distributionTMPValue[i].text = rowValue.ToString("F1");

                // The percentage label is rewritten too, so labels that setDistrbution skipped on
                // other pages come back into line once their page is shown.
                distributionTMP[i].text = Mathf.Round(elecSubsSwitch.valueDistribution[i + pageStart] * 100f).ToString();
            }
            float outputWater = 0;
            float outputMethane = 0;
            float outputOxygen = 0;
            for (int i = 0; i < elecSubsSwitch.outHub.plugs.Count; i++)
            {
                if (elecSubsSwitch.outHub.plugs[i].SubstanceType == SubstanceType.Water)
                {
                    outputWater += elecSubsSwitch.valueDistribution[i] * allValueInputWater;
                }
                else if (elecSubsSwitch.outHub.plugs[i].SubstanceType == SubstanceType.Oxygen)
                {
                    outputOxygen += elecSubsSwitch.valueDistribution[i] * allValueInputOxygen;
                }
                else if (elecSubsSwitch.outHub.plugs[i].SubstanceType == SubstanceType.Methane)
                {
                    outputMethane += elecSubsSwitch.valueDistribution[i] * allValueInputMethane;
                }
            }
            totalOutputTMP.text = outputWater.ToString("F1");
            totalOutputOxygenTMP.text = outputOxygen.ToString("F1");
            totalOutputMethaneTMP.text = outputMethane.ToString("F1");

        }

        /// <summary>
        /// Each loop stops at the shorter of the saved array and the live list, so a save with more
        /// or fewer slots still loads.
        /// </summary>
        public override void onLoad(PowerSwitchES2 fromES2){
            WaterContainerES2 contES2 = fromES2 as WaterContainerES2;
            for (int i = 0; i < fromES2.powerDistribution.Length; i++){
                if(i >= elecSubsSwitch.valueDistribution.Count)
                {
                    break;
                }
                elecSubsSwitch.valueDistribution[i] = fromES2.powerDistribution[i];
                // Only the first three rows get their labels set here; both label lists receive
                // the percentage.
                if (i < 3){
                    distributionTMPValue[i].text = Mathf.Round(elecSubsSwitch.valueDistribution[i]*100f).ToString();
                    distributionTMP[i].text = Mathf.Round(elecSubsSwitch.valueDistribution[i]*100f).ToString();
                }
            }
            for (int i = 0; i < contES2.inSubstance.Length; i++){
                if (i >= elecSubsSwitch.inHub.plugs.Count){
                    break;
                }
                // Substances are saved as integers and cast back to the enum; the plug is set
                // first, then the button is recolored to match.
                elecSubsSwitch.inHub.plugs[i].SubstanceType = (SubstanceType)contES2.inSubstance[i];
                forceChangeSubstanceButtonIn(i, (SubstanceType)contES2.inSubstance[i]);
            }
            for (int i = 0; i < contES2.outSubstance.Length; i++){
                if (i >= elecSubsSwitch.outHub.plugs.Count){
                    break;
                }
                elecSubsSwitch.outHub.plugs[i].SubstanceType = (SubstanceType)contES2.outSubstance[i];
                // Recalculation is skipped so the saved shares restored above are not replaced by
                // the leftover computed from other slots.
                forceChangeSubstanceButtonOut(i, (SubstanceType)contES2.outSubstance[i],false);
            }
            
        }

        /// <summary>
        /// Stores the switch that every other method reads through elecSubsSwitch, then fills the
        /// sprite slots and the input device names with their defaults.
        /// </summary>
        public override void init(
        BaseElecSubsSwitch<SingleWaterDevice, WaterSectionManager, WaterDragCable, WaterHubManager, 
        WaterContainer> elecSubsSwitch){
            this.elecSubsSwitch = elecSubsSwitch;
            for (int i = 0; i < inputSprites.Count; i++){
                inputSprites[i]= elecSubsSwitch.dataStorage.substanceDefaultTabletIcon;
            }
            for(int i = 0; i < outputSprites.Count; i++){
                outputSprites[i] = elecSubsSwitch.dataStorage.substanceDefaultTabletIcon;
            }
            for(int i = 0; i < inDeviceNames.Count; i++){
                inDeviceNames[i] = elecSubsSwitch.dataStorage.getDefaultInputDeviceName();
            }
        }
        /// <summary>
        /// Walks only the slots on each current page and recolors any button whose substance
        /// differs from its hub plug. Output shares are left as they are, because only the display
        /// was out of step.
        /// </summary>
        private void CheckForCorrectColorIdentificators(){
            int inPageStart= inPageManager.actualPage * elementsInOneScreen;
            int outPageStart= outPageManager.actualPage * elementsInOneScreen;
            for (int i = inPageStart; i < inPageStart + elementsInOneScreen; i++){
                if (inButtons[i % elementsInOneScreen].actualSubs != elecSubsSwitch.inHub.plugs[i].SubstanceType){
                    forceChangeSubstanceButtonIn(i, elecSubsSwitch.inHub.plugs[i].SubstanceType);
                }
            }
            for (int i = outPageStart; i < outPageStart + elementsInOneScreen; i++){
                if (outButtons[i % elementsInOneScreen].actualSubs != elecSubsSwitch.outHub.plugs[i].SubstanceType){
                    forceChangeSubstanceButtonOut(i,elecSubsSwitch.outHub.plugs[i].SubstanceType, false);
                }
            }
        }
    }
}

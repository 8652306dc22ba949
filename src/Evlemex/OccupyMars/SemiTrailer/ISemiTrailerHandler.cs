/*
 * Declares the semi-trailer contract: main trigger enter, exit and check callbacks; adding and
 * removing rock resources; float timing queries for tipper and container loading; progress
 * display; rover panel wiring and immortality; and settable flags for trigger and collider
 * presence and a rover keeper.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.SemiTrailer
{
    public interface ISemiTrailerHandler
    {
        void InvokeRefresh();

        void OnSomethingEnterMainTrigger();

        void OnSomethingExitMainTrigger();

        /// <summary>
        /// The two AddResources overloads differ only in mass type. An int argument binds to the
        /// int overload and a float to this one.
        /// </summary>
        void AddResources(RockResources rockResources, float mass);

        void AddResources(RockResources rockResources, int mass);

        /// <summary>
        /// Returns an int and outputs the removed RockResources kind. The caller supplies
        /// howManyIsPossible.
        /// </summary>
        int RemoveResources(out RockResources rockResources, int howManyIsPossible);

        void EffectOnAddResources(bool setActive);

        void SemiTrailerCheck(bool value, Collider other);

        void SetRoverPanel(RoverPanelController _panelToSet);

        float WaitForStartAddResourcesTipper(Transform semiTrailerPoint);

        float WaitForStopAddResourcesTipper(Transform semiTrailerPoint);

        float WaitForStartAddResourcesContainer(Transform semiTrailerPoint);

        float WaitForStartAddResourcesContainerRealTimeDifference(Transform semiTrailerPoint);

        float WaitForStopAddResourcesContainer(Transform semiTrailerPoint);

        void OnLoadButtonClickedFromVehicle();

        float GetStorageSum();

        void SetProgress(float value);

        void SetActiveProgress(bool value);

        void OnProgressStart(bool container);

        void OnProgressEnd(bool container);

        void SetImortality(bool value);

        bool StayInBlockDropingTrigger { get; set; }

        bool StayInEnterCollider { get; set; }

        bool StayInExitCollider { get; set; }

        RoverPanelController RoverPanel { get; }

        bool HasRoverKeeper { get; set; }
    }
}

/*
 * Declares the callbacks for objects told about network authority changes: removed or granted, for
 * the local side or for others, plus a refused request. SimulateStart and SimulateStop have empty
 * default bodies, so implementers may skip them.
 */
namespace Evlemex.OccupyMars.MarsCoop
{
    /// <summary>
    /// Interface for all objects which needs to know when they entered Simulate State.
    /// </summary>
    public interface INotifiedWhenPlayerControlsObject
    {
        MainNetworkBehaviour MainNetworkBehaviour { get; set; }
        
        void OnAuthorityRemovedRespondSelf();
        
        void OnAuthorityRemovedRespondOthers();
        
        void OnAuthorityRequestNotGranted();

        void OnAuthorityGrantedRespondSelf();

        void OnAuthorityGrantedRespondOthers(uint networkId);

        public void SimulateStart()
        {
            
        }

        public void SimulateStop()
        {

        }
    }
}

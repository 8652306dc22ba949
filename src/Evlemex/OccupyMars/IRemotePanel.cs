/*
 * Contract for a panel that moves into a given RectTransform for remote use and comes back through
 * BackFromRemoteUse. Its starting parent, position, scale and rotation are kept in settable
 * properties.
 */
using Evlemex.OccupyMars.TechTree;
using UnityEngine;

namespace Evlemex.OccupyMars
{
    public interface IRemotePanel
    {
        Transform RemotePanelStartParent { get; set; }

        Vector3 RemotePanelStartPosition { get; set; }
        Vector3 RemotePanelStartScale { get; set; }
        Quaternion RemotePanelStartRotation { get; set; }

        void RemoteUse(RectTransform whereToMove, TechnologyTableChangePanel basePanel);

        void BackFromRemoteUse();
    }
}

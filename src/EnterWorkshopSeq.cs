/*
 * On the first LateUpdate it activates the cable object; on every LateUpdate it pins the tool
 * cable's start node, and the next one or two nodes, to the tool's anchor transforms.
 */
using UnityEngine;

public class EnterWorkshopSeq : MonoBehaviour
{
    public GameObject cableGameobjectToActive;
    public Soldering.Tool tool;
    public Transform transformForTool;

    int frame;

    private void LateUpdate()
    {
        if (frame == 0)
        {
            cableGameobjectToActive.SetActive(true);
            frame++;
        }
        if (tool.cable != null)
        {
            tool.cable.GetStartNode().transform.position = tool.transformForCable.position;
            // This expects CableNodes to have at least two entries, or three when the third anchor
            // is set.
            tool.cable.CableNodes[1].transform.position = tool.transformForCable2.position;
            if (tool.transformForCable3 != null)
            {
                tool.cable.CableNodes[2].transform.position = tool.transformForCable3.position;
            }
        }
    }
}

/*
 * When enabled, it shows the tool object and binds the player animator's hand IK to this tool's
 * hand targets and weights. When disabled, it hides the tool and releases that IK. Attach takes
 * the IK path when an FPTool and an animator instance both exist. Otherwise, if an FPObject
 * exists, it copies the object's disable time to the parent FPManager and sets the animator's tool
 * id to 0.
 */
using Evlemex.OccupyMars.Utils.Keys;
using System;
using UltimateSurvival;
using UnityEngine;
using Keys = Evlemex.OccupyMars.Utils.Keys.Keys;

public class RoverControllerActivator : MonoBehaviour, Evlemex.OccupyMars.Player.IPlayerIKAligner
{
    public GameObject tool;
    private FPTool _FPTool;
    private FPManager _FPManager;
    private FPObject _FPObject;

    private void Awake()
    {
        _FPTool = GetComponent<FPTool>();
        _FPManager = GetComponentInParent<FPManager>();
        _FPObject = GetComponent<FPObject>();
    }

    /// <summary>
    /// Attach runs before the tool is shown, and on disable Detach runs after it is hidden.
    /// </summary>
    private void OnEnable()
    {
        Attach();
        tool.SetActive(true);
    }

    private void OnDisable()
    {
        tool.SetActive(false);
        Detach();
    }

    /// <summary>
    /// Any exception from either branch is caught and logged, so enabling the component never
    /// throws from here.
    /// </summary>
    public void Attach()
    {
        try
        {
            if (_FPTool != null && PlayerAnimatorController.Instance != null)
            {
                PlayerAnimatorController.Instance.SetForceIK(true);
                PlayerAnimatorController.Instance.StartIK(_FPTool.RH, _FPTool.LH, _FPTool.RHH, _FPTool.LHH, _FPTool.rightWeight, _FPTool.leftWeight);
            }
            else if (_FPObject != null)
            {
                _FPManager.timeToDisable = _FPObject.disableTime;
                PlayerAnimatorController.Instance.animator.SetInteger(Keys.PlayerAnimatorKeys.TOOL_ID, 0);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Couldn't attach properly! Check below for further details\n{0}", e));
        }
    }

    public void Detach()
    {
        // Only the IK branch of Attach has something to undo, so the FPObject path leaves Detach
        // with no work.
        if (_FPTool == null || PlayerAnimatorController.Instance == null)
            return;
        PlayerAnimatorController.Instance.SetForceIK(false);
        PlayerAnimatorController.Instance.StopIK();
    }

}

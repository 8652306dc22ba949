using FSM.Spotty;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

/// <summary>
/// 1. Переходит к двери, открывает. 
/// Если робот не смог открыть дверь или ровер уже запущен, определяет новую машину, если такие есть
///     1.1 Если робот в ровере, переходим в InVehicle
///     1.2 Дойдет до цели, потом при остановке проверяем, если робот все еще в порядке, то входим в ровер.
///     Дверь закрывается.
/// 2. Проверяет, активен ли спотти (нет ли его в какой-то запущенной анимации), запускает анимацию 
/// захвата робота и переходит в InVehicle.
/// </summary>
public abstract class GoVehicleStateAbstract : SpottyState
{
    protected IVehicleEnablerSpottySupport rover;
    protected Door roverDoor;
    private GameObject enterPoint;

    private bool _isInRover = false;
    private bool isJumped = false;
    private bool isForceExit = false;

    private bool getInAnimationStarted = false;

    protected abstract void VehicleOnStateExit();
    protected abstract IVehicleEnablerSpottySupport GetRover();
    protected abstract System.Type InVehicle(IVehicleEnablerSpottySupport vehicle);

    public IVehicleEnablerSpottySupport Rover
    {
        set
        {
            rover = value;
        }
        get
        {
            return rover;
        }
    }
    
    public GameObject EnterPoint
    {
        set
        {
            enterPoint = value;
        }
    }
	
	public bool IsInRover
	{
		get
		{
			return _isInRover;
		}
		set
		{
			_isInRover = value;
			Debug.LogError($"=== IsInRover = {value}");
		}
	}

    public bool IsJumped
    {
        get
        {
            return isJumped;
        }
        set
        {
            isJumped = value;
        }
    }

    public bool IsForceExit
    {
        set
        {
            isForceExit = value;
        }
    }

    public GoVehicleStateAbstract(SpottyAI spottyAI) : base(spottyAI)
	{
		this.taskDisplayName = Language.Get(KeyTranslation.GetInVehicle);
	}

    public override void OnStateEnter()
    {
        base.OnStateEnter();

        getInAnimationStarted = false;
        
        // A state that starts already jumped also starts with force exit set, so OnStateExit hands
        // over to the in-truck state.
        isForceExit = isJumped;

        // you should jump so task lasts less
        if (isJumped)
        {
            powerConsumption = 0;
        }
        else 
        { 
            powerConsumption = 0.015f; // for other cases
        }

        // Keeps a rover set through Rover and looks one up only when none is set.
        if (rover == null)
		{
            rover = GetRover();
		}

        // if position is valid
        if (roverDoor != null)
        {
            spottyAI.STC.SetTarget(roverDoor.gameObject, true, true);
            
        }

        spottyAI.StopDistance = 2.7f;
    }

    public override System.Type LogicUpdate()
    {
        Debug.Log($"=== LogicUpdate() in sate {GetType()} with rover type {rover?.GetType()}; isInRover: {IsInRover}");
        // A lost rover or target triggers a new lookup and clears the in-rover and jumped flags.
        if (rover == null || spottyAI.STC.Target == null)
        {
            rover = GetRover();
            if (roverDoor != null)
            {
                spottyAI.STC.SetTarget(roverDoor.gameObject, true, false);
            }

            IsInRover = false;
            isJumped = false;
        }

        // check abstract log
        var execute = base.LogicUpdate();
        if (execute != null)
        {
            Debug.Log($"===- {GetType()}.logicUpdate(): return");
            return execute;
        }
        

        if (rover == null) // null - no free rover found || robot was got in rover 
        {
            Debug.Log($"===- {GetType()}.logicUpdate(): return");
            return base.NoRoverFound();
        }
        

        // if the robot is in, but it's the exit from the compartment. Spotty was jumped
        if (!isJumped && rover.IsRobotIn)
        {
            Debug.Log($"===- {GetType()}.logicUpdate(): return");
            return base.NoRoverFound();
        }

        if (rover.IsVehicleMoving())
        {
            Debug.Log($"===- {GetType()}.logicUpdate(): return");
            return base.RoverIsMoving();
        }

        if (!isPathReachable)
        {
            Debug.Log($"===- {GetType()}.logicUpdate(): return");
            return base.InvalidPath();
        }

		// IsInRover is set to true only from outside this class. Once it is set, this state hands
		// over to the in-vehicle state.
		if(IsInRover)
		{
            Debug.Log($"===- {GetType()}.logicUpdate(): return");
            return InVehicle(rover);
        }

        // Part 1
        // run to doors, open it
        spottyAI.STC.GoToTarget(spottyAI.STC.Target);
        // Door handling starts only once the agent is at the target and spotty is free.
        if (spottyAI.AgentML.IsAtTarget() && spottyAI.IsSpottyAvailable())
		{
            spottyAI.STC.FaceToTarget(roverDoor.transform);
            if (!roverDoor.Open)
			{
                // Opened as the local player.
                roverDoor.forceUse(GameController.LocalPlayer, false);
			}

            // Part 2
            if (!isJumped && !spottyAI.IsAnimationCalled && !rover.IsRobotIn && roverDoor.Open)
            {
                PlayGetInAnimation();
                spottyAI.AgentML.EnableMovement(false);
                powerConsumption = 0; // So that after the animation you don't get bonus
                // Makes OnStateExit hand the rover over once spotty has jumped.
                isForceExit = true;
            }
		}

        // Dropping the rover makes the next update search for one again.
        if (rover.IsVehicleMoving() || (rover.IsRobotIn && !isJumped))
        {
            rover = null;
        }
        return null;
    }

    protected virtual void PlayGetInAnimation()
    {
        // Overrides must call base so the flag is set.
        getInAnimationStarted = true;
    }

    public override void OnStateExit()
    {
        // The handover needs all three conditions: jumped, force exit set, and a known rover.
        if (isJumped && isForceExit && rover != null)
        {
            VehicleOnStateExit();
        }

        base.OnStateExit();
    }
}

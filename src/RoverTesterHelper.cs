/*
 * Holds the references for a rover tuning screen: two vehicle controllers, four wheel controllers
 * for each, a RoverEnabler, a joint, and input fields for engine, mass, suspension, gearbox and
 * joint values. Only Start does work, filling the four joint-limit fields from the joint's current
 * angular limits.
 */
using UnityEngine;
using UnityEngine.UI;
using PELLANOR.VehiclePhysics2;
using PELLANOR.WheelController3D;
using Rewired;

public class RoverTesterHelper : MonoBehaviour
{
	public VehicleController rover;
	public VehicleController tyl;

	public WheelController WheelR1;
	public WheelController WheelR2;
	public WheelController WheelR3;
	public WheelController WheelR4;

	public WheelController WheelT1;
	public WheelController WheelT2;
	public WheelController WheelT3;
	public WheelController WheelT4;

	
	
	public RoverEnabler roverEnabler;
	public ConfigurableJoint roverJoint;

	
	public InputField X;
	public InputField Y;
	public InputField Z;
	public InputField XBack;
	public InputField YBack;
	public InputField ZBack;

	
	public InputField MaxRMP;
	public InputField maxPower;
	public InputField maxRmpChange;
	public InputField RoverMass;
	public InputField BackMass;
	public InputField SteerCoof;


	public InputField WhMass;
	public InputField WhMaxSpringForce;
	public InputField WhSpringTravel;
	public InputField WhDamperForce;
	public InputField WhDamperRebound;

	public InputField BWhMass;
	public InputField BWhMaxSpringForce;
	public InputField BWhSpringTravel;
	public InputField BWhDamperForce;
	public InputField BWhDamperRebound;

	public InputField targetShiftUpRPM;
	public InputField targetShiftDownRPM;
	public InputField targetClutchRPM;

	
	
	public InputField speedLimit;

	public InputField lowAngularXLimit;
	public InputField highAngluarXLimit;
	public InputField angalarYLimit;
	public InputField angularZlimit;

	public InputField ID;

	void Start ()
	{
		// With no joint assigned, it is taken from the tyl vehicle's GameObject, so tyl must then
		// carry a ConfigurableJoint.
		if (roverJoint == null)
		{
			roverJoint = tyl.GetComponent<ConfigurableJoint>();
		}

		// float.ToString uses the current culture, so the decimal separator follows the system
		// locale.
		lowAngularXLimit.text = roverJoint.lowAngularXLimit.limit.ToString();
		highAngluarXLimit.text = roverJoint.highAngularXLimit.limit.ToString();
		angalarYLimit.text = roverJoint.angularYLimit.limit.ToString();
		angularZlimit.text = roverJoint.angularZLimit.limit.ToString();
	}

	public void Apply()
	{
	}
}

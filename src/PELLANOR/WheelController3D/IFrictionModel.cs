/*
 * Contract for a wheel friction model. SlipCircle adjusts slips and forces in place. The
 * longitudinal and lateral steps take velocities, time step and a friction curve, and update slip
 * and force by reference, with the longitudinal step also updating W and Tcnt.
 */
namespace PELLANOR.WheelController3D
{
	public interface IFrictionModel
	{
		void SlipCircle(ref float Sx, ref float Sy, ref float Fx, ref float Fy, float minCircleShape = 1.2f);
		void StepLongitudinal(float Tm, float Tb, float Vx, float Vy, ref float W, float L, float dt, float R, float I,
							UnityEngine.AnimationCurve frictionCurve, float BCDEz, float kFx, float kSx, ref float Sx, ref float Fx, ref float Tcnt);
		void StepLateral(float Vx, float Vy, float L, float dt, UnityEngine.AnimationCurve frictionCurve, float BCDEz, float kFy, float kSy, ref float Sy, ref float Fy);
	}
}

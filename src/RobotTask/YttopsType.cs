/*
 * A robot type whose Init adds three task methods to the inherited robotTasks collection after the
 * base setup; all three method bodies are empty.
 */
using UnityEngine;

namespace RobotTask
{
	public class YttopsType : BaseRobotType
	{
		public RobotTaskPanel mainPanel;

		public override void Init(int ID)
		{
			base.Init(ID);
			
			// manually add tasks here
			robotTasks.Add(DoItInReverse);
			robotTasks.Add(BreathIn);
			robotTasks.Add(BreathOut);
		}

		public void DoItInReverse()
		{
		}
		
		public void BreathIn()
		{
		}
		
		public void BreathOut()
		{
		}
		
		
	}
}

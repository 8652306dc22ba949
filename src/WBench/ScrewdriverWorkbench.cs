/*
 * While underUse is set, slowly spins the tool about its local z axis.
 */
using UnityEngine;

namespace WBench
{
public class ScrewdriverWorkbench : BaseTool
	{
		private void Update()
		{
			if(underUse)
			{
				transform.Rotate(new Vector3(0, 0, 0.1f * Time.deltaTime));
			}
		}
	}
}

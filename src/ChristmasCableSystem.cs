/*
 * Applies the same light-mode animations to the nodes of a cable system. Each node holds a Light
 * on each of its first two children, and both are always set together. Unlike a fixed array,
 * CableNodes can grow, so nodeAdded recolors every node for the current ALM and a new node matches
 * the rest at once. setNewMode, changeMode and lightEnumerator follow the same steps as the ball
 * version: changeMode restores what the outgoing mode changed, setNewMode loads the new mode and
 * sets starting colors, and the coroutine steps the animation forever. counter2 is the shared
 * phase, advanced only by the coroutine.
 */
using System.Collections;
using UnityEngine;

public class ChristmasCableSystem : ChristmasLight
{
	public CableSystemFreezeTube cableSystem;
	
	/// <summary>
	/// The whole list is recolored, not just the node at the given index, so the striping by k %
	/// modeParameter stays consistent.
	/// </summary>
	public void nodeAdded(int index)
	{
		// Only colors are set for Fade and TurnOffOn. The new node's intensity or enabled state is
		// set by the next coroutine step, within timeParameter/10 or timeParameter seconds.
		if (ALM.lightMode == LightMode.Fade)
		{
			for (int j = 0; j < ALM.modeParameter; j++)
			{
				for (int k = j; k < cableSystem.CableNodes.Count; k += ALM.modeParameter)
				{
					cableSystem.CableNodes[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
					cableSystem.CableNodes[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
				}
			}
			return;
		}
        else if (ALM.lightMode == LightMode.TurnOffOn)
        {
			for (int j = 0; j < ALM.modeParameter; j++)
			{
				for (int k = j; k < cableSystem.CableNodes.Count; k += ALM.modeParameter)
				{
					cableSystem.CableNodes[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
					cableSystem.CableNodes[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
				}
			}
			return;
		}
        else if (ALM.lightMode == LightMode.NoMode)
        {
			for (int j = 0; j < ALM.modeParameter; j++)
			{
				for (int k = j; k < cableSystem.CableNodes.Count; k += ALM.modeParameter)
				{
					cableSystem.CableNodes[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
					cableSystem.CableNodes[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
				}
			}
			return;
		}
        else if (ALM.lightMode == LightMode.Random)
        {
			// Random gives every node a fresh color, not only the new one.
			for (int j = 0; j < cableSystem.CableNodes.Count; j++)
			{
				int i = UnityEngine.Random.Range(0, ALM.modeParameter);
				cableSystem.CableNodes[j].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[i];
				cableSystem.CableNodes[j].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[i];
			}

			return;
		}

		// This is reached only for Swap. It applies the current phase without advancing counter2,
		// so the new node joins the pattern already showing; for example, with counter2 %
		// modeParameter = 1, node k gets colors[(k % modeParameter + 1) % modeParameter].
		for (int i = 0; i < ALM.modeParameter; i++)
		{
			if (counter2 % ALM.modeParameter == i)
			{
				for (int j = 0; j < ALM.modeParameter; j++)
				{
					for (int k = j; k < cableSystem.CableNodes.Count; k += ALM.modeParameter)
					{
						cableSystem.CableNodes[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[(j + i) % ALM.modeParameter];
						cableSystem.CableNodes[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[(j + i) % ALM.modeParameter];
					}
				}
			}
		}
	}

    public override void changeMode(int newMode)
	{
		// The coroutine is stopped before the restore so a pending step can't undo it.
		StopCoroutine(lightCor);
		lightCor = null;

		// ALM is still the outgoing mode: after Fade, intensities are reset to 1 and 100, and
		// after TurnOffOn, every node's lights are enabled again.
		if (ALM.lightMode == LightMode.Fade)
		{
			for (int j = 0; j < cableSystem.CableNodes.Count; j++)
			{
				cableSystem.CableNodes[j].transform.GetChild(0).GetComponent<Light>().intensity = 1;
				cableSystem.CableNodes[j].transform.GetChild(1).GetComponent<Light>().intensity = 100;
			}
		}
		else if (ALM.lightMode == LightMode.TurnOffOn)
		{
			for (int j = 0; j < cableSystem.CableNodes.Count; j++)
			{
				cableSystem.CableNodes[j].transform.GetChild(0).GetComponent<Light>().enabled = true;
				cableSystem.CableNodes[j].transform.GetChild(1).GetComponent<Light>().enabled = true;
			}
		}

		setNewMode(newMode);
	}
	public override void setNewMode(int newMode)
    {
        actualLightMode = newMode;

        // newMode must be a valid index into lightModes.
        ALM = lightModes[newMode];

		// Starting colors use colors[k % modeParameter]; Swap and Random instead color the nodes
		// on the first coroutine step.
		if (ALM.lightMode == LightMode.Fade)
		{
			for (int j = 0; j < ALM.modeParameter; j++)
			{
				for (int k = j; k < cableSystem.CableNodes.Count; k += ALM.modeParameter)
				{
					cableSystem.CableNodes[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
					cableSystem.CableNodes[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
				}
			}
		}
		else if (ALM.lightMode == LightMode.TurnOffOn)
		{
			for (int j = 0; j < ALM.modeParameter; j++)
			{
				for (int k = j; k < cableSystem.CableNodes.Count; k += ALM.modeParameter)
				{
					cableSystem.CableNodes[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
					cableSystem.CableNodes[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
				}
			}
		}
		else if (ALM.lightMode == LightMode.NoMode)
		{
			for (int j = 0; j < ALM.modeParameter; j++)
			{
				for (int k = j; k < cableSystem.CableNodes.Count; k += ALM.modeParameter)
				{
					cableSystem.CableNodes[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
					cableSystem.CableNodes[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[k % ALM.modeParameter];
				}
			}
		}

		// This ensures a single animation coroutine per object.
		if (lightCor != null)
		{
			StopCoroutine(lightCor);
			lightCor = null;
		}

		lightCor = StartCoroutine(lightEnumerator());
	}

	public override IEnumerator lightEnumerator()
	{
		while (true)
		{
			// Each step advances the phase by one, and group j shows colors[(j + counter2 %
			// modeParameter) % modeParameter], so the colors rotate across groups every
			// timeParameter seconds.
			if (ALM.lightMode == LightMode.Swap)
			{
				counter2++;
				for (int i = 0; i < ALM.modeParameter; i++)
				{
					if (counter2 % ALM.modeParameter == i)
					{
						for (int j = 0; j < ALM.modeParameter; j++)
						{
							for (int k = j; k < cableSystem.CableNodes.Count; k += ALM.modeParameter)
							{
								cableSystem.CableNodes[k].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[(j + i) % ALM.modeParameter];
								cableSystem.CableNodes[k].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[(j + i) % ALM.modeParameter];
							}
						}
					}
				}

				yield return new WaitForSeconds(ALM.timeParameter);
			}
			else if (ALM.lightMode == LightMode.Random)
			{
				// Every node re-rolls its color on each step.
				for (int i = 0; i < cableSystem.CableNodes.Count; i++)
				{
					int j = UnityEngine.Random.Range(0, ALM.modeParameter);
					cableSystem.CableNodes[i].transform.GetChild(0).GetComponent<Light>().color = ALM.colors[j];
					cableSystem.CableNodes[i].transform.GetChild(1).GetComponent<Light>().color = ALM.colors[j];
				}

				yield return new WaitForSeconds(ALM.timeParameter);
			}
			else if (ALM.lightMode == LightMode.Fade)
			{
				counter2++;
				for (int i = 0; i < ALM.modeParameter; i++)
				{
					if (counter2 % ALM.modeParameter == i)
					{
						for (int j = 0; j < ALM.modeParameter; j++)
						{
							for (int k = j; k < cableSystem.CableNodes.Count; k += ALM.modeParameter)
							{
								// Because k % modeParameter equals j, this is j + counter2 +
								// j*2*modeParameter2/modeParameter, a per-group phase offset. mult
								// forms a triangle wave in [-1, 1] with a period of
								// 2*modeParameter2 steps.
								float modValue = j + counter2 + k % ALM.modeParameter * (2f * ALM.modeParameter2 / ALM.modeParameter);
								float mult = 1 - (modValue) % (ALM.modeParameter2) * 2 / (ALM.modeParameter2);
								if (modValue % (ALM.modeParameter2 * 2) >= ALM.modeParameter2)
								{
									mult *= -1;
								}

								// mult maps to an intensity of 0 to 1 on the first light and 0 to
								// 2 on the second.
								cableSystem.CableNodes[k].transform.GetChild(0).GetComponent<Light>().intensity = 0.5f + 0.5f * mult;
								cableSystem.CableNodes[k].transform.GetChild(1).GetComponent<Light>().intensity = 1f + 1f * mult;
							}
						}
					}
				}

				yield return new WaitForSeconds(ALM.timeParameter / 10);
			}
			else if (ALM.lightMode == LightMode.TurnOffOn)
			{
				counter2++;
				for (int i = 0; i < ALM.modeParameter; i++)
				{
					if (counter2 % ALM.modeParameter == i)
					{
						// The stripes use modeParameter2 while the phase uses modeParameter, so a
						// group is dark when (j + counter2 % modeParameter) % modeParameter2 is 0.
						for (int j = 0; j < ALM.modeParameter2; j++)
						{
							for (int k = j; k < cableSystem.CableNodes.Count; k += ALM.modeParameter2)
							{
								cableSystem.CableNodes[k].transform.GetChild(0).GetComponent<Light>().enabled = (j + i) % ALM.modeParameter2 == 0 ? false : true;
								cableSystem.CableNodes[k].transform.GetChild(1).GetComponent<Light>().enabled = (j + i) % ALM.modeParameter2 == 0 ? false : true;
							}
						}
					}
				}

				yield return new WaitForSeconds(ALM.timeParameter);
			}
			else
			{
				// NoMode only waits a frame each loop.
				yield return null;
			}
		}
	}
}

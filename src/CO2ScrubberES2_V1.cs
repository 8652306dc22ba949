using UnityEngine;

/// <summary>
/// Save record for one CO2Scrubber. The parameterless constructor allows creating it empty before
/// its fields are loaded.
/// </summary>
public class CO2ScrubberES2_V1
{
	public int valveCounter1;
	public int valveCounter2;

	public bool coller1;
	public bool coller2;

	public float koef1;
	public float koef2;
	public float koef3;

	public bool scrubberIsActivated;

	public bool[] createdItem;
	public string ItemName;

	public CO2ScrubberES2_V1() { }
	public CO2ScrubberES2_V1(CO2Scrubber scrubber)
	{
		valveCounter1 = scrubber.counter;
		valveCounter2 = scrubber.counter2;
		coller1 = scrubber.cooler1IsOn;
		coller2 = scrubber.cooler2IsOn;
		koef1 = scrubber.koef1;
		koef2 = scrubber.koef2;
		koef3 = scrubber.koef3;
		scrubberIsActivated = scrubber.scrubberIsActivated;
		// createdItem always has exactly one flag. It is true when either output bottle is shown.
		createdItem = new bool[1];
		if (scrubber.oxygenCreatedItem.gameObject.activeSelf || scrubber.Co2CreatedItem.gameObject.activeSelf)
			createdItem[0] = true;
		else
			createdItem[0] = false;

		ItemName = "";

		if (scrubber.oxygenCreatedItem.gameObject.activeSelf)
			ItemName = "Oxygen Bottle";

		// If both bottles are active, this check runs last, so ItemName ends as "Carbon dioxide
		// Bottle".
		if (scrubber.Co2CreatedItem.gameObject.activeSelf)
			ItemName = "Carbon dioxide Bottle";
	}
}

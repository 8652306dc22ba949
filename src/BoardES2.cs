using System;

/// <summary>
/// The save record of a message board: which panel it shows (text or image), its text and the id
/// of its chosen image (-1 for none).
/// </summary>
[Serializable]
public class BoardES2
{
	public int lastPanel;
	public string savedText;
	public int savedImageID = -1;

	public BoardES2()
	{
	}

	public BoardES2(int currentPanel, string savedText, int savedImageID)
	{
		lastPanel = currentPanel;
		this.savedText = savedText;
		this.savedImageID = savedImageID;
	}
}

/// <summary>Positions in SoundManager.toolsClips of the hand tools' sounds.</summary>
public enum ToolsClips
{
    WaterDetector_Beep,
    WaterDetector_Scan,
    WaterDetector_ScanFinish
}

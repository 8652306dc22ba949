/*
 * Decides at startup whether device rating and automatic quality run, keeping an ES2 flag so they
 * run only until it is stored true, and formats the rating results into a colored UI text.
 */
using UnityEngine;
using eageramoeba.DeviceRating;
using Evlemex.OccupyMars.GamePreferences;
using UnityEngine.UI;

public class HardwareChecking : MonoBehaviour
{
    [SerializeField] private DeviceRating deviceRating = null;
    [SerializeField] private AutoQuality autoQuality = null;

    public bool ratingIsSet = false;
    public System.Globalization.NumberFormatInfo numFmt = new System.Globalization.NumberFormatInfo();

    public static GameObject meOBJ;

    void Awake()
    {
        // A missing key or a stored false both enable the two runs and save true, so later
        // launches load true and skip them.
        string key = "DeviceRating?tag=IsSet";

        if (ES2.Exists(key))
        {
            ratingIsSet = ES2.Load<bool>(key);

            if (!ratingIsSet) 
            {
                autoQuality.runOnStart = true;
                deviceRating.runOnStart = true;
                ES2.Save(true, key);
            }
            else
            {
                autoQuality.runOnStart = false;
                deviceRating.runOnStart = false;
            }
        }
        else
        {
            autoQuality.runOnStart = true;
            deviceRating.runOnStart = true;
            ES2.Save(true, key);
        }


    }

    public void SetParamsToString(Text paramText)
    {
        // Refreshes the rating values before they are read below.
        deviceRating.getValues();

        Color color;

        // Score above 80 and below 100 is green, above 50 up to 80 is yellow, and anything else,
        // including 100 or more and 50 or less, is red.
        if (deviceRating.totalScore < 100f && deviceRating.totalScore > 80f)
        {
            color = Color.green;
        }
        else if (deviceRating.totalScore <= 80f && deviceRating.totalScore > 50f)
        {
            color = Color.yellow;
        }
        else
        {
            color = Color.red;
        }

        string osEssentials =

            "Device name: " + deviceRating.devName +
            "\nModel: " + deviceRating.devModel +
            "\nOS: " + deviceRating.osS +

            "\nP Name:" + deviceRating.procN +
            "\nGFX:" + deviceRating.gfxN + ", " + SystemInfo.graphicsDeviceType.ToString();

        // The quality level is shown 1-based against the level count, so index 2 of six levels
        // reads 3/6, followed by that level's name.
        string qualityEssentials =

            "Current Quality: " +
            (QualitySettings.GetQualityLevel() + 1).ToString() + "/" + QualitySettings.names.Length.ToString() +
            ", " + QualitySettings.names[QualitySettings.GetQualityLevel()] +

            "\n\nTotal Score: " + deviceRating.totalScore.ToString() +
            "\nMean Score: " + deviceRating.averageScore.ToString();

        string scoreStorage =

            "RAM: " + deviceRating.mem.ToString() +
            "\nCores: " + deviceRating.procC.ToString() +
            "\nP Freq: " + deviceRating.procF.ToString() +
            "\nGFX RAM: " + deviceRating.gMem.ToString() +
            "\nShader V: " + deviceRating.gShdr.ToString() +
            "\nMulti-Thr: " + deviceRating.gMulti.ToString() +

            "\n\nOS Multiply: " + deviceRating.osMult.ToString() +
            "\nPlat Multiply: " + deviceRating.devMult.ToString() +
            "\nGFX Dev Scr: " + deviceRating.gfx2Mult.ToString() +
            "\nProc Dev Scr: " + deviceRating.proc2Mult.ToString() +
            deviceRating.usingCache;

        paramText.color = color;
        paramText.text = qualityEssentials + "\n\n" + osEssentials + "\n\n" + scoreStorage;
    }
}

/*
 * A ScriptableObject asset that holds the materials, colors, hues, particle prefabs and sprites
 * used to draw power and substance cables, plugs, pump stations and external power box lights. The
 * values are set on the asset, not in code. Its only logic returns the localized text used when no
 * input device is found.
 */
using UltimateSurvival.World;
using UnityEngine;

public class ElecSubsDataStorage : ScriptableObject
{
    public Material substanceCableSubsWater;
    public Material substanceCableSubsOxygen;
    public Material substanceCableSubsMethane;
    public Material substanceCableSubsUndef;
    public Material substanceCablePowerMat;
    public Material substancePlugO2Mat;
    public Material substancePlugCH4Mat;
    public Material substancePlugH2OMat;
    public Material substanceEndNeutralMat;
    public float hueO2;
    public float hueCH4;
    public float hueH20;
    public Material powerPlugInMat;
    public Material powerPlugOutMat;
    public Material powerPlugNeutralMat;

    public Color pipeColorH2O;
    public Color pipeColorCH4;
    public Color pipeColorO2;
    public Color pipeColorNeutral;
    
    public GameObject powerParticle;
    public GameObject airParticle;
    public GameObject methaneParticle;
    public GameObject waterParticle;


    /// <summary>
    /// Minimap tints, one per substance plus neutral and power.
    /// </summary>
    [Header("Cable Minimap color")]
    public Color cableMinimapColorH2O;

    public Color cableMinimapColorCH4;

    public Color cableMinimapColorO2;

    public Color cableMinimapColorNeutral;

    public Color cableMinimapColorPower;



    public Sprite powerDefaultTabletIcon;
    public Sprite substanceDefaultTabletIcon;



    /// <summary>
    /// Pump station underline tints for oxygen, methane and water.
    /// </summary>
    [Header("Pump station Underline")]
    public Color pumpStationUnderlineO2;
    public Color pumpStationUnderlineMethane;
    public Color pumpStationUnderlineWater;

    public Material externalPowerBoxLightRed;
    public Material externalPowerBoxLightOrange;
    public Material externalPowerBoxLightGreen;

    /// <summary>
    /// Looks up the DeviceNotDetected key on each call, so the text follows the language active at
    /// that moment.
    /// </summary>
    public string getDefaultInputDeviceName()
    {
        return Language.Get(KeyTranslation.DeviceNotDetected);
    }



}

/*
 * Stores a sky, equator and ground colour as an asset created from the editor's asset menu.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "GradientColor", menuName = "ScriptableObjects/CinematicGradientColors", order = 1)]
public class CinematicGradientColors : ScriptableObject
{
    public Color skyColor;
    public Color equatorColor;
    public Color groundColor;
}

/*
 * A Techtree/Blueprint asset holding a board's category, translation keys for its title and
 * description, and a weight, all read-only through properties. BoardWeight members carry explicit
 * integer values, so casting one to int yields those numbers rather than declaration positions.
 */
using Category = Evlemex.OccupyMars.TechTree.TechTreeEnums.Category;
using UnityEngine;

[CreateAssetMenu(fileName = "Blueprint", menuName = "Techtree/Blueprint")]
public class TechBoard : ScriptableObject
{
    [SerializeField]
    Category boardCategory;

    [SerializeField]
    KeyTranslation boardTitle;

    [SerializeField]
    KeyTranslation boardDescription;

    [SerializeField]
    BoardWeight weight;

    public Category BoardCategory { get { return boardCategory; } }
    public KeyTranslation BoardTitle { get { return boardTitle; } }
    public KeyTranslation BoardDescription { get { return boardDescription; } }
    public BoardWeight Weight { get { return weight; } }

    public enum BoardWeight
    {
        I = 10,
        II = 300,
        III = 1200,
        IV = 7000,
        V = 100000,
        VI = 200000,
        VII = 1529000,
        VIII = 31870000,
        IX = 5,
        X = 1
    }
}

/*
 * Two types display one PlantsInfoHolder in Unity UI. SingleLine groups the four Text references
 * of one stat row, and SetResInfo holds three stage Images and seven such rows, all assigned in
 * the inspector. A single call to SetProper copies the holder's three stage sprites into the
 * Images, then writes or blanks six rows from Stats indexes 0 to 5. The component keeps no state
 * between calls, so every call fully replaces what a previous plant left in the images and those
 * six rows.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Serializable lets Unity save and show a SingleLine nested inside the component, so each row's
/// Text references are assigned in the inspector.
/// </summary>
[System.Serializable]
public class SingleLine
{
    /// <summary>
    /// ParamName receives the localized stat name; Value1, Value2 and Value3 receive the values for
    /// stages one, two and three, in that order.
    /// </summary>
    public Text ParamName;
    public Text Value1;
    public Text Value2;
    public Text Value3;
}


/// <summary>
/// Fills the plant info panel with three stage images and six stat rows from a PlantsInfoHolder.
/// </summary>
public class SetResInfo : MonoBehaviour
{


    /// <summary>
    /// The numbering is offset by one: Stage0 shows InfoGrafic1, Stage1 shows InfoGrafic2 and
    /// Stage2 shows InfoGrafic3.
    /// </summary>
    public Image Stage0;
    public Image Stage1;
    public Image Stage2;

    /// <summary>
    /// Line0 to Line5 map one-to-one to Stats indexes 0 to 5; any unassigned Text in those rows
    /// throws when SetProper reaches it.
    /// </summary>
    public SingleLine Line0;
    public SingleLine Line1;
    public SingleLine Line2;
    public SingleLine Line3;
    public SingleLine Line4;
    public SingleLine Line5;
    public SingleLine Line6;



    /// <summary>
    /// value must not be null, since its fields are read without a check; stat values are written
    /// with their plain ToString and no format.
    /// </summary>
    public void SetProper(PlantsInfoHolder value)
    {
        // A missing stage sprite makes the image fully transparent, so the previous plant's
        // picture does not stay visible.
        if (value.InfoGrafic1) { Stage0.sprite = value.InfoGrafic1; Stage0.color = Color.white; } else Stage0.color = new Color(0.0F, 0.0F, 0.0F, 0.0F);
        // These tests use Unity's object-to-bool conversion, so a destroyed sprite is treated the
        // same as a null one.
        if (value.InfoGrafic2) { Stage1.sprite = value.InfoGrafic2; Stage1.color = Color.white; } else Stage1.color = new Color(0.0F, 0.0F, 0.0F, 0.0F);
        if (value.InfoGrafic3) { Stage2.sprite = value.InfoGrafic3; Stage2.color = Color.white; } else Stage2.color = new Color(0.0F, 0.0F, 0.0F, 0.0F);

        // Every row is either filled with the localized name and three stage values or cleared to
        // empty strings, so no text stays from a previous plant. Stats must hold at least six
        // entries (indexes 0 to 5), or this throws. Line6 is not touched here.
        if(value.Stats[0].StatsNames == default(KeyTranslation))
        {
            // Language.Get turns the stat's KeyTranslation into the displayed name.
            Line0.ParamName.text = Language.Get(value.Stats[0].StatsNames);
            Line0.Value1.text = value.Stats[0].valSatgae1.ToString();
            Line0.Value2.text = value.Stats[0].valStage2.ToString();
            Line0.Value3.text = value.Stats[0].valStage3.ToString();
        }
        else
        {
            Line0.ParamName.text = "";
            Line0.Value1.text = "";
            Line0.Value2.text = "";
            Line0.Value3.text = "";
        }
      
        // Rows 1 to 5 repeat the row-0 block with matching indexes, so a change to one row's logic
        // must be made in all six blocks.
        if (value.Stats[1].StatsNames == default(KeyTranslation))
        {
            Line1.ParamName.text = Language.Get(value.Stats[1].StatsNames);
            Line1.Value1.text = value.Stats[1].valSatgae1.ToString();
            Line1.Value2.text = value.Stats[1].valStage2.ToString();
            Line1.Value3.text = value.Stats[1].valStage3.ToString();
        }
        else
        {
            Line1.ParamName.text = "";
            Line1.Value1.text = "";
            Line1.Value2.text = "";
            Line1.Value3.text = "";
        }

        if (value.Stats[2].StatsNames == default(KeyTranslation))
        {
            Line2.ParamName.text = Language.Get(value.Stats[2].StatsNames);
            Line2.Value1.text = value.Stats[2].valSatgae1.ToString();
            Line2.Value2.text = value.Stats[2].valStage2.ToString();
            Line2.Value3.text = value.Stats[2].valStage3.ToString();
        }
        else
        {
            Line2.ParamName.text = "";
            Line2.Value1.text = "";
            Line2.Value2.text = "";
            Line2.Value3.text = "";
        }

        if (value.Stats[3].StatsNames == default(KeyTranslation))
        {
            Line3.ParamName.text = Language.Get(value.Stats[3].StatsNames);
            Line3.Value1.text = value.Stats[3].valSatgae1.ToString();
            Line3.Value2.text = value.Stats[3].valStage2.ToString();
            Line3.Value3.text = value.Stats[3].valStage3.ToString();
        }
        else
        {
            Line3.ParamName.text = "";
            Line3.Value1.text = "";
            Line3.Value2.text = "";
            Line3.Value3.text = "";
        }

        if (value.Stats[4].StatsNames == default(KeyTranslation))
        {
            Line4.ParamName.text = Language.Get(value.Stats[4].StatsNames);
            Line4.Value1.text = value.Stats[4].valSatgae1.ToString();
            Line4.Value2.text = value.Stats[4].valStage2.ToString();
            Line4.Value3.text = value.Stats[4].valStage3.ToString();
        }
        else
        {
            Line4.ParamName.text = "";
            Line4.Value1.text = "";
            Line4.Value2.text = "";
            Line4.Value3.text = "";
        }

        // This is the last row written; Stats entries past index 5 are never read.
        if (value.Stats[5].StatsNames == default(KeyTranslation))
        {
            Line5.ParamName.text = Language.Get(value.Stats[5].StatsNames);
            Line5.Value1.text = value.Stats[5].valSatgae1.ToString();
            Line5.Value2.text = value.Stats[5].valStage2.ToString();
            Line5.Value3.text = value.Stats[5].valStage3.ToString();
        }
        else
        {
            Line5.ParamName.text = "";
            Line5.Value1.text = "";
            Line5.Value2.text = "";
            Line5.Value3.text = "";
        }
    }
}

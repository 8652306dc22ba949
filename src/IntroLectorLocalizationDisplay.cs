using UnityEngine;
using TMPro;

/// <summary>
/// Displays localized text for lector in intro scene
/// </summary>
public class IntroLectorLocalizationDisplay : MonoBehaviour
{
    /// <summary>
    /// Inspector values stay in use until SetIntroLectorTexts replaces them with localized strings.
    /// </summary>
    [SerializeField]private string introLectorText1;
    [SerializeField]private string introLectorText2;
    [SerializeField]private string introLectorText3;
    [SerializeField]private string introLectorText4;
    [SerializeField]private string introLectorText5;
    [SerializeField]private string introLectorText6;
    [SerializeField]private string introLectorText7;
    [SerializeField]private string introLectorText8;
    [SerializeField]private string introLectorText9;
    [SerializeField]private string introLectorStartText;
    [SerializeField]private string introLectorEndText;

    /// <summary>
    /// Bottom Text displayed on lector
    /// </summary>
    [SerializeField] private TMP_Text bottomText;

    /// <summary>
    /// Central text displayed on lector
    /// </summary>
    [SerializeField] private TMP_Text centralText;

    private void Awake()
    {
    }

    void Start()
    {
    }

    /// <summary>
    /// Sets localized intro texts on intro lector
    /// </summary>
    public void SetIntroLectorTexts()
    {
        // Only fills the fields; nothing on screen changes until a SetLectorText, SetStartText or
        // SetEndText call. Call it before those, and again after a language change, because the
        // fields keep the strings fetched here.
        introLectorText1 = Language.Get(KeyTranslation.CampaignIntroLectorText1);
        introLectorText2 = Language.Get(KeyTranslation.CampaignIntroLectorText2);
        introLectorText3 = Language.Get(KeyTranslation.CampaignIntroLectorText3);
        introLectorText4 = Language.Get(KeyTranslation.CampaignIntroLectorText4);
        introLectorText5 = Language.Get(KeyTranslation.CampaignIntroLectorText5);
        introLectorText6 = Language.Get(KeyTranslation.CampaignIntroLectorText6);
        introLectorText7 = Language.Get(KeyTranslation.CampaignIntroLectorText7);
        introLectorText8 = Language.Get(KeyTranslation.CampaignIntroLectorText8);
        introLectorText9 = Language.Get(KeyTranslation.CampaignIntroLectorText9);
        introLectorStartText = Language.Get(KeyTranslation.CampaignIntroStartText);
        introLectorEndText = Language.Get(KeyTranslation.CampaignIntroEndText);
    }

    /// <summary>
    /// Make lector empty
    /// </summary>
    public void SetEmptyText()
    {
        // Clears both texts, unlike the other setters, which each touch only one.
        bottomText.text =" ";
        centralText.text=" ";
    }

    /// <summary>
    /// Set first lector text
    /// </summary>
    public void SetLectorText1()
    {
        // Numbered texts go only to the bottom text; the start and end texts go only to the
        // central text.
        bottomText.text = introLectorText1;
    }

    /// <summary>
    /// Set second lector Text
    /// </summary>
    public void SetLectorText2()
    {
        bottomText.text = introLectorText2;
    }

    /// <summary>
    /// Set third lector text
    /// </summary>
    public void SetLectorText3()
    {
        bottomText.text = introLectorText3;
    }

    /// <summary>
    /// Set fourth lector text
    /// </summary>
    public void SetLectorText4()
    {
        bottomText.text = introLectorText4;
    }

    /// <summary>
    /// Set fifth lector text
    /// </summary>
    public void SetLectorText5()
    {
        bottomText.text = introLectorText5;
    }

    /// <summary>
    /// Set sixth lector text
    /// </summary>
    public void SetLectorText6()
    {
        bottomText.text = introLectorText6;
    }

    /// <summary>
    /// Set seventh lector text
    /// </summary>
    public void SetLectorText7()
    {
        bottomText.text = introLectorText7;
    }

    /// <summary>
    /// Set eighth lector text
    /// </summary>
    public void SetLectorText8()
    {
        bottomText.text = introLectorText8;
    }

    /// <summary>
    /// Set ninth lector text
    /// </summary>
    public void SetLectorText9()
    {
        bottomText.text = introLectorText9;
    }

    /// <summary>
    /// Prepare scene text
    /// </summary>
    public void SetStartText()
    {
        centralText.text = introLectorStartText;
    }

    /// <summary>
    /// Thank you for coming message
    /// </summary>
    public void SetEndText()
    {
        centralText.text =introLectorEndText;
        // Nothing here resets the color, so the central text stays black for any later
        // SetStartText call.
        centralText.color = Color.black;
    }
}

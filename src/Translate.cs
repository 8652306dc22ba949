/*
 * Writes a localized string into the Text, TextMesh or TextMeshProUGUI on the same object and
 * rewrites it when the language changes, and optionally when the last used controller or a binding
 * changes. The string comes from translation when KeySelected is 0, otherwise from
 * QuestTranslation; ToUpper or, failing that, FirstCapitalLetter then reshapes it.
 */
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.UI;

public class Translate : MonoBehaviour
{
	public KeyTranslation translation;
	public QuestTranslation QuestTranslation;
	public bool ToUpper;
	public bool FirstCapitalLetter;
	public int KeySelected;
	
	[SerializeField] private bool refreshOnInputDeviceChange = false;
	[SerializeField] private bool refreshOnBindChange = false;

	public bool RefreshOnInputDeviceChange { get { return refreshOnInputDeviceChange; } set { refreshOnInputDeviceChange = value; } }
	public bool RefreshOnBindChange { get { return refreshOnBindChange; } set { refreshOnBindChange = value; } }

	private TMPro.TextMeshProUGUI textMeshGUI;
	private TextMesh textMesh;
	private Text textRegular;

	/// <summary>
	/// Record which callbacks Start added, so OnDestroy removes only those.
	/// </summary>
	bool refreshOnInputDeviceChangeAssigned;
	bool refreshOnBindChangeAssigned;


	void Start()
	{
		// Objects set to SYSTEM_COMMENT keep their text and subscribe to nothing.
		if (translation == KeyTranslation.SYSTEM_COMMENT)
			return;
		
		UpdateLocaleText();
		Language.ChangeLanguage += Refresh;

		if (refreshOnInputDeviceChange)
		{
			// Add the controller change callback
			PadDetector.Instance.OnControllerLastUseChange += OnControllerLastUseChange;
			refreshOnInputDeviceChangeAssigned = true;
		}
		if (refreshOnBindChange)
		{
			ControlMapper.OnBindChange += Refresh;
			refreshOnBindChangeAssigned = true;
		}
	}
	private void OnDestroy()
	{
		Language.ChangeLanguage -= Refresh;

		// Unsubscribes from PadDetector only while an instance still exists at teardown.
		if (refreshOnInputDeviceChangeAssigned && PadDetector.Instance)
		{
			// Remove the controller change callback
			PadDetector.Instance.OnControllerLastUseChange -= OnControllerLastUseChange;
		}
		if (refreshOnBindChangeAssigned)
		{
			ControlMapper.OnBindChange -= Refresh;
		}
	}



	protected void OnControllerLastUseChange(Rewired.Controller controller)
	{
		Refresh();
	}



	void UpdateLocaleText()
	{
		// The component is looked up only while none is cached.
		if(textRegular == null && textMesh == null && textMeshGUI == null)
			AttachTextComponent();

		UpdateTextComponent();
	}
	void UpdateTextComponent()
	{
		string translationResult = "";
		
		if (KeySelected == 0)
		{
			translationResult = Language.Get(translation);
		}
		else
		{
			translationResult = Language.Get(QuestTranslation);
		}
		
		// ToUpper wins over FirstCapitalLetter; with only the latter set, "HELLO World" becomes
		// "Hello world".
		string translationRefined = (ToUpper)
			? translationResult.ToUpper()
			: (FirstCapitalLetter)
				? SetFirstCapitalLetter(translationResult.ToLower())
				: translationResult;
		
		if (textRegular != null)
		{
			textRegular.text = translationRefined;
		}
		else if (textMesh != null)
		{
			textMesh.text = translationRefined;
		}
		else if(textMeshGUI != null)
		{
			textMeshGUI.text = translationRefined;
		}
	}
	void AttachTextComponent()
	{
		// Takes the first of Text, TextMesh and TextMeshProUGUI found on this object, in that
		// order.
		if ((textRegular = this.GetComponent<Text>()) == null)
			if ((textMesh = this.GetComponent<TextMesh>()) == null)
				textMeshGUI = this.GetComponent<TMPro.TextMeshProUGUI>();
	}
	string SetFirstCapitalLetter(string translation)
	{
		if (string.IsNullOrEmpty(translation))
			return translation;
		char[] text = translation.ToCharArray();
		text[0] = System.Char.ToUpper(text[0]);
		return new string(text);
	}
	
	public void Refresh()
	{
		UpdateLocaleText();
	}
}

using UnityEngine;
using TMPro;

[CreateAssetMenu(fileName = "New Save Input Field Validator", menuName = "Input Field Validators/NewSave")]
public class NewSaveCustomValidator : TMP_InputValidator
{
    /// <summary>
    /// Characters not allowed in Windows file names.
    /// </summary>
    private readonly char[] FORBIDDEN_CHARS = new char[] {'\\', '/', ':', '*', '?', '"', '<', '>', '|'};
    public override char Validate(ref string text, ref int pos, char ch)
    {
        // An allowed character is inserted at the caret and the caret moves one on; a
        // forbidden one returns '\0' and leaves both unchanged.
        if(!System.Array.Exists<char>(FORBIDDEN_CHARS, element => element == ch)){
            text = text.Insert(pos, ch.ToString());
            pos += 1;
            return ch;
        }

        return '\0';

    }
}

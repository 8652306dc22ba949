/*
 * Circular HP panel. fillImage tweens the fill amount and fill colour from a 0–1 value, show
 * writes the name into hpText, and hide clears it. Update and show reset the fill alpha to 0.02 or
 * 0.6, depending on whether the raycast manager allows interaction.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvivalMod;

public class HPCirclePanel : CirclePanelBase<HPCirclePanel>
{
    public TextMeshProUGUI hpText;  // текст с хп 

    public override void fillImage(float value)
    {
        //ustawia wartość wypełnienia obrazu
        progressImage.DOFillAmount(value, 0.7f);

        Color hpColor;

        // задает цвет в зависимости от количества хп
        if (value > 0.5f)
        {
            hpColor = new Color(1.149f - value * 0.816f, 0.946f - value * 0.408f, 0.843f - value * 0.204f, 0.608f);
        }
        else
        {
            hpColor = new Color(0.749f - value * 0.014f, 0.071f + 1.340f * value, 0.071f + 1.340f * value, 0.608f);
        }
        progressImage.DOColor(hpColor, 0.7f);
    }

    public override void show(string _nameObject = null)
    {
        UpdateTransparency();
        base.show(_nameObject);

        // Only an empty string skips the text update. The default null passes this check and is
        // assigned.
        if (_nameObject != string.Empty)
        {
            hpText.text = _nameObject;
            hpText.alignment = TextAlignmentOptions.Center;
        }
    }

    /// <summary>
    /// возвращает текст, который находится внутри hpText
    /// </summary>
    public string getCircleText()
    {
        string _text = "";
        if (hpText != null && hpText.text != string.Empty)
        {
            // GetParsedText returns the text without rich-text tags. A missing or empty hpText
            // yields an empty string.
            _text = hpText.GetParsedText();
        }

        return _text;
    }

    private void Update()
    {
        if (IsActive())
        {
            UpdateTransparency();
        }
    }

    /// <summary>
    /// Проверяет, активен ли объект
    /// </summary>
    public bool IsActive()
    {
        return panelObject.activeSelf;
    }

    /// <summary>
    /// Обновляет прозрачность панели
    /// </summary>
    public void UpdateTransparency()
    {
        var tempColor = progressImage.color;

        if (!GameControllerSecond.Instance.RaycastManager.AllowInteraction)
        {
            progressImage.color = new Color(tempColor.r, tempColor.g, tempColor.b, 0.02f);
        }
        else progressImage.color = new Color(tempColor.r, tempColor.g, tempColor.b, 0.6f);
    }

    public override void hide()
    {
        base.hide();
        hpText.text = string.Empty;
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace UltimateSurvival.GUISystem
{
    /// <summary>
    /// One row of a recipe's requirements: the item, how many the order needs in total and how many the player has
    /// (coloured by whether it is enough). An empty type blanks the row.
    /// </summary>
    public class RequiredItemRow : MonoBehaviour
    {
        [SerializeField] protected Text m_Type;
        [SerializeField] protected Text m_Total;
        [SerializeField] protected Text m_Have;
        [SerializeField] protected Color m_HaveEnoughColor = Color.white;
        [SerializeField] protected Color m_DontHaveEnoughColor = Color.red;

        public virtual void Set(int amount, string type, int total, int have)
        {
            bool isValid = !string.IsNullOrEmpty(type);
            m_Type.text = isValid ? type : "";
            m_Total.text = isValid ? total.ToString() : "";
            m_Have.text = isValid ? have.ToString() : "";
            if (isValid)
                m_Have.color = have >= total ? m_HaveEnoughColor : m_DontHaveEnoughColor;
        }

        public virtual void Set(int amount, ItemData itemData, int total, int have)
        {
            if (itemData == null)
            {
                Set(amount, (string)null, total, have);
                return;
            }
            Set(amount, itemData.TranslationName == 0 ? itemData.Name : Language.Get(itemData.TranslationName), total, have);
        }
    }
}

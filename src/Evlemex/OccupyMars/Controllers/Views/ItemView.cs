using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Controllers.Views
{
    /// <summary>
    /// Визуальные характеристики элемента.
    /// </summary>
    public class ItemView : MonoBehaviour
    {
        #region Enums

        /// <summary>
        /// Выделено.
        /// </summary>
        public enum SelectionState : byte
        {
            /// <summary>
            /// This is the default value, so every view starts unselected.
            /// </summary>
            Unselected,
            Selected
        }

        #endregion
        
        [SerializeField] private Image background;
        
        [Header("Colors")]
        [SerializeField] private Color defaultColor;
        [SerializeField] private Color selectedColor;
        [SerializeField] private Text title;

        /// <summary>
        /// Состояние элемента.
        /// </summary>
        public SelectionState State { get; private set; }

        /// <summary>
        /// Визуализация состояние при загрузке.
        /// </summary>
        private void Start()
        {
            // Forces a repaint, so the colour matches a state set before Start, even when Select
            // or Unselect would return early.
            if (State == SelectionState.Selected)
            {
                Select(true);
            }
            else
            {
                Unselect(true);
            }
        }

        /// <summary>
        /// Задание имени элемента в текстовом виде.
        /// </summary>
        /// <param name="name">Имя.</param>
        public void SetName(string name)
        {
            // The title is optional; without it the name is dropped.
            if (title != null)
            {
                title.text = name;
            }
        }
        
        /// <summary>
        /// Выделить элемент.
        /// </summary>
        /// <param name="force">Обновление состояния механизмом привязки.</param>
        public void Select(bool force = false)
        {
            // Without force, a repeated call does nothing. With force, the colour is repainted
            // even in the same state.
            if (State == SelectionState.Selected && !force)
            {
                return;
            }

            State = SelectionState.Selected;
            
            background.color = selectedColor;
        }

        /// <summary>
        /// Снять выделения для элемента.
        /// </summary>
        /// <param name="force">Обновление состояния механизмом привязки.</param>
        public void Unselect(bool force = false)
        {
            if (State == SelectionState.Unselected && !force)
            {
                return;
            }

            State = SelectionState.Unselected;
            
            background.color = defaultColor;
        }
    }
}

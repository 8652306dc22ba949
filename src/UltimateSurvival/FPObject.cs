using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// A first-person object the player holds (tool, cable, device). The FP manager draws it when the player equips the
    /// item named ObjectName (or one of its other names) and holsters it when the item is put away; disableTime is how long
    /// the holster takes before the next object may be drawn.
    /// </summary>
    public class FPObject : PlayerBehaviour
    {
        [SerializeField] private string m_ObjectName;
        /// <summary>Other item names this object is drawn for.</summary>
        [SerializeField] private List<string> m_OtherObjectNames = new List<string>();
        /// <summary>Seconds the holster takes.</summary>
        public float disableTime = 0.5f;

        private readonly Dictionary<string, int> m_CheatActivity = new Dictionary<string, int>();

        public string ObjectName => m_ObjectName;
        public bool IsEnabled { get; protected set; }
        public SavableItem CorrespondingItem { get; protected set; }
        public float LastDrawTime { get; protected set; }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        /// <summary>True when the object is also drawn for the item of that name.</summary>
        public bool HasAnotherObject(string itemName)
        {
            return m_OtherObjectNames.Contains(itemName);
        }

        /// <summary>Whether the object may be drawn for the item now; the base always allows it.</summary>
        public virtual bool CheckDrawCondition(SavableItem correspondingItem)
        {
            return true;
        }

        public virtual void On_Draw(SavableItem correspondingItem)
        {
            IsEnabled = true;
            CorrespondingItem = correspondingItem;
            LastDrawTime = Time.time;
        }

        public virtual void On_Holster()
        {
            IsEnabled = false;
            CorrespondingItem = null;
        }

        /// <summary>Animation event: the tool is shown (1), taken without changing the model (3) or put away (2).</summary>
        public virtual void On_ShowTool(int param)
        {
        }

        /// <summary>Animation event: the hands' IK may be switched on.</summary>
        public virtual void On_IK_Enabled()
        {
        }

        /// <summary>Counts an activity of the object (by tag and kind) for the cheat checks.</summary>
        protected void AddCheatActivity(string tag, string activity)
        {
            string key = (tag ?? "") + "/" + activity;
            m_CheatActivity.TryGetValue(key, out int count);
            m_CheatActivity[key] = count + 1;
        }

        public int GetCheatActivity(string tag, string activity)
        {
            m_CheatActivity.TryGetValue((tag ?? "") + "/" + activity, out int count);
            return count;
        }
    }
}

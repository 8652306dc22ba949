using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.TechTree;
using UnityEngine;
using Evlemex.OccupyMars.TechTree;

namespace UltimateSurvival
{
    /// <summary>
    /// Draws and holsters the player's first-person objects. It answers the player's ChangeEquippedItem attempts: the held
    /// object is holstered, and after its disableTime the object made for the new item is drawn (a swap is refused while
    /// one is already waiting, or while the rover door blocks tools). Attack attempts go to the held melee object.
    /// As the player's rock damager it reports the rocks the player mined to the game events.
    /// </summary>
    public class FPManager : PlayerBehaviour, IRockDamager, IPlanter
    {
        public static FPManager Instance { get; private set; }

        [SerializeField] private Camera m_Camera;

        /// <summary>Seconds the current object needs to be put away; set by the object when drawn.</summary>
        public float timeToDisable;
        /// <summary>While true (near the rover door) no item can be equipped.</summary>
        public bool BlockedByRoverDoor;

        private readonly List<FPObject> m_Objects = new List<FPObject>();
        private readonly List<CableSystemFPObject> m_CableSystemFPObjects = new List<CableSystemFPObject>();
        private FPObject m_CurrentObject;
        private Coroutine m_Swap;
        private bool m_InNoneState;

        public List<CableSystemFPObject> CableSystemFPObjects => m_CableSystemFPObjects;
        public FPObject CurrentObject => m_CurrentObject;
        /// <summary>A tool is drawn and its IK is on (ToolIsEquip was called).</summary>
        public bool IsToolEquipped { get; private set; }
        public bool IsWaitingToSwap => m_Swap != null;

        private void Awake()
        {
            Instance = this;
            GetComponentsInChildren(true, m_Objects);
            GetComponentsInChildren(true, m_CableSystemFPObjects);
            foreach (var obj in m_Objects)
                obj.gameObject.SetActive(false);
            if (m_Camera == null)
                m_Camera = GetComponentInChildren<Camera>();
        }

        private void Start()
        {
            Player.ChangeEquippedItem.SetTryer(Try_ChangeEquippedItem);
            Player.AttackOnce.SetTryer(Try_AttackOnce);
            Player.AttackContinuously.SetTryer(Try_AttackContinuously);
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        /// <summary>The held tool, or null when the held object is not a tool.</summary>
        public FPTool GetToolAttributs()
        {
            return m_CurrentObject as FPTool;
        }

        /// <summary>Called by a tool once it is in the hands.</summary>
        public void ToolIsEquip()
        {
            IsToolEquipped = true;
        }

        /// <summary>Forgets the held object (it was put away by its own animation); the equipped item is cleared.</summary>
        public void ClearCurrentTool()
        {
            IsToolEquipped = false;
            m_CurrentObject = null;
            Player.EquippedItem.Set(null);
        }

        /// <summary>Holsters and hides every object at once.</summary>
        public void ClearAllTool()
        {
            if (m_Swap != null)
            {
                StopCoroutine(m_Swap);
                m_Swap = null;
            }
            foreach (var obj in m_Objects)
            {
                if (obj.IsEnabled)
                    obj.On_Holster();
                obj.gameObject.SetActive(false);
            }
            IsToolEquipped = false;
            m_CurrentObject = null;
            Player.EquippedItem.Set(null);
        }

        /// <summary>While in the none state nothing can be equipped.</summary>
        public void EnterNoneState()
        {
            m_InNoneState = true;
            ClearAllTool();
        }

        public void ExitNoneState()
        {
            m_InNoneState = false;
        }

        /// <summary>The cable ran out: the cable object is put away and the item unequipped.</summary>
        public void ResetCableAfterNull()
        {
            if (m_CurrentObject is CableSystemFPObject)
                ClearAllTool();
        }

        private bool Try_ChangeEquippedItem(SavableItem item, bool instantly)
        {
            if (m_InNoneState || BlockedByRoverDoor || m_Swap != null)
                return false;
            if (item == Player.EquippedItem.Get())
                return false;

            FPObject next = null;
            if (item != null)
            {
                next = FindObjectFor(item.Name);
                if (next != null && !next.CheckDrawCondition(item))
                    return false;
            }

            var previous = m_CurrentObject;
            if (previous != null)
                previous.On_Holster();
            IsToolEquipped = false;
            Player.EquippedItem.Set(item);

            float wait = previous != null && !instantly ? timeToDisable : 0f;
            if (wait <= 0f || !gameObject.activeInHierarchy)
                Swap(previous, next, item);
            else
                m_Swap = StartCoroutine(C_Swap(previous, next, item, wait));
            return true;
        }

        private IEnumerator C_Swap(FPObject previous, FPObject next, SavableItem item, float wait)
        {
            yield return new WaitForSeconds(wait);
            m_Swap = null;
            Swap(previous, next, item);
        }

        private void Swap(FPObject previous, FPObject next, SavableItem item)
        {
            if (previous != null)
                previous.gameObject.SetActive(false);
            m_CurrentObject = next;
            if (next != null)
            {
                next.On_Draw(item);
                if (m_CurrentObject == next)
                    next.gameObject.SetActive(true);
            }
        }

        private FPObject FindObjectFor(string itemName)
        {
            foreach (var obj in m_Objects)
                if (obj.ObjectName == itemName)
                    return obj;
            foreach (var obj in m_Objects)
                if (obj.HasAnotherObject(itemName))
                    return obj;
            return null;
        }

        private bool Try_AttackOnce()
        {
            var melee = m_CurrentObject as FPMelee;
            return melee != null && melee.IsEnabled && melee.TryAttackOnce(m_Camera);
        }

        private bool Try_AttackContinuously()
        {
            var melee = m_CurrentObject as FPMelee;
            return melee != null && melee.IsEnabled && melee.TryAttackContinuously(m_Camera);
        }

        // IRockDamager: the player's hits on rocks.

        public void OnDamageAppliedToRock(EntityEventHandler.DamageType damageType)
        {
        }

        public void OnExplosionAppliedToRock()
        {
        }

        public void OnRockMined(BaseRockDestroyer rock, EntityEventHandler.DamageType damageType)
        {
            if (rock == null || GameEvents.Instance == null)
                return;
            GameEvents.Instance.CallOnMineRocks(TreeDestroyRocksRecipe.Tool.Hand.ToString());
            GameEvents.Instance.CallOnMineRocksType(rock.resources.ToString());
        }

        /// <summary>The player who seated a plant by hand; the dome asks nothing more of the player.</summary>
        public void OnPlanted()
        {
        }
    }
}

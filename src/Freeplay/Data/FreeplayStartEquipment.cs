/*
 * A ScriptableObject asset that lists starting equipment in five serialized category lists, along
 * with a translation key and an alternative name string. GetAllEquipments merges the five lists
 * into one new list and drops entries whose stack is zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Freeplay.Data
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Simple Equipment", menuName = "Freeplay/Settings/Start Equipment")]
    public class FreeplayStartEquipment : ScriptableObject
    {
        [SerializeField] List<EquipmentData> tools = new List<EquipmentData>();
        [SerializeField] List<EquipmentData> resources = new List<EquipmentData>();
        [SerializeField] List<EquipmentData> buildableItems = new List<EquipmentData>();
        [SerializeField] List<EquipmentData> building = new List<EquipmentData>();
        [SerializeField] List<EquipmentData> others = new List<EquipmentData>();

        public KeyTranslation translationName;
        public string alternatveName;

        /// <summary>
        /// Builds a fresh list on each call, so adding or removing items on the result leaves the
        /// asset's lists unchanged. Entries keep category order (tools, resources, buildable items,
        /// building, others) and their order within each list. Only a zero stack is dropped, so
        /// negative stacks stay. Example: tools with stacks 2 and 0, plus resources with stack 5,
        /// give two entries.
        /// </summary>
        public List<EquipmentData> GetAllEquipments()
        {
            List<EquipmentData> allEquipment = new List<EquipmentData>();
            List<EquipmentData> toolsFiltred = tools.FindAll(s => s.stack != 0);
            List<EquipmentData> resFiltered = resources.FindAll(s => s.stack != 0);
            List<EquipmentData> builfitemsFiltered = buildableItems.FindAll(s => s.stack != 0);
            List<EquipmentData> buildingFiltered = building.FindAll(s => s.stack != 0);
            List<EquipmentData> otherFiltered = others.FindAll(s => s.stack != 0);

            allEquipment.AddRange(toolsFiltred);
            allEquipment.AddRange(resFiltered);
            allEquipment.AddRange(builfitemsFiltered);
            allEquipment.AddRange(buildingFiltered);
            allEquipment.AddRange(otherFiltered);
            return allEquipment;
        }
    }
}

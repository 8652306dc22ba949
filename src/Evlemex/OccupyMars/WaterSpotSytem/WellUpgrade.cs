/*
 * Sets up a well upgrade's visuals and reports its output to the building info panel. FixPosition
 * resets the model, LOD and explosion to cachedSize, makes negative local Y offsets of those
 * transforms and of the colliders positive, sets the LOD rotation from cachedVector and gives the
 * parent unit scale. setMapDetailedInfo takes the Well on its parent, lets it fill in power info,
 * then checks the tank on this upgrade's side. It shows oxygen or methane production for that tank
 * and hides the water and all magazine fields.
 */
using Evlemex.OccupyMars.Minimap;
using UnityEngine;
using UltimateSurvival.Building;
using UltimateSurvival;

namespace Evlemex.OccupyMars.WaterSpotSytem
{
    public class WellUpgrade : MonoBehaviour
    {
        [SerializeField] private Transform model;

        [SerializeField] private Transform lod;

        [SerializeField] private Transform parent;

        [SerializeField] private Transform explosion;

        /// <summary>
        /// Only the Y of each collider's centre is changed by FixPosition; the box sizes are left
        /// as they are.
        /// </summary>
        [SerializeField] private System.Collections.Generic.List<BoxCollider> colliders = new System.Collections.Generic.List<BoxCollider>();

        /// <summary>
        /// Euler angles in degrees applied only to the LOD's local rotation; the default turns it
        /// 90 degrees about X.
        /// </summary>
        [SerializeField] private Vector3 cachedVector = new Vector3(90, 0f, 0f);
        /// <summary>
        /// Local scale given to the model, LOD and explosion transforms.
        /// </summary>
        [SerializeField] private Vector3 cachedSize = new Vector3(1, 1, 1);

        public void FixPosition()
        {

            model.localScale = cachedSize;
            lod.localScale = cachedSize;
            explosion.localScale = cachedSize;
            foreach (var c in this.colliders)
            {
                // Mirrors the centre's Y to positive, so a centre at y = -1.2 becomes 1.2 while X
                // and Z stay the same. A positive Y is left unchanged.
                c.center = new Vector3(c.center.x, UnityEngine.Mathf.Abs(c.center.y), c.center.z);
            }

            model.transform.localPosition = new Vector3(model.transform.localPosition.x,
                Mathf.Abs(model.transform.localPosition.y), model.transform.localPosition.z);
            lod.transform.localPosition = new Vector3(lod.transform.localPosition.x, Mathf.Abs(lod.transform.localPosition.y),
                lod.transform.localPosition.z);
            // Only the LOD's rotation is reset; the model and explosion keep their current local
            // rotation.
            Quaternion rotation = Quaternion.Euler(cachedVector);
            lod.transform.localRotation = rotation;
            explosion.transform.localPosition = new Vector3(explosion.transform.localPosition.x,
                Mathf.Abs(explosion.transform.localPosition.y), explosion.transform.localPosition.z);
            // Reset after the children so their scales of cachedSize are applied under a parent
            // scale of one.
            parent.transform.localScale = Vector3.one;
        }

        public void setMapDetailedInfo(PieceVitals vitals, BasePanel basePanel)
        {
            // The upgrade must sit directly under a Well. GetComponent yields null otherwise, and
            // the next call would then throw.
            var well = transform.parent.GetComponent<Well>();
            well.setMapDetailedInfoPower(vitals, basePanel);
            // An upgrade never shows the water production field.
            basePanel.BuildingInfoPanel.SetValueWaterText(false, "");
            // A reference comparison. Any upgrade that is not the well's left one is handled as
            // the right one.
            if (well.leftUpgradeObj == this)
            {
                // The tank type is found by an exact match on its BuildingPiece Name. Any other
                // name, or no tank at all, hides both the oxygen and methane fields.
                if (well.leftTankObj != null)
                    if (well.leftTankObj.GetComponent<BuildingPiece>().Name == "OxygenTankWell")
                    {
                        // Production is scaled by 6 with one decimal; for example,
                        // lastProductionOxygen 0.25 shows as "1.5".
                        basePanel.BuildingInfoPanel.SetValueOxygenText(true,
                            (well.lastProductionOxygen * 6).ToString("F1"));
                        basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");
                    }
                    else if (well.leftTankObj.GetComponent<BuildingPiece>().Name == "MethaneTankWell")
                    {
                        basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
                        basePanel.BuildingInfoPanel.SetValueMethaneText(true,
                            (well.lastProductionMethane * 6).ToString("F1"));
                    }
                    else
                    {
                        basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
                        basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");
                    }
                else
                {
                    basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
                    basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");
                }
            }
            else
            {
                // Mirrors the left branch but uses rightTankObj, with the same name checks and the
                // same scaling by 6.
                if (well.rightTankObj != null)
                    if (well.rightTankObj.GetComponent<BuildingPiece>().Name == "OxygenTankWell")
                    {
                        basePanel.BuildingInfoPanel.SetValueOxygenText(true,
                            (well.lastProductionOxygen * 6).ToString("F1"));
                        basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");
                    }
                    else if (well.rightTankObj.GetComponent<BuildingPiece>().Name == "MethaneTankWell")
                    {
                        basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
                        basePanel.BuildingInfoPanel.SetValueMethaneText(true,
                            (well.lastProductionMethane * 6).ToString("F1"));
                    }
                    else
                    {
                        basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
                        basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");
                    }
                else
                {
                    basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
                    basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");
                }
            }

            // All four magazine fields are hidden on both sides, whatever tank is attached.
            basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineWaterText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazinePowerText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
        }
    }
}

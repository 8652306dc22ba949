/*
 * One hull leak point that its HullDamageController opens and closes. Init caches the box
 * collider, the child mesh renderers and their materials, then hides the leak. ActivateDamage
 * detaches the leak, fades it in through the "_Progress" shader value and looks for a nearby
 * BuildingPanel. The caller drives repair by calling ProcessRepair each frame; once targetHp is
 * reached, the controller calls FadeOutDamage, which puts the leak back under its Init parent.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils;
using Evlemex.OccupyMars.Utils.Keys;

namespace Buildings.Damage
{
    public class HullDamage : MonoBehaviour
    {
        public float targetHp = 100f;
        /// <summary>
        /// Repair rate in hp per second; with targetHp 100 a leak needs 100 / 450, about 0.22 s of
        /// ProcessRepair calls.
        /// </summary>
        private float changeValue = 10f * 45f;
        private HullDamageController controller;
        private List<MeshRenderer> currentMeshRenders;
        private List<Material> currentMaterials;
        private BoxCollider currentCollider;
        private Transform startParent;
        public ParticleSystem particles;
        public float currentHp;
        public bool isBroken;

        private BuildingPanel touchingPanel;
        public BuildingPanel TouchingPanel => touchingPanel;

        public void Init(HullDamageController controller)
        {
            this.controller = controller;

            currentCollider = GetComponent<BoxCollider>();

            currentMeshRenders = new List<MeshRenderer>();
            currentMaterials = new List<Material>();
            GetComponentsInChildren(currentMeshRenders);

            startParent = transform.parent;
            foreach (var mr in currentMeshRenders)
            {
                // Reading renderer.material gives each renderer its own material instance, so
                // fading one leak leaves the shared material asset unchanged.
                currentMaterials.Add(mr.material);
            }

            InstantHideDamage();
            particles.Stop();

            currentHp = 0;
        }

        public void ActivateDamage()
        {
            currentHp = 0;
            isBroken = true;
            currentCollider.enabled = true;

            // Detached so the leak keeps its world pose apart from startParent until
            // ForceDeactivate restores the parent.
            transform.parent = null;

            foreach (var mr in currentMeshRenders)
            {
                mr.enabled = true;
            }

            gameObject.AddComponent<SimpleFade>().Init(1, currentMaterials, false, "_Progress");

            particles.Play();

            //Check for panel
            Collider[] colliders = Physics.OverlapSphere(transform.position, .5f);
            // Only the first collider with a BuildingPanel among its parents is recorded.
            // touchingPanel is never cleared here, so a leak with no panel nearby keeps a panel
            // found on an earlier activation.
            foreach (var col in colliders)
            {
                Debug.Log("collider that was hit: " + col.name);
                if (col.GetComponentInParent<BuildingPanel>() != null)
                {
                    Debug.Log("added to touching panel");
                    touchingPanel = col.GetComponentInParent<BuildingPanel>();
                    break;
                }
            }
        }

        public void FadeOutDamage()
        {
            ForceDeactivate();

            gameObject.AddComponent<SimpleFade>().Init(Values.BuldingDamageValues.HULL_DAMAGE_FADEOUT_DURATION, currentMaterials, true, "_Progress");
        }

        public void InstantHideDamage()
        {
            ForceDeactivate();

            foreach (var mat in currentMaterials)
            {
                mat.SetFloat("_Progress", 0);
            }
        }

        public void ForceDeactivate()
        {
            isBroken = false;
            currentCollider.enabled = false;
            transform.parent = startParent;
            particles.Stop();
        }

        public void ProcessRepair()
        {
            currentHp += changeValue * Time.deltaTime;
            // The callback runs on any call where the total has reached targetHp; currentHp goes
            // back to 0 only in Init and ActivateDamage.
            if (currentHp >= targetHp)
            {
                controller.OnDamageRepaired(this);
            }
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.DrawWireSphere(this.transform.position, .5f);
        }
    }
}

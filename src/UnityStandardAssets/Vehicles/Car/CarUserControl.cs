/*
 * An obsolete driver that reads input each physics step for a CarController. It does nothing
 * unless the board is installed and not broken. Otherwise it manages the charge level, toggles the
 * lights through a coroutine, starts the jet while jet input is held and stops it on release, then
 * feeds either fixed auto values or Rewired axes into Move. Toggling the lights also rewrites the
 * emission of the second and third materials on every renderer under the first child.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

namespace UnityStandardAssets.Vehicles.Car
{
    [RequireComponent(typeof (CarController))]
    [Obsolete("Not used any more")]
    public class CarUserControl : MonoBehaviour
    {
        /// <summary>
        /// Debounce flag; it stays false for 0.2 seconds after a toggle, so a repeated press in
        /// that window starts a coroutine that does nothing.
        /// </summary>
        private bool stoper = true;
        public bool hasTrailer = false;
        public bool Auto;
        public bool Stop;
        /// <summary>
        /// Static buffer shared by all instances; it is cleared before each GetMaterials fills it.
        /// </summary>
        static List<Material> lodMaterials = new List<Material>();
        [HideInInspector]
        public CarController m_Car;
        public bool lightsTurnedOn;
        public GameObject renderParent;
        private void Awake()
        {
            m_Car = GetComponent<CarController>();
            lightsTurnedOn = false;
            // The extra cases are mounted once, in Awake, when the case upgrade is set.
            if (m_Car.caseUpgraded)
            {
                m_Car.MountExtraCases();
            }


        }

        private void FixedUpdate()
        {
            // No charge handling, lights or driving happen without an installed, working board.
            if (!m_Car.boardController.isInstalled || m_Car.boardController.isBroken)
                return;
            m_Car.ManageChargeLevel();
            if (GameControllerSecond.RewiredInput.inputVarQuad.lightsDown)
            {
                StartCoroutine(ChangeLight());
            }
            // The jet starts only when it is not overheated and the car can drive; ActivateJet
            // ignores the call if it is already running.
            if (GameControllerSecond.RewiredInput.inputVarQuad.jet.Get() && !m_Car.jetController.isOverheaten && m_Car.CanDrive())
            {
                m_Car.jetController.ActivateJet();
            }
            // Release edge: jet input is off now but was on at the previous read.
            if (!GameControllerSecond.RewiredInput.inputVarQuad.jet.Get() && GameControllerSecond.RewiredInput.inputVarQuad.jet.GetLastValue())
            {
                m_Car.jetController.DeactivateJet();
            }
            // Auto mode ignores stick input and passes fixed Move arguments, one set for when Stop
            // is false and another for when it is true.
            if (Auto)
            {
                if (!Stop)
                {
                    m_Car.Move(0f, 1f, 1f, 0f);
                    return;
                }
                else
                {
                    m_Car.Move(0f, 0f, 0f, 1f);
                    return;
                }
            }
            float h = GameControllerSecond.RewiredInput.inputVarQuad.moveHorizontal;
            float v = GameControllerSecond.RewiredInput.inputVarQuad.moveVertical;
            float handbrake = GameControllerSecond.RewiredInput.inputVarQuad.handbrake;
            m_Car.Move(h, v, v, handbrake);
        }

        IEnumerator ChangeLight()
        {
            if (stoper)
            {
                Renderer[] rendererArray = transform.GetChild(0).GetComponentsInChildren<Renderer>();
                stoper = false;
                lightsTurnedOn = !lightsTurnedOn;
                m_Car.SetLights(lightsTurnedOn);
                foreach (Renderer renderer in rendererArray)
                {
                    lodMaterials.Clear();
                    renderer.GetMaterials(lodMaterials);
                    // Renderers with fewer than three materials are skipped, because indexes 1 and
                    // 2 are written.
                    if (lodMaterials.Count > 2)
                    {
                        lodMaterials[1].EnableKeyword("_EMISSION");
                        lodMaterials[2].EnableKeyword("_EMISSION");
                        if (lightsTurnedOn)
                        {
                            // Lights on sets emission to 90 and 34; lights off sets both to 0.1.
                            lodMaterials[1].SetFloat("_Emission", 90f);
                            lodMaterials[2].SetFloat("_Emission", 34f);
                        }
                        else
                        {
                            lodMaterials[1].SetFloat("_Emission", 0.1f);
                            lodMaterials[2].SetFloat("_Emission", 0.1f);
                        }
                    }
                }
                yield return new WaitForSeconds(0.2f);
                stoper = true;
            }
            yield return null;
        }
    }
}

/*
 * Gives a built living room one of its interior layouts and materials. When BuildStepByStep
 * reports completion, it either reloads the pair saved in ES2 for this building piece ID or picks
 * a random pair and saves it. It then enables the chosen interior and raises ChangeColor so child
 * listeners can apply the material and variant. It also updates the tutorial capsule counter on
 * build and on destroy.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

namespace Evlemex.OccupyMars
{
    public class LivingRoom : MonoBehaviour
    {
        public delegate void onLivingRoomEvent();
        
        public Material currentMaterial;
        public List<Material> _materialList = new List<Material>();
        /// <summary>
        /// When false, build completion does nothing, including the tutorial counter.
        /// </summary>
        public bool wariantRandom = true;
        public onLivingRoomEvent ChangeColor;
        public roomVariant _currentVariant;
        
        [SerializeField] protected List<GameObject> interiorVariantGameObject = new List<GameObject>();
        [SerializeField] protected InteriorsToChange interiorsToChange;

        private void Awake()
        {
            // Without a BuildStepByStep component, nothing ever picks a variant.
            if (GetComponent<BuildStepByStep>())
            {
                GetComponent<BuildStepByStep>().OnBuildComplete += BuildComplete;
            }
        }

        private void BuildComplete()
        {
            if (wariantRandom)
            {
                BuildingPiece buildingPiece = GetComponent<BuildingPiece>();
                if (ES2.Exists("BuildingSpecificData?tag=LivingRoom" + buildingPiece.ID.ToString()))
                {
                    List<int> wariant = new List<int>();
                    // Saved list: [0] is the interior index and [1] the material index; e.g. {2,
                    // 1} enables the third interior and the second material, with variant
                    // (roomVariant)1.
                    wariant = ES2.LoadList<int>("BuildingSpecificData?tag=LivingRoom" + buildingPiece.ID.ToString());
                    interiorVariantGameObject[wariant[0]].SetActive(true);
                    if (interiorsToChange != null)
                    {
                        interiorsToChange.ObjectsToChange.Add(interiorVariantGameObject[wariant[0]]);
                    }
                    currentMaterial = _materialList[wariant[1]];
                    // The material index doubles as the roomVariant, so _materialList order must
                    // follow the enum order.
                    _currentVariant = (roomVariant)wariant[1];
                    if (ChangeColor != null)
                    {
                        ChangeColor();
                    }
                }
                else
                {
                    // Integer Random.Range excludes the upper bound and gives 0, 1 or 2, so at
                    // least three interior objects are needed.
                    int variant = Random.Range(0,3);
                    interiorVariantGameObject[variant].SetActive(true);
                    if (interiorsToChange != null)
                    {
                        interiorsToChange.ObjectsToChange.Add(interiorVariantGameObject[variant]);
                    }

                    int material = Random.Range(0, _materialList.Count);

                    currentMaterial = _materialList[material];
                    _currentVariant = (roomVariant)material;

                    if (ChangeColor != null)
                    {
                        ChangeColor();
                    }

                    // Saved on the first build, so later loads reproduce the same room.
                    ES2.Save(new List<int>()
                    {
                        variant,
                        material
                    },"BuildingSpecificData?tag=LivingRoom" + buildingPiece.ID.ToString());
                }

                TutorialController.Instance.incrementNpcCapsuleCounter(GetComponent<PieceParameters>());
            }
        }

        private void OnDestroy()
        {
            // Counts down only for a piece that reached the Builded state.
            if (GetComponent<BuildingPiece>().State == PieceState.Builded)
            {
                TutorialController.Instance.decrementNpcCapsuleCounter(GetComponent<PieceParameters>());
            }
        }
    }
}

/*
 * Shows what a build or tool step needs in one of two lists: an ordinary list of item rows
 * (building pieces or a magazine carousel) and a building list of required resources with a
 * progress slider. Each SetInfo overload first unpins the BuildingPin set by Init and switches
 * which list is visible. It then resizes that list, grows or trims its pooled rows from a
 * template, and fills them. Hide leaves a pinned panel open unless forced. The color helpers tint
 * rows, and at most one coroutine at a time blinks a building row in the error color.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;



namespace Evlemex.OccupyMars.BuildingsUI {
	public class BuildingRequiredPanel : MonoBehaviour {

		public Transform BuildingParentPlace;
		public Transform OrdinaryParentPlace;
		public Transform ProgresSlider;
		public AudioClip[] BuildingClips;
		public GameObject OrdinaryScrollView;
		public GameObject BuildingScrollView;
		[SerializeField]
		private GridLayoutGroup OrdinaryGridLayout;
		[SerializeField]
		private GridLayoutGroup BuildingGridLayout;
		[SerializeField]
		private GameObject _rowTemplate;
		[SerializeField]
		private GameObject _ordinaryRowTemplate;
		[SerializeField]
		private AudioSource _audioSource;

		[SerializeField]
		private List<OrdinaryRequiredPanelRow> ordinaryRows = new List<OrdinaryRequiredPanelRow> ();
		[SerializeField]
		private List<BuildingRequiredPanelRow> buildingRows = new List<BuildingRequiredPanelRow> ();

		[SerializeField]
		private Color baseColor;
		[SerializeField]
		private Color completedColor;
		[SerializeField]
		private Color errorColor;
		[SerializeField]
		private Color selectedColor;


		[SerializeField]
		private GameObject arrow1;
		[SerializeField]
		private GameObject arrow2;

		[SerializeField]
		private TextMeshProUGUI buildingName;
		[SerializeField]
		private RectTransform pinnedPanelTransform;
		[SerializeField]
		private GameObject buildingTemplate;
		/// <summary>
		/// Carousel size, and a floor for trimming the piece list; the magazine code addresses rows
		/// 0 to 4 and the centre row 2 directly, so it must be at least 5.
		/// </summary>
		public int maxMagazineAmount = 5;

		/// <summary>
		/// Null until Init runs; every method that touches it checks for null first, so the panel
		/// also works without a pin.
		/// </summary>
		private BuildingPin pin;
		[SerializeField] private CanvasGroup canvasGroup;

		public CanvasGroup CanvasGroup => canvasGroup;

		public void Init(BuildingPin pin) {
			this.pin = pin;
		}

		/// <summary>
		/// Makes the name label the first child of the building list and adds one row's height
		/// (cell height plus spacing) to the pinned panel on each call. It also marks the rows
		/// unused and stops any blink; withoutReset keeps the current row colors.
		/// </summary>
		public void AttachBuildingName(string building,bool withoutReset = false) {
			if (!withoutReset)
				this.ResetLightUpBuildings();
			buildingName.text = building;
			buildingName.transform.SetParent(BuildingParentPlace.transform);
			buildingName.transform.SetSiblingIndex(0);
			buildingName.gameObject.SetActive(true);
            pinnedPanelTransform.sizeDelta = new Vector2(pinnedPanelTransform.sizeDelta.x,pinnedPanelTransform.sizeDelta.y + (BuildingGridLayout.cellSize.y+BuildingGridLayout.spacing.y));
            foreach (var row in buildingRows) {
				row.SetActiveUsed (false);
			}
            StopBlinkingCor();
        }

		/// <summary>
		/// Hides the label and parents it back under this panel, then marks the building rows used
		/// again.
		/// </summary>
		public void DetachBuildingName(bool withoutReset = false) {
			buildingName.gameObject.SetActive(false);
			buildingName.transform.SetParent(this.transform);
			if (!withoutReset)
				this.ResetLightUpBuildings();
			foreach (var row in buildingRows) {
				row.SetActiveUsed (true);
			}
		}


		/// <summary>
		/// A pinned panel stays open unless forceHide is set, and forceHide also unpins. The
		/// building list stays visible while the pin still holds a last pinned object, and in that
		/// case the pin refreshes its resources at the end.
		/// </summary>
		public void Hide(bool forceHide = false) {

			if (pin != null) {
				if (pin.Pinned && !forceHide)
					return;
				if (forceHide)
					pin.UnPinResources (true);
			}
				

			
			buildingTemplate.SetActive (false);
			arrow1.SetActive (false);
			arrow2.SetActive (false);
			if (OrdinaryScrollView.activeSelf) {
				OrdinaryScrollView.SetActive (false);
				this.ResetLightUp ();
			}
			if ((pin == null || pin.LastPinnedObject == null) || forceHide)
				if (BuildingScrollView.activeSelf) {
					BuildingScrollView.SetActive (false);
					this.ResetLightUpBuildings ();
				}
			foreach (var row in ordinaryRows) {
				if (row.IsElementsActive ())
					row.SetActiveElements (true);
			}
			foreach (var row in buildingRows) {
				if (row.IsElementsActive ())
					row.SetActiveElements (true);
			}
			if (pin != null && !forceHide && pin.LastPinnedObject != null) {
				pin.UpdateResources ();
			}
		}

		public bool IsMagazineToolUse { set; get; }

		public Color BaseColor => baseColor;

		public Color CompletedColor => completedColor;

		public Color ErrorColor => errorColor;

		public void ResetLightUp() {
			foreach (var row in ordinaryRows) {
				row.SetInstantColorAll (baseColor);
			}
		}

		/// <summary>
		/// Passes the same without array to every row's SetInstantColorAllWithout; null is
		/// accepted.
		/// </summary>
		public void ResetLightUpBuildings(string[] without = null) {
			foreach (var row in buildingRows) {
				row.SetInstantColorAllWithout (baseColor,without);
			}
		}

		/// <summary>
		/// After the optional reset, an id at or past the row count, or a null row, is ignored.
		/// </summary>
		public void LightUpRequested(int id, Color color, float duration = 1.0f, bool withoutReset = false) {
			if (!withoutReset)
				this.ResetLightUp ();
			if (ordinaryRows.Count <= id || ordinaryRows[id]==null)
				return ;
				ordinaryRows [id].DoColorAll (color, duration);
			
		}
        public void LightUpRequestedBuilding(int id, Color color, float duration = 1.0f, bool withoutReset = false,string[] without = null)
        {
            if (!withoutReset)
                this.ResetLightUpBuildings(without);
			if (buildingRows.Count <= id || buildingRows[id] == null)
				return ;
            buildingRows[id].DoColorAllWithout(color, duration, without);

        }

        public void LightUpAll(Color color) {
			ResetLightUp ();
			foreach (var row in ordinaryRows) {
				row.DoColorAll (color, 1.0f);
			}
		}

		/// <summary>
		/// Clears the handle after stopping so that CheckBuildingCor reports false and a new blink
		/// can start.
		/// </summary>
		public void StopBlinkingCor() { 
			if (blinkingCor != null)
            {
                StopCoroutine(blinkingCor);
				blinkingCor = null;
			}
		}

		public bool CheckBuildingCor() {
			return (blinkingCor != null);
		}

		/// <summary>
		/// Ignored while a blink is running, so repeated calls don't stack coroutines.
		/// </summary>
		public void LightUpRequestedForWhile(int id) {
			if (blinkingCor != null)
				return;
			blinkingCor = StartCoroutine (BlinkingEnumerator (id));

		}

		private Coroutine blinkingCor = null;
			/// <summary>
			/// Fades row id to the error color over 1 s and then back to the base color over 1.2 s,
			/// waiting for each fade, with the Available part excluded both times. It clears
			/// blinkingCor itself when it finishes.
			/// </summary>
			private IEnumerator BlinkingEnumerator(int id) {
			buildingRows[id].DoColorAllWithout(errorColor,1,new string[]{ "Available" });
				yield return buildingRows [id].WaitForCompletionName ();
			buildingRows[id].DoColorAllWithout(baseColor, 1.2f, new string[] { "Available" });
			yield return buildingRows[id].WaitForCompletionName();
                blinkingCor = null;
			yield break;
		}

		[SerializeField]
		private GameObject tutorialRow;
		private GameObject tutorialRowInstance;

		/// <summary>
		/// Instantiate keeps the world position, so the local scale, rotation and position are
		/// copied from the template afterwards.
		/// </summary>
		public void CreateTutorialRow() {
			OrdinaryScrollView.SetActive (true);
			ProgresSlider.gameObject.SetActive (false);
			GameObject row = Instantiate (tutorialRow, OrdinaryParentPlace, true);
			tutorialRowInstance = row;
			row.transform.localScale = Vector3.one;
			row.transform.localRotation = tutorialRow.transform.localRotation;
			row.transform.localPosition = tutorialRow.transform.localPosition;
		}

		public void DestroyTutorialRow() {
			OrdinaryScrollView.SetActive(false);
			// Destroys the tutorial row created by CreateTutorialRow.
			Destroy (tutorialRowInstance);
		}

		/// <summary>
		/// Lists building pieces in the ordinary view, looking up each item by the piece's object
		/// name for its icon and translated name; the third text stays empty. Height example: 3
		/// pieces, cell 100, spacing 10 gives (3+1)*110+130 = 570.
		/// </summary>
		public void SetInfo(List<BuildingPiece> panelsInfo) {
			if (pin != null && pin.Pinned) {
				pin.UnPinResources (false);
			}
            OrdinaryScrollView.SetActive (true);
			BuildingScrollView.SetActive (false);
			ProgresSlider.gameObject.SetActive (false);
			OrdinaryScrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(OrdinaryScrollView.GetComponent<RectTransform>().sizeDelta.x, ((panelsInfo.Count + 1) * (BuildingGridLayout.cellSize.y + BuildingGridLayout.spacing.y)) + 130);
			for (int i =0;i<panelsInfo.Count;i++) {
				// Adds at most one row per pass while short, so after the loop there are at least
				// panelsInfo.Count rows.
				if (ordinaryRows.Count < panelsInfo.Count) {
					GameObject row = Instantiate (_ordinaryRowTemplate, OrdinaryParentPlace, true);
					row.transform.localScale = Vector3.one;
					row.transform.localRotation = _ordinaryRowTemplate.transform.localRotation;
					row.transform.localPosition = _ordinaryRowTemplate.transform.localPosition;
					ordinaryRows.Add (row.GetComponent<OrdinaryRequiredPanelRow> ());
				}
			}
			// Surplus rows are trimmed down to the larger of maxMagazineAmount and panelsInfo.Count.
			if (ordinaryRows.Count > panelsInfo.Count) {
				// Example: 8 rows, 3 pieces and maxMagazineAmount 5 destroy rows 7, 6 and 5,
				// leaving 5; rows 3 and 4 remain but are not filled below.
				for (int i = ordinaryRows.Count - 1; i >= Math.Max (maxMagazineAmount, panelsInfo.Count); i--) {
					Destroy (ordinaryRows [i].gameObject);
					ordinaryRows.RemoveAt (i);
				}
			}
			arrow1.SetActive (true);
			arrow2.SetActive (true);
			ItemDatabase database = InventoryController.Instance.Database;
			for (int i=0;i<panelsInfo.Count;i++) {
				ItemData item;
				database.FindItemByPrefabName (panelsInfo [i].gameObject.name,out item);
                ordinaryRows [i].SetActiveElements(true);
				ordinaryRows [i].SetInfo (item.Icon, Language.Get (item.TranslationName), "");
            }

			
		}

		/// <summary>
		/// The current row snaps to baseColor and the next fades to lightUpColor; the overload
		/// without baseColor uses the panel's own.
		/// </summary>
		public void MoveLightUp(int currentId,int nextId, Color baseColor,Color lightUpColor,float duration = 1.0f) {
			ordinaryRows [currentId]?.SetInstantColorAll (baseColor);
			ordinaryRows [nextId]?.DoColorAll (lightUpColor,duration);
		}

		public void MoveLightUp(int currentId,int nextId,Color lightUpColor,float duration = 1.0f) {
			ordinaryRows [currentId]?.SetInstantColorAll (baseColor);
			ordinaryRows [nextId]?.DoColorAll (lightUpColor,duration);
		}

        /// <summary>
        /// Shows a carousel of maxMagazineAmount rows, with the magazine at currentIndex in row 2
        /// (tinted selectedColor) and its neighbours wrapped around the list.
        /// </summary>
        public void SetInfo(List<MagazineInfo> magazineInfos, int currentIndex) {
			if (pin != null && pin.Pinned) {
				pin.UnPinResources (false);
			}
            BuildingScrollView.SetActive(false);
			OrdinaryScrollView.SetActive (true);
			ProgresSlider.gameObject.SetActive (false);
			OrdinaryScrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(OrdinaryScrollView.GetComponent<RectTransform>().sizeDelta.x, (maxMagazineAmount * (OrdinaryGridLayout.cellSize.y + OrdinaryGridLayout.spacing.y)) + 130);

			CreatMagazineRows ();
			EnableRequiredMagazineRows (magazineInfos.Count);


            arrow1.SetActive(true);
            arrow2.SetActive(true);
			ordinaryRows[2]?.SetInstantColorAll (selectedColor);
            for (int i = 0; i < maxMagazineAmount; i++) {
				// Offsets run from -2 to +2 and wrap once. With 4 magazines and currentIndex 0,
				// rows 0 to 4 map to 2, 3, 0, 1, 2; row 0 is inactive for 4 entries, so only rows
				// 1 to 4 are filled.
				int toUse = i + currentIndex - 2;
				if (toUse < 0)
					toUse += magazineInfos.Count;
				if (toUse >= magazineInfos.Count)
					toUse -= magazineInfos.Count;
				// Given a currentIndex within range, the single wrap yields valid indices, because
				// EnableRequiredMagazineRows activates only rows whose offset fits the count.
				if (ordinaryRows [i].IsElementsActive ())
		            ordinaryRows [i].SetInfo (magazineInfos [toUse].Icon, magazineInfos[toUse].Name, magazineInfos[toUse].CurrAmount.ToString() + "/" + magazineInfos[toUse].RequiredAmount.ToString());
	        }
        }

		/// <summary>
		/// Leaves exactly maxMagazineAmount rows, creating them from the template or destroying
		/// them from the end.
		/// </summary>
		private void CreatMagazineRows() {
			for (int i = 0; i< maxMagazineAmount; i++) {
				if (ordinaryRows.Count < maxMagazineAmount) {
					GameObject row = Instantiate (_ordinaryRowTemplate, OrdinaryParentPlace, true);
					row.transform.localScale = Vector3.one;
					row.transform.localRotation = _ordinaryRowTemplate.transform.localRotation;
					row.transform.localPosition = _ordinaryRowTemplate.transform.localPosition;
					ordinaryRows.Add (row.GetComponent<OrdinaryRequiredPanelRow> ());
				}
			}
			if (ordinaryRows.Count > maxMagazineAmount) {
				for (int i = ordinaryRows.Count - 1; i >= maxMagazineAmount; i--) {
					Destroy (ordinaryRows [i].gameObject);
					ordinaryRows.RemoveAt (i);
				}
			}
		}

		/// <summary>
		/// Turns every carousel row off, then back on from the centre outward in the order 2, 3, 1,
		/// 4, 0, one row per magazine up to five.
		/// </summary>
		private void EnableRequiredMagazineRows(int magazineInfosCount) {
			for (int i = 0; i < maxMagazineAmount; i++) {
				if (ordinaryRows [i].IsElementsActive ())
					ordinaryRows [i].SetActiveElements (false);
			}
			if (magazineInfosCount>=1)
				ordinaryRows [2].SetActiveElements (true);
			if (magazineInfosCount>=2)
				ordinaryRows[3].SetActiveElements (true);
			if (magazineInfosCount>=3)
				ordinaryRows[1].SetActiveElements (true);
			if (magazineInfosCount>=4)
				ordinaryRows[4].SetActiveElements (true);
			if (magazineInfosCount>=5)
				ordinaryRows[0].SetActiveElements (true);

		}


		/// <summary>
		/// Fills the building list from prepared states and scales the progress slider on Y by
		/// Progres. Rows are created before filling and the surplus is destroyed afterwards, so
		/// buildingRows ends with exactly MSG.Length rows.
		/// </summary>
		public void SetInfo(BuildingInfoState[] MSG,float Progres) {
			if (pin != null && pin.Pinned) {
				pin.UnPinResources (false);
			}
            OrdinaryScrollView.SetActive(false);
			BuildingScrollView.SetActive (true);
			ProgresSlider.gameObject.SetActive (true);
			ProgresSlider.localScale = new Vector3 (1, Progres, 1);
			BuildingScrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(BuildingScrollView.GetComponent<RectTransform>().sizeDelta.x, ((MSG.Length+1) * (BuildingGridLayout.cellSize.y + BuildingGridLayout.spacing.y)) + 130);
			buildingTemplate.SetActive (true);
			CheckAndCreateBuildingRow (MSG.Length);
			for (int i = 0; i < MSG.Length; i++) {
				buildingRows [i].SetActiveElements (true);
				// The last text is the counted current amount, or "0" when the state does not use
				// inventory items.
				buildingRows [i].SetInfo (MSG [i].Icon, MSG [i]._Name, MSG [i].RequiredAmount.ToString (), MSG[i].InInventory.ToString(),
					MSG[i].ShouldUseInventoryItems ? MSG [i].currAmmount.ToString () : "0");
			}
			CheckAndDestroyBuildingRow (MSG.Length);
		}

		/// <summary>
		/// Builds the states, then replaces each current amount with the item's count by name in
		/// the main inventory plus the hotbar.
		/// </summary>
		public void SetInfo(RequiredItem[] reqItems,float Progres) {

			BuildingInfoState[] MSG = new BuildingInfoState[reqItems.Length];
			ItemDatabase database = InventoryController.Instance.Database;
			for (int i = 0; i < reqItems.Length; i++) {
				setInfoReqItemsSub (MSG, database, reqItems, i);
                MSG[i].currAmmount = UltimateSurvival.InventoryController.Instance.mainInventory.GetItemCount(reqItems[i].Name) + GameControllerSecond.hotbar.m_HotbarContainer.GetItemCount(reqItems[i].Name);
			}

			SetInfo (MSG, Progres);
			
		}

		/// <summary>
		/// Same as the RequiredItem overload, but sets every current amount to 1 instead of
		/// counting the inventory.
		/// </summary>
		public void SetInfoFromBuildedPanel(RequiredItem[] reqItems,float Progres) {
			
			BuildingInfoState[] MSG = new BuildingInfoState[reqItems.Length];
			ItemDatabase database = InventoryController.Instance.Database;
			for (int i = 0; i < reqItems.Length; i++) {
				setInfoReqItemsSub (MSG, database, reqItems, i);
				MSG [i].currAmmount = 1;
			}

			SetInfo (MSG, Progres);

		}

		/// <summary>
		/// Icon and required amount come from the database item found by name. If the translation
		/// lookup throws, the name falls back to fixed text plus the item name, then to fixed text
		/// alone. InInventory sums the count by Id over the containers of the inventory hotbar.
		/// </summary>
		private void setInfoReqItemsSub(BuildingInfoState[] MSG, ItemDatabase database, RequiredItem[] reqItems, int i) {
			MSG [i] = new BuildingInfoState ();
			ItemData item;
			database.FindItemByName (reqItems [i].Name, out item);
			BuildingRequiredComponents components = new BuildingRequiredComponents (
				                                        item,
				                                        reqItems [i].Amount);
			try{
				MSG[i]._Name = Language.Get (components.m_Components.TranslationName);
			}catch {
				try{
					MSG[i]._Name = "Brak Klucza tłumaczeń" + components.m_Components.Name;
				}catch {
					MSG[i]._Name = "Brak Klucza ItemSettingd";
				}
			}

			MSG [i].Icon = components.m_Components.Icon;
			MSG [i].RequiredAmount = components.m_ComonentsAmmount;
			int ammount = 0;
			foreach (var itemContainer in InventoryController.Instance.ItemContainers(InventoryController.Instance.InventoryHotbar)) {
				ammount += itemContainer.GetItemCount (components.m_Components.Id);
			}
			MSG [i].InInventory = ammount;
			MSG [i].ShouldUseInventoryItems = true;
		}

		/// <summary>
		/// _index must be a valid index into BuildingClips.
		/// </summary>
		public void PlayAudioClips(int _index)
		{
			SoundManager.Instance.PlayClip (_audioSource, BuildingClips [_index]);
		}

		/// <summary>
		/// Creates rows only from the current count up to howMany; with enough rows already it does
		/// nothing.
		/// </summary>
		protected void CheckAndCreateBuildingRow(int howMany) {
			for (int i = buildingRows.Count; i < howMany; i++) {
				GameObject row = Instantiate (_rowTemplate);
				row.transform.SetParent (BuildingParentPlace);
				row.transform.localScale = Vector3.one;
				row.transform.localRotation = _rowTemplate.transform.localRotation;
				row.transform.localPosition = _rowTemplate.transform.localPosition;
				buildingRows.Add (row.GetComponent<BuildingRequiredPanelRow> ());

			}
		}

		/// <summary>
		/// Destroys rows from the end until howMany remain; a larger howMany does nothing.
		/// </summary>
		protected void CheckAndDestroyBuildingRow(int howMany) {
			for(int i = buildingRows.Count-1;i>=howMany;i--){
				Destroy (buildingRows [i].gameObject);
				buildingRows.RemoveAt (i);
			}
		}

    }
}

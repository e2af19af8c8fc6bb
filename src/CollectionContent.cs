/*
 * Fills one collection grid cell from nCode, strName and Cell, and routes taps to the shared
 * CollectionPopup. Init loads the icon_ sprite, hides the content when the item state is 0, and
 * adds a pet level badge or a weapon/cloth upgrade badge. OnBtnSelect chooses between the detail
 * view, multi-select for selling or sorting, and picking the second item of an upgrade. It keeps
 * the select marker in step with the popup's fields.
 */
using UnityEngine;
using UnityEngine.UI;

using static UserInventory;
using static PetDB;

public class CollectionContent : MonoBehaviour {
		
	public GameObject cotent;
	
	/// <summary>
	/// -1 marks an empty cell: no icon is loaded and taps are ignored.
	/// </summary>
	public int nCode = -1;
	public string strName = "";
	public int nType;

	public Inventory.InventoryCell Cell;
	// Use this for initialization
	void Start () {
		Init ();
		
	}
	
	public void Init()
	{
		if (nCode != -1) {
			Image imgC = cotent.GetComponent<Image> ();
			var s = ShopPopup.instance.itemicons.Find (idx => idx.name.Equals (string.Format("icon_{0}",strName)));
			
			imgC.sprite = s;
			imgC.color = Color.white;
			
			if(s != null)
			{
				imgC.gameObject.GetComponent<RectTransform>().sizeDelta = s.textureRect.size;
			}
		}
		
		var data = AppData.GetItemData (nCode);
		
		if (AppData.GetItemState (strName) == 0) {
			cotent.SetActive (false);
		} else {
			cotent.SetActive (true);
		}
		
		// Both overlays are reset before deciding which one applies, so a reused cell keeps no old
		// marker or badge.
		transform.Find ("select").gameObject.SetActive (false);
		transform.Find ("petinfo").gameObject.SetActive (false);
		
		if (data != null) {
			
			if (data.eType == ItemData.ItemType.Item_Pet) {
				GameObject goInfo = transform.Find ("petinfo").gameObject;
				
				var info = AppData.GetPetInfo (data.strName);
				
				goInfo.SetActive (true);
				goInfo.transform.Find ("lv").gameObject.GetComponent<Text> ().text = string.Format ("{0}级", info.nStep);
				
				// Children 1 to 3 of petinfo are level indicators, each shown when its index is
				// below nLevel. For example, nLevel 2 shows children 1 and 2 and hides 3.
				for (var i = 0; i < 3; i++) {
					if (i < info.nLevel) {
						goInfo.transform.GetChild (i + 1).gameObject.SetActive (true);
					} else {
						goInfo.transform.GetChild (i + 1).gameObject.SetActive (false);
					}
				}
			} else {
				if (data.eType == ItemData.ItemType.Item_Weapon || data.eType == ItemData.ItemType.Item_Cloth) {
					if (Cell != null) { 						
						GameObject goInfo = transform.Find ("petinfo").gameObject;
						goInfo.SetActive (true);
						goInfo.transform.Find ("lv").gameObject.GetComponent<Text> ().text = string.Format ("+{0}", Cell.Upgrade);
						
						for (var i = 0; i < 3; i++) {
							goInfo.transform.GetChild (i + 1).gameObject.SetActive (false);
						}
					}
				}
			}
		}
	}
	
	
	public void OnBtnSelect()
	{
		if (nCode != -1) {
			// In plain mode (nSellOrSort 0 and no upgrade) a tap opens the detail panel for this
			// cell; other modes toggle selection instead.
			if (CollectionPopup.instance.nSellOrSort == 0 && !CollectionPopup.instance.bUpgradeMode) {
				CollectionPopup.instance.cursor = gameObject;
				CollectionPopup.instance.OnBtnItemDetailPanel ();
			} else {
				if (!CollectionPopup.instance.bUpgradeMode) {
					// The select marker doubles as selection state, so adding to or removing from
					// liCurrent_selected follows whether it is showing.
					if (!transform.Find ("select").gameObject.activeInHierarchy) {
						CollectionPopup.instance.liCurrent_selected.Add (gameObject);
						transform.Find ("select").gameObject.SetActive (true);
					} else {
						CollectionPopup.instance.liCurrent_selected.Remove (gameObject);
						transform.Find ("select").gameObject.SetActive (false);
					}				
					CollectionPopup.instance.RefleshGoldFromSelected ();
				} else {
					// The base upgrade cell cannot be picked as its own material, and picks are
					// ignored while an upgrade is running.
					if (CollectionPopup.instance.cell_UpgradeOri != Cell
					    && !CollectionPopup.instance.bItemUpgradeProc) {
						if (!transform.Find ("select").gameObject.activeInHierarchy) {
							
							// Only one add cell is kept: the previous cell's marker is cleared
							// before this cell replaces it in cursor_add and cell_add.
							if ((CollectionPopup.instance!=null) && CollectionPopup.instance.cursor_add != null) {
								CollectionPopup.instance.cursor_add.transform.Find ("select").gameObject.SetActive (false);
							}
						
							CollectionPopup.instance.cursor_add = gameObject;
							CollectionPopup.instance.cell_add = Cell;
							
							transform.Find ("select").gameObject.SetActive (true);
						} else {					
							CollectionPopup.instance.cursor_add = null;
							CollectionPopup.instance.cell_add = null;
							transform.Find ("select").gameObject.SetActive (false);						
						}
						CollectionPopup.instance.RefleshItemUpgradePopup ();
					}
				} 
								
			} 
		}
	}
}

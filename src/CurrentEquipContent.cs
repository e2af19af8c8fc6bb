/*
 * Fills the equipped-slot display for a weapon, cloth or pet. Init stores the slot data and shows
 * the default sprite. When a code is given, it swaps in the item icon, hides the content for state
 * 0 and adds a pet level or upgrade badge, as CollectionContent does.
 */
using UnityEngine;
using UnityEngine.UI;

using static UserInventory;
using static PetDB;

public class CurrentEquipContent : MonoBehaviour {
		
	// Slot kinds passed to Init as nType (CollectionPopup).
	public enum eSlotType { Weapon, Cloth, Pet }

	public GameObject cotent;
	
	public int nCode = -1;
	public string strName = "";
	public int nType;

	public Inventory.InventoryCell Cell;

	public void Init(int _type, int _code, string _name, Sprite _default, Inventory.InventoryCell _cell){
		nType = _type;
		nCode = _code;
		strName = _name;
		Cell = _cell;
		
		transform.Find ("petinfo").gameObject.SetActive (false);
		
		Image imgC = cotent.GetComponent<Image>();
		// An empty slot (_code -1) keeps this default sprite and shows no badge.
		imgC.sprite = _default;
		imgC.color = Color.white;
		
		if (nCode != -1) {
			var s = ShopPopup.instance.itemicons.Find (idx => idx.name.Equals (string.Format("icon_{0}",strName)));

		// s is null when no sprite is named icon_ plus strName; it is still assigned, and the size
		// is left as it was.
		imgC.sprite = s;
			
			if (s != null) {
				imgC.gameObject.GetComponent<RectTransform> ().sizeDelta = s.textureRect.size;
			}
			
			var data = AppData.GetItemData (nCode);
			
			if (AppData.GetItemState (strName) == 0) {
				cotent.SetActive (false);
			} else {
				cotent.SetActive (true);
			}
			
			if (data != null) {
				if (data.eType == ItemData.ItemType.Item_Pet) {
					GameObject goInfo = transform.Find ("petinfo").gameObject;
					
					var info = AppData.GetPetInfo (data.strName);
					
					goInfo.SetActive (true);
					goInfo.transform.Find ("lv").gameObject.GetComponent<Text> ().text = string.Format ("{0}级", info.nStep);
					
					for (var i = 0; i < 3; i++) {
						if (i < info.nLevel) {
							goInfo.transform.GetChild (i + 1).gameObject.SetActive (true);
						} else {
							goInfo.transform.GetChild (i + 1).gameObject.SetActive (false);
						}
					}
				} else {
					if (data.eType == ItemData.ItemType.Item_Weapon || data.eType == ItemData.ItemType.Item_Cloth) {
						// The upgrade badge needs an inventory cell; without one, petinfo stays
						// hidden.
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
	}
}

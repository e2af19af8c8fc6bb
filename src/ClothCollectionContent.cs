/*
 * Collection entry for one cloth item. Start shows the cloth object only when the item state is
 * not 0. Selecting an owned (state 1) cloth that is not already worn saves it as current and
 * reloads the roby scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ClothCollectionContent : MonoBehaviour 
{
	public int nCode = (int)ItemData.nClothID;
	public GameObject cloth;
	// Use this for initialization
	void Start () 
	{
		if (AppData.GetItemState (AppData.GetItemData (nCode).strName) == 0) {
			cloth.SetActive (false);
			return;
		}
		
		cloth.SetActive (true);
	}
	
	public void OnBtnSelect()
	{
		if ((int)AppData.nCloth != nCode
		    && (int)AppData.GetItemState (AppData.GetItemData (nCode).strName) == 1) {
			AppData.nCloth = (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)nCode;
			AppData.Save ();
			SceneManager.LoadSceneAsync ("roby");
		}
	}
}

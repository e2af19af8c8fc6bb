/*
 * Shows the collection entry for weapon nCode only when its item state is nonzero. Selecting it
 * equips it, saves and loads the "roby" scene, but only when it is not already equipped and its
 * state is exactly 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WeaponCollectionContent : MonoBehaviour
{
    public int nCode = ItemData.nWeaponID;
    public GameObject weapon;

    // Start is called before the first frame update
    void Start()
    {
        if (AppData.GetItemState(AppData.GetItemData(nCode).strName) == 0)
        {
            weapon.SetActive(false);
        }
        else
        {
            weapon.SetActive(true);
        }
    }

    public void OnBtnSelect()
    {
        if (AppData.nWeapon != nCode && AppData.GetItemState(AppData.GetItemData(nCode).strName) == 1)
        {
            AppData.nWeapon = nCode;
            AppData.Save();
            SceneManager.LoadSceneAsync("roby");
        }
    }
}

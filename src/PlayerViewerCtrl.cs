/*
 * Builds a character preview under this object: a costume prefab picked by name, the equipped
 * weapon sprite and a pet. SetThis replaces the costume and then reapplies the weapon and pet from
 * AppData. SetThisWeapon and SetThisPet skip work when the name matches the last one applied. The
 * static Instance is set in Awake, and the object survives scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine.UI;

public class PlayerViewerCtrl : MonoBehaviour
{
    public static PlayerViewerCtrl Instance;

    public List<GameObject> liCloth = new List<GameObject>();

    GameObject prevCloth;
    GameObject prevPet;
    string strPrev = "";
    string strPrevWeapon = "";
    string strPrevPet = "";

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GameObject.DontDestroyOnLoad(gameObject);
    }

    public void SetThis(string _name)
    {
        // The same costume name as last time rebuilds nothing.
        if (strPrev.Equals(_name) == true) return;

        if (transform.childCount > 0)
        {
            Destroy(prevCloth);
            strPrev = "";
        }

        // Costume prefabs are matched by the name plus _View, e.g. Knight matches Knight_View.
        // Only the first match is used, and no match builds nothing new.
        var _list = liCloth.Where(c => c.name.Equals(string.Format("{0}_View", _name))).ToList();

        if (_list != null && _list.Count > 0)
        {
            GameObject player = GameObject.Instantiate<GameObject>(_list[0], transform);

            strPrev = _name;
            prevCloth = player;


            ItemData itemWeapon = AppData.GetItemData(AppData.nWeapon);
            ItemData itemPet = AppData.GetItemData(AppData.nPet);
            // Cleared so the weapon and pet are applied to the new costume even when their names
            // did not change.
            strPrevWeapon = "";
            strPrevPet = "";


            if (itemWeapon != null)
            {
                SetThisWeapon(itemWeapon.strName);
            }
            if (itemPet != null)
            {
                SetThisPet(itemPet.strName);
            }

        }
    }

    public void SetThisWeapon(string _name)
    {
        if (strPrevWeapon.Equals(_name)) return;


        GameObject _item = ItemStates.Instance.GetWeaponFromDictionary(_name);
        if (_item != null)
        {
            // Only the sprite is copied from the dictionary object onto the costume's Hand/Weapon
            // renderer, so the costume prefab needs that child path.
            prevCloth.transform.Find("Hand").Find("Weapon").gameObject.GetComponent<SpriteRenderer>().sprite = _item.GetComponent<SpriteRenderer>().sprite;
            // Recorded only on success, so an unknown name is tried again on the next call.
            strPrevWeapon = _name;
        }

    }

    public void DelThisPet()
    {

        // prevPet == true uses Unity's object truth test, which is false for null or destroyed
        // objects. A child count above 1 means something besides the costume is attached.
        if (prevPet == true && transform.childCount > 1)
        {
            Destroy(prevPet);
            strPrevPet = "";
        }

    }

    public void SetThisPet(string _name)
    {
        if (strPrevPet.Equals(_name)) return;


        // Any second child is taken as the previous pet and destroyed before the new one is added.
        if (transform.childCount > 1)
        {
            Destroy(prevPet);
            strPrevPet = "";
        }



        GameObject _item = ItemStates.Instance.GetPetFromDictionary(_name);
        if (_item != null)
        {
            GameObject _pet = GameObject.Instantiate<GameObject>(_item, gameObject.transform);
            // The Viewer layer is set on the pet and its direct children only; deeper children
            // keep their prefab layer.
            _pet.layer = LayerMask.NameToLayer("Viewer");

            for (int i = 0; i < _pet.transform.childCount; ++i)
            {
                _pet.transform.GetChild(i).gameObject.layer = _pet.layer;
            }

            // Fixed local offset that places the pet beside the costume.
            _pet.transform.localPosition = new Vector3(0.65f, -1f, 0f);

            strPrevPet = _name;
            prevPet = _pet;
        }

    }
}

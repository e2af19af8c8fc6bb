using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the player's items (liInven) and reads the item table at start; draws from weighted
/// boxes and looks up etc icons, pet and weapon prefabs by name.
/// </summary>
public class ItemStates : MonoBehaviour
{
    public static ItemStates Instance = null;

    /// <summary>
    /// The inventory; UserInventory shares this list with its save data.
    /// </summary>
    public static List<UserInventory.Inventory.InventoryCell> liInven = new List<UserInventory.Inventory.InventoryCell>();

    Dictionary<string, Sprite> dicEtcIcons = new Dictionary<string, Sprite>();
    Dictionary<string, GameObject> dicPets = new Dictionary<string, GameObject>();
    Dictionary<string, GameObject> dicWeapons = new Dictionary<string, GameObject>();

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // The item table, in the form the item server sends it (Resources/Datas/itemtable.json).
        ServerlessManager.Instance.StringToItemDBs(Resources.Load<TextAsset>("Datas/itemtable").text);
    }

    /// <summary>
    /// Picks one of _values; each one's chance is its weight over the sum of the weights.
    /// </summary>
    public int RandomBox(int[] _values, float[] _percents)
    {
        float fRand = Random.value * _percents.Sum();
        for (int i = 0; i < _values.Length - 1; i++)
        {
            if (fRand < _percents[i])
                return _values[i];
            fRand -= _percents[i];
        }
        return _values[_values.Length - 1];
    }

    /// <summary>
    /// Picks one item code of the list, all alike.
    /// </summary>
    public int RandomBox(int[] _codes)
    {
        return _codes[Random.Range(0, _codes.Length)];
    }

    /// <summary>
    /// The cells that take a bag slot: every cell still holding an item.
    /// </summary>
    public List<UserInventory.Inventory.InventoryCell> GetDivCell_InventoryList(List<UserInventory.Inventory.InventoryCell> _list)
    {
        return _list.FindAll(cell => cell.nCount > 0);
    }

    public Sprite GetEtcIconFromDictionary(string _id)
    {
        if (!dicEtcIcons.ContainsKey(_id))
            dicEtcIcons.Add(_id, Resources.Load<Sprite>("Icons/Etc/" + _id));
        return dicEtcIcons[_id];
    }

    public GameObject GetPetFromDictionary(string _name)
    {
        if (!dicPets.ContainsKey(_name))
            dicPets.Add(_name, Resources.Load<GameObject>("Prefabs/Pets/" + _name));
        return dicPets[_name];
    }

    public GameObject GetWeaponFromDictionary(string _name)
    {
        if (!dicWeapons.ContainsKey(_name))
            dicWeapons.Add(_name, Resources.Load<GameObject>("Prefabs/Weapons/" + _name));
        return dicWeapons[_name];
    }
}

/*
 * Keeps the player's inventory and moves it between the shared ItemStates.liInven list and storage
 * in three forms: an XML file in persistentDataPath, a Base64 BinaryFormatter string stored
 * through AppData, and a binary UserInven.uvn file that is only read. Each save first copies
 * ItemStates.liInven into the private Inventory. Each load replaces that Inventory, hands its list
 * back to ItemStates and raises each listed item's state from 0 to 1. Clear_XML deletes the file,
 * and Clear_Bin resets the stored string and empties the shared list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.IO;

public class UserInventory
{
    [Serializable]
    [XmlRoot("Inventory")]
    public class Inventory
    {
        [Serializable]
        public class InventoryCell
        {
            public int nIdx;
            public int nID;
            public int Upgrade;
            public int nCount;
            public string UserID = "";
            /// <summary>
            /// The acquisition time defaults to the moment the cell is built, as formatted text.
            /// Loaded cells take their stored value instead.
            /// </summary>
            public string dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            public float Critical;

            public override string ToString()
            {
                return string.Format("id : {0} count : {1} userid : {2} dt : {3}", nID, nCount, UserID, dtGet);
            }
        }

        public List<InventoryCell> liInven = new List<InventoryCell>();
    }

    /// <summary>
    /// Limits binary loading to the four inventory types by matching full type names; the assembly
    /// name is not checked. Any other type name in the stream throws SerializationException.
    /// </summary>
    sealed class InventoryBinder : System.Runtime.Serialization.SerializationBinder
    {
        static readonly Type[] allowed = { typeof(Inventory), typeof(Inventory.InventoryCell), typeof(List<Inventory.InventoryCell>), typeof(Inventory.InventoryCell[]) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (var type in allowed)
            {
                if (type.FullName == typeName)
                    return type;
            }
            throw new System.Runtime.Serialization.SerializationException(typeName);
        }
    }

    Inventory inven = new Inventory();
    

    public void SetInventoryFromXML()
    {
        // The shared list and the loaded inventory become the same List object, so later edits
        // through either are seen by both.
        ItemStates.liInven = inven.liInven;

        for(int i = 0; i < ItemStates.liInven.Count; i++)
        {
            var data = AppData.GetItemData(ItemStates.liInven[i].nID);
            // Items already in a nonzero state keep it, and only 0 is raised to 1.
            if(AppData.GetItemState(data.strName) == 0)
            {
                AppData.SetItemState(data.strName, 1);
            }
        }
    }

    public void GetInventoryFromTool()
    {
        // Assigns the shared list by reference rather than copying it.
        inven.liInven = ItemStates.liInven;
    }

    // ### XML ################
    // ### 전부 xml 로 생성 ###
    // ########################

    // ##### Application.persistentDataPath + '/UserInven.xml' ######

    public void SaveInventory_XML()
    {
        GetInventoryFromTool();
        
        XmlSerializer writer = new XmlSerializer(typeof(Inventory));
        FileStream file = new FileStream(string.Format("{0}/UserInven.xml", Application.persistentDataPath), FileMode.Create);
        StreamWriter sw = new StreamWriter(file, System.Text.Encoding.UTF8);
        writer.Serialize(sw, inven);
        file.Close();
    }

    public void LoadInventory_XML()
    {
        if (!File.Exists(string.Format("{0}/UserInven.xml", Application.persistentDataPath)))
            return;
        
        XmlSerializer deserializer = new XmlSerializer(typeof(Inventory));
        FileStream file = new FileStream(string.Format("{0}/UserInven.xml", Application.persistentDataPath), FileMode.Open);
        StreamReader sw = new StreamReader(file, System.Text.Encoding.UTF8);
        // DTDs are ignored and no XmlResolver is set, so the reader fetches no external entities.
        XmlReader reader = XmlReader.Create(sw, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null });
        inven = deserializer.Deserialize(reader) as Inventory;	
        file.Close();
        
        SetInventoryFromXML();
    }

    // ### Binary ################
    // ### Binary 방식 저장 & 로드 ###
    // ########################

    public void SaveInventory_Bin()
    {
        GetInventoryFromTool();
        
        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        var ms = new MemoryStream();
        bf.Serialize(ms, inven);
        // Stored under the key LittleMageUserInventory, which LoadInventory_Bin reads and
        // Clear_Bin resets.
        AppData.SaveString("LittleMageUserInventory", Convert.ToBase64String(ms.GetBuffer()));
    }

    public void LoadInventory_Bin()
    {
        var base64 = AppData.LoadString("LittleMageUserInventory");

        // A missing or empty string means nothing was saved, so the current inventory is left
        // unchanged.
        if (string.IsNullOrEmpty(base64))
            return;
            
        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        bf.Binder = new InventoryBinder();
        var ms = new MemoryStream(Convert.FromBase64String(base64));
        inven = bf.Deserialize(ms) as Inventory;
        SetInventoryFromXML();
        
    }

    public void LoadInventory_PrevBin()
    {
        if (!File.Exists(string.Format("{0}/UserInven.uvn", Application.persistentDataPath)))
            return;
        
        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        bf.Binder = new InventoryBinder();
        FileStream file = new FileStream(string.Format("{0}/UserInven.uvn", Application.persistentDataPath), FileMode.Open);
        
        inven = bf.Deserialize(file) as Inventory;	
        file.Close();
        
        SetInventoryFromXML();
    }

    public static void Clear_XML()
    {
        if (!File.Exists(string.Format("{0}/UserInven.xml", Application.persistentDataPath)))
            return;

        new FileInfo(string.Format("{0}/UserInven.xml", Application.persistentDataPath)).Delete();
    }

    public static void Clear_Bin()
    {
        AppData.ReSetString("LittleMageUserInventory");
        ItemStates.liInven.Clear();
    }
}

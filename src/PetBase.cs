/*
 * Gives each pet its level, speech and targeting, and keeps the pet stat table that the game saves
 * and loads. PetBase reads its level and step from AppData.liPets by strName and creates a speech
 * bubble. In the lobby it loops, saying a line when a box or an active goblin is near and a random
 * line otherwise. CreatePet replaces pets bound to a player with the equipped pet's prefab. PetDB
 * fills a static upgrade chain, writes default stats into AppData, and copies between
 * AppData.liPets and its own PetDatas to store them as XML, as a Base64 binary string under a key,
 * or as a binary file.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Subclasses supply Init, CheckState and Rotation. Speak and MalMal use the bubble created in
/// LoadInfoFromDB, so that method must run before any call to Speak.
/// </summary>
public abstract class PetBase : MonoBehaviour
{
    public int nType;

    #region Pet Status Info

    #region Status

    public int nLevel = 1;                          // 펫 레벨 정보
    public int nStep = 1;                            // 펫 단계 정보

    #endregion Status

    #region Next process

    public string strNextPet = "";                  // 다음 단계 펫

    #endregion Next process

    #endregion

    #region Pet TextMessage

    /// <summary>
    /// Localization keys that SelfSpeak picks from at random for idle talk; an empty array means no
    /// idle lines.
    /// </summary>
    public string[] strMals;
    public string strName = "";                     // 펫 이름 정보
    /// <summary>
    /// Localization key that SelfSpeak says when an RndBox-tagged object is within 3 units; an
    /// empty string skips the line.
    /// </summary>
    public string strLobby = "disc_Pet_Ment1";                    // 펫
    /// <summary>
    /// Localization key that SelfSpeak says when a RobyMob in state 1 is within 3 units and no box
    /// is near; an empty string skips the line.
    /// </summary>
    public string strDetectGoldGBL = "disc_Pet_Ment2";               // 펫

    #endregion

    public Vector2 vDir = Vector2.right;            // 펫 방향

    public string[] strSkill;

    /// <summary>
    /// Every pooled bullet is released through AllFree when the pet is destroyed.
    /// </summary>
    public ObjectPool Bullets = new ObjectPool();   // 펫 총알 오브젝

    public bool bRotation = true;

    #region 펫 속성 연관 속성

    public GameObject oriBullet;
    public GameObject Player;                       // 플레이어
    public GameObject Target;                       // 공격 대상자

    #endregion

    public GameObject oriMal;                       // 말풍선 말머리
    /// <summary>
    /// Created by LoadInfoFromDB and kept inactive except while MalMal shows a line.
    /// </summary>
    private GameObject mal;                          // 대화창

    /// <summary>
    /// If liPets has no entry for strName, or the entry is null, nLevel and nStep keep their
    /// current values. The bubble is then created either way, and the talk loop starts only in
    /// lobby mode.
    /// </summary>
    public void LoadInfoFromDB()
    {
        if (AppData.liPets.ContainsKey(strName))
        {
            PetDB.PetDatas.PetData petInfo = AppData.liPets[strName];
            if (petInfo != null)
            {
                nLevel = petInfo.nLevel;
                nStep = petInfo.nStep;
            }
        }

        // Each call creates a new bubble object.
        mal = GameObject.Instantiate(oriMal);
        mal.name = "PetUI";
        mal.GetComponent<PlayerMalUI>().Parent = this.gameObject;
        mal.SetActive(false);

        if (AppData.eMainMode == AppData.MAIN_MODE.Main_Lobby &&
            AppData.eMainMode != AppData.MAIN_MODE.Main_Tutorial)
        {
            StartCoroutine(SelfSpeak());
        }
    }

    /// <summary>
    /// Holds the running MalMal coroutine and is null when no bubble is showing. SelfSpeak reads it
    /// so idle talk does not cut off a line.
    /// </summary>
    Coroutine procMal = null;

    /// <summary>
    /// Stopping the old coroutine first lets the new text replace the old one. Without it, the
    /// earlier 1.5 s timer could hide the new line early.
    /// </summary>
    public void Speak(string _str)
    {
        if (procMal != null)
            StopCoroutine(procMal);

        procMal = StartCoroutine(MalMal(_str));
    }

    IEnumerator MalMal(string _mal)
    {
        this.mal.SetActive(true);

        // Depends on the bubble prefab having a child "tolk_s" with a child "Text" holding a UI
        // Text; otherwise Find returns null and this line throws.
        var mals = this.mal.transform.Find("tolk_s").Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>();

        mals.text = _mal;

        yield return new WaitForSeconds(1.5f);

        this.mal.SetActive(false);

        // Cleared only when the timer runs out. A Speak call that stops this coroutine sets
        // procMal to the new one itself.
        procMal = null;
    }

    /// <summary>
    /// Endless loop that scans the scene on every pass. A near box takes priority over a near
    /// enemy, and both use a 3-unit radius. A pass with a hit lasts about 5 s, and a pass without
    /// one lasts 2.5 s.
    /// </summary>
    IEnumerator SelfSpeak()
    {
        while (true)
        {
            var objs = GameObject.FindGameObjectsWithTag("RndBox");
            var objMobs = GameObject.FindGameObjectsWithTag("RobyMob");

            var bFindBox = false;
            var bFindEnemy = false;

            for (int i = 0; i < objs.Length; i++)
            {
                var obj = objs[i];

                if (obj)
                {
                    var nDist = Vector2.Distance(obj.transform.position, transform.position);

                    if (nDist < 3f)
                    {
                        bFindBox = true;
                        break;
                    }
                }
            }

            for (int i = 0; i < objMobs.Length; i++)
            {
                var obj = objMobs[i];

                if (obj)
                {
                    var nDist = Vector2.Distance(obj.transform.position, transform.position);

                    // Assumes every RobyMob-tagged object has a RobyGoblinWrrCtrl; only goblins
                    // with nState 1 count.
                    if (obj.GetComponent<RobyGoblinWrrCtrl>().nState == 1 && nDist < 3f)
                    {
                        bFindEnemy = true;
                        break;
                    }
                }
            }

            // Checked before the enemy flag, so with both near only strLobby is spoken.
            if (bFindBox)
            {
                yield return new WaitForSeconds(2.5f);

                if (!string.IsNullOrEmpty(strLobby))
                {
                    Speak(LocalizedDiscription.GetDiscript(strLobby));
                }
            }
            else if (bFindEnemy)
            {
                yield return new WaitForSeconds(2.5f);

                if (!string.IsNullOrEmpty(strDetectGoldGBL))
                {
                    Speak(LocalizedDiscription.GetDiscript(strDetectGoldGBL));
                }
            }

            // Example: a box line at t=2.5 s hides at t=4.0 s, so procMal is null at t=5.0 s and a
            // random line follows straight away.
            yield return new WaitForSeconds(2.5f);

            if (procMal == null)
            {
                // The int overload of Random.Range excludes the maximum, so the index runs from 0
                // to Length-1. With an empty array the check below skips the lookup.
                var index = UnityEngine.Random.Range(0, strMals.Length);
                if (strMals.Length > 0)
                {
                    Speak(LocalizedDiscription.GetDiscript(strMals[index]));
                }
            }
        }
    }

    /// <summary>
    /// Releases the pooled bullets when the pet object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (Bullets != null)
            Bullets.AllFree();
    }

    /// <summary>
    /// Only Pet-tagged objects with a Player assigned are destroyed; others stay. The new pet comes
    /// from the ItemStates prefab named by the equipped item, and its Init runs at once. Nothing is
    /// spawned when GetItemData returns null.
    /// </summary>
    public static void CreatePet()
    {
        var petObjs = GameObject.FindGameObjectsWithTag("Pet").ToList();
        petObjs.ForEach(obj =>
        {
            if (obj)
            {
                PetBase pet = obj.GetComponent<PetBase>();

                if (pet.Player)
                {
                    GameObject.Destroy(obj);
                }
            }
        });

        var petItem = AppData.GetItemData((int)AppData.nPet);
        if (petItem != null)
        {
            var petGO = GameObject.Instantiate(ItemStates.Instance.GetPetFromDictionary(petItem.strName));
            if (petGO != null)
                petGO.GetComponent<PetBase>().Init();
        }
    }

    public abstract void Init();

    public abstract IEnumerator CheckState();

    public abstract IEnumerator Rotation();

    /// <summary>
    /// Stops every coroutine on this component, including SelfSpeak and a running MalMal. A bubble
    /// showing at that moment is therefore not hidden by its timer.
    /// </summary>
    public void Cold()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Keeps Enemy-tagged objects that have a MonsterBase with fHP above 0 and sorts them by
    /// ascending fDistance_From_Pet. It returns the first, or null when none qualify; for distances
    /// 4 and 2 it returns the one at 2. The distance value is read as stored and not computed here.
    /// </summary>
    public GameObject FindMonster_ByDistance()
    {
        var objs = GameObject.FindGameObjectsWithTag("Enemy");

        if (objs == null || objs.Length == 0)
            return null;

        var data = from m in objs
                   where (m.GetComponent<MonsterBase>() != null) && ((float)m.GetComponent<MonsterBase>().info.fHP > 0f)
                   orderby m.GetComponent<MonsterBase>().fDistance_From_Pet
                   select m;

        GameObject result = null;

        if (data != null && data.ToList().Count > 0)
            result = data.ToList()[0];

        return result;
    }
}

/// <summary>
/// Survives scene loads and holds the working PetDatas that the save and load methods move between
/// AppData and storage.
/// </summary>
public class PetDB : MonoBehaviour
{
    public static string[] strPets = new[] { "FireDragon" , "IceSpirit", "Fairy", "GoldPig" };
    private string strFile_xml = "/PetDatas.xml";
    private string strFile_bin = "/PetDatas.pet";

    /// <summary>
    /// Maps each pet name to its next stage, with "" marking the last stage. It is static, so every
    /// PetDB shares it.
    /// </summary>
    public static Dictionary<string, string> dicNexts = new Dictionary<string, string>();

    // The only types that the stored pet data may name.
    static readonly SaveDataBinder binder = new SaveDataBinder(typeof(PetDatas), typeof(PetDatas.PetData), typeof(SortedList<string, PetDatas.PetData>), Comparer<string>.Default.GetType());

    /// <summary>
    /// Marked for both XmlSerializer and BinaryFormatter, so field changes affect both stored
    /// formats.
    /// </summary>
    [System.Serializable]
    [System.Xml.Serialization.XmlRoot("PetDatas")]
    public class PetDatas
    {
        /// <summary>
        /// Ignored by XML because it is written through xmlPets; BinaryFormatter stores it
        /// directly.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public SortedList<string, PetData> liPets = new SortedList<string, PetData>();

        /// <summary>
        /// XmlSerializer can't write a SortedList, so the XML file holds liPets as name and data pairs.
        /// </summary>
        [System.Xml.Serialization.XmlArray("liPets")]
        public PetEntry[] xmlPets
        {
            get { return liPets.Select(pet => new PetEntry { strName = pet.Key, data = pet.Value }).ToArray(); }
            // Rebuilds the sorted list from the file's pairs. A name repeated in the file makes
            // ToDictionary throw an ArgumentException.
            set { liPets = new SortedList<string, PetData>(value.ToDictionary(pet => pet.strName, pet => pet.data)); }
        }

        public class PetEntry
        {
            public string strName;
            public PetData data;
        }

        [System.Serializable]
        public class PetData
        {
            public int nType;
            public int nLevel = 1;
            public int nStep = 1;
            public int nAddAttackStep;
            public int nAddNormalRatioStep;
            public int nAddCooldownStep;
            public float fNormalRatio = 0.1f;
            public float fSkillRatio = 0.5f;
            public float fCooltime;
            public string strNext = "";
            public string strSkill = "";
            public string strSkillDst = "";
            public float fSkillRatioStep;
            public float fCooltimeStep;
        }
    }

    public PetDatas datas = new PetDatas();

    /// <summary>
    /// The empty check matters because dicNexts is static: a second PetDB running Init would throw
    /// on the duplicate keys passed to Add.
    /// </summary>
    private void Start()
    {
        if (dicNexts.Count == 0)
        {
            Init();
        }

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Builds a Lv1 to Lv2 to Lv3 chain for four families, with Lv3 pointing to "". InitPetInfos
    /// must follow because it reads these keys. Calling it first would throw KeyNotFoundException.
    /// </summary>
    public void Init()
    {
        dicNexts.Add("FireDragonLv1Pet", "FireDragonLv2Pet");
        dicNexts.Add("FireDragonLv2Pet", "FireDragonLv3Pet");
        dicNexts.Add("FireDragonLv3Pet", "");

        dicNexts.Add("IceSpiritLv1Pet", "IceSpiritLv2Pet");
        dicNexts.Add("IceSpiritLv2Pet", "IceSpiritLv3Pet");
        dicNexts.Add("IceSpiritLv3Pet", "");

        dicNexts.Add("FairyLv1Pet", "FairyLv2Pet");
        dicNexts.Add("FairyLv2Pet", "FairyLv3Pet");
        dicNexts.Add("FairyLv3Pet", "");

        dicNexts.Add("GoldPigLv1Pet", "GoldPigLv2Pet");
        dicNexts.Add("GoldPigLv2Pet", "GoldPigLv3Pet");
        dicNexts.Add("GoldPigLv3Pet", "");

        InitPetInfos();
    }

    /// <summary>
    /// Overwrites AppData with default stats for all twelve pets through SetPetInfo. For example,
    /// IceSpirit cooldown drops 14, 12.5, 11 by level, and FireDragon skill ratio rises 0.1, 0.2,
    /// 0.3.
    /// </summary>
    public static void InitPetInfos()
    {
        AppData.SetPetInfo("FireDragonLv1Pet", new PetDatas.PetData() { nType = 0, nLevel = 1, nStep = 1, fNormalRatio = 0.05f, fSkillRatio = 0.1f, fCooltime = 10f, fSkillRatioStep = 0.005f, fCooltimeStep = 0.0f, strNext = PetDB.dicNexts["FireDragonLv1Pet"], strSkill = "disc_FireBall", strSkillDst = "disc_UserAttackRatio" });
        AppData.SetPetInfo("FireDragonLv2Pet", new PetDatas.PetData() { nType = 0, nLevel = 2, nStep = 1, fNormalRatio = 0.1f, fSkillRatio = 0.2f, fCooltime = 10f, fSkillRatioStep = 0.005f, fCooltimeStep = 0.0f, strNext = PetDB.dicNexts["FireDragonLv2Pet"], strSkill = "disc_FireBall", strSkillDst = "disc_UserAttackRatio" });
        AppData.SetPetInfo("FireDragonLv3Pet", new PetDatas.PetData() { nType = 0, nLevel = 3, nStep = 1, fNormalRatio = 0.15f, fSkillRatio = 0.3f, fCooltime = 10f, fSkillRatioStep = 0.005f, fCooltimeStep = 0.0f, strNext = PetDB.dicNexts["FireDragonLv3Pet"], strSkill = "disc_FireBall", strSkillDst = "disc_UserAttackRatio" });

        AppData.SetPetInfo("IceSpiritLv1Pet", new PetDatas.PetData() { nType = 1, nLevel = 1, nStep = 1, fNormalRatio = 0.05f, fSkillRatio = 0.0f, fCooltime = 14f, fSkillRatioStep = 0f, fCooltimeStep = 0.5f, strNext = PetDB.dicNexts["IceSpiritLv1Pet"], strSkill = "disc_IceShield", strSkillDst = "disc_Gaurd" });
        AppData.SetPetInfo("IceSpiritLv2Pet", new PetDatas.PetData() { nType = 1, nLevel = 2, nStep = 1, fNormalRatio = 0.1f, fSkillRatio = 0.0f, fCooltime = 12.5f, fSkillRatioStep = 0f, fCooltimeStep = 0.5f, strNext = PetDB.dicNexts["IceSpiritLv2Pet"], strSkill = "disc_IceShield", strSkillDst = "disc_Gaurd" });
        AppData.SetPetInfo("IceSpiritLv3Pet", new PetDatas.PetData() { nType = 1, nLevel = 3, nStep = 1, fNormalRatio = 0.15f, fSkillRatio = 0.0f, fCooltime = 11f, fSkillRatioStep = 0f, fCooltimeStep = 0.5f, strNext = PetDB.dicNexts["IceSpiritLv3Pet"], strSkill = "disc_IceShield", strSkillDst = "disc_Gaurd" });

        AppData.SetPetInfo("FairyLv1Pet", new PetDatas.PetData() { nType = 2, nLevel = 1, nStep = 1, fNormalRatio = 0.05f, fSkillRatio = 0.05f, fCooltime = 15f, fSkillRatioStep = 0.005f, fCooltimeStep = 0f, strNext = PetDB.dicNexts["FairyLv1Pet"], strSkill = "disc_Heal", strSkillDst = "disc_UserMaxHPRatio" });
        AppData.SetPetInfo("FairyLv2Pet", new PetDatas.PetData() { nType = 2, nLevel = 2, nStep = 1, fNormalRatio = 0.1f, fSkillRatio = 0.15f, fCooltime = 15f, fSkillRatioStep = 0.005f, fCooltimeStep = 0f, strNext = PetDB.dicNexts["FairyLv2Pet"], strSkill = "disc_Heal", strSkillDst = "disc_UserMaxHPRatio" });
        AppData.SetPetInfo("FairyLv3Pet", new PetDatas.PetData() { nType = 2, nLevel = 3, nStep = 1, fNormalRatio = 0.15f, fSkillRatio = 0.25f, fCooltime = 15f, fSkillRatioStep = 0.005f, fCooltimeStep = 0f, strNext = PetDB.dicNexts["FairyLv3Pet"], strSkill = "disc_Heal", strSkillDst = "disc_UserMaxHPRatio" });

        AppData.SetPetInfo("GoldPigLv1Pet", new PetDatas.PetData() { nType = 0, nLevel = 1, nStep = 1, fNormalRatio = 0.05f, fSkillRatio = 0.1f, fCooltime = 10f, fSkillRatioStep = 0f, fCooltimeStep = 0.0f, strNext = PetDB.dicNexts["GoldPigLv1Pet"], strSkill = "disc_GoldBean", strSkillDst = "disc_UserAttackRatio" });
        AppData.SetPetInfo("GoldPigLv2Pet", new PetDatas.PetData() { nType = 0, nLevel = 2, nStep = 1, fNormalRatio = 0.1f, fSkillRatio = 0.2f, fCooltime = 10f, fSkillRatioStep = 0f, fCooltimeStep = 0.0f, strNext = PetDB.dicNexts["GoldPigLv2Pet"], strSkill = "disc_GoldBean", strSkillDst = "disc_UserAttackRatio" });
        AppData.SetPetInfo("GoldPigLv3Pet", new PetDatas.PetData() { nType = 0, nLevel = 3, nStep = 1, fNormalRatio = 0.15f, fSkillRatio = 0.3f, fCooltime = 10f, fSkillRatioStep = 0f, fCooltimeStep = 0.0f, strNext = PetDB.dicNexts["GoldPigLv3Pet"], strSkill = "disc_GoldBean", strSkillDst = "disc_UserAttackRatio" });
    }

    /// <summary>
    /// Adds or overwrites each AppData entry in datas by key. Entries found only in datas remain,
    /// and values are the same PetData references, not copies.
    /// </summary>
    public void GetDataFromPets()
    {
        foreach (var rec in AppData.liPets)
        {
            PetDatas.PetData newData = null;
            if (!datas.liPets.TryGetValue(rec.Key, out newData))
            {
                datas.liPets.Add(rec.Key, rec.Value);
            }
            else
                datas.liPets[rec.Key] = rec.Value;
        }
    }

    /// <summary>
    /// Mirror of GetDataFromPets: datas entries are added to or overwrite AppData.liPets, and
    /// entries found only in AppData stay.
    /// </summary>
    public void SetPetsFromData()
    {
        foreach (var rec in datas.liPets)
        {
            PetDatas.PetData newData = null;
            if (!AppData.liPets.TryGetValue(rec.Key, out newData))
            {
                AppData.liPets.Add(rec.Key, rec.Value);
            }
            else
                AppData.liPets[rec.Key] = rec.Value;
        }
    }

    /// <summary>
    /// Refreshes datas from AppData first, then writes PetDatas.xml under persistentDataPath.
    /// FileMode.Create replaces any existing file.
    /// </summary>
    public void Save_XML()
    {
        GetDataFromPets();

        System.Xml.Serialization.XmlSerializer serial = new System.Xml.Serialization.XmlSerializer(typeof(PetDatas));
        System.IO.FileStream fileStream = new System.IO.FileStream(Application.persistentDataPath + strFile_xml, System.IO.FileMode.Create);
        System.IO.StreamWriter stream = new System.IO.StreamWriter(fileStream, System.Text.Encoding.UTF8);
        serial.Serialize(stream, datas);
        fileStream.Close();
    }

    /// <summary>
    /// A missing file leaves datas and AppData unchanged. The reader prohibits DTDs and has no
    /// resolver, so no external entities are loaded. The loaded data is then merged into AppData.
    /// </summary>
    public void Load_XML()
    {
        if (!System.IO.File.Exists(Application.persistentDataPath + strFile_xml))
            return;

        System.Xml.Serialization.XmlSerializer serial = new System.Xml.Serialization.XmlSerializer(typeof(PetDatas));
        System.IO.FileStream fileStream = new System.IO.FileStream(Application.persistentDataPath + strFile_xml, System.IO.FileMode.Open);
        System.IO.StreamReader stream = new System.IO.StreamReader(fileStream, System.Text.Encoding.UTF8);
        System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream, new System.Xml.XmlReaderSettings() { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null });
        datas = serial.Deserialize(reader) as PetDatas;
        fileStream.Close();
        SetPetsFromData();
    }

    /// <summary>
    /// Stores the binary form as Base64 through AppData.SaveString under "LittleMagePetDB" rather
    /// than in a file. Load_Bin reads the same key.
    /// </summary>
    public void Save_Bin()
    {
        GetDataFromPets();

        var bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

        var fs = new System.IO.MemoryStream();

        bin.Serialize(fs, datas);

        AppData.SaveString("LittleMagePetDB", Convert.ToBase64String(fs.GetBuffer()));
    }

    /// <summary>
    /// An absent or empty string leaves everything unchanged. The binder limits which types
    /// deserialization may create, and a type outside that set fails the load.
    /// </summary>
    public void Load_Bin()
    {
        var str = AppData.LoadString("LittleMagePetDB");

        if (!string.IsNullOrEmpty(str))
        {
            var bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            bin.Binder = binder;

            var fs = new System.IO.MemoryStream(Convert.FromBase64String(str));

            datas = bin.Deserialize(fs) as PetDatas;

            SetPetsFromData();
        }       
    }

    /// <summary>
    /// Reads PetDatas from strFile_bin under persistentDataPath with the same binder limits, then
    /// merges into AppData. Without the file it returns early.
    /// </summary>
    public void Load_PrevBin()
    {
        string filePath = System.String.Format("{0}/{1}", Application.persistentDataPath, strFile_bin);

        if (!System.IO.File.Exists(filePath))
            return;

        var bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        bin.Binder = binder;

        var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open);

        datas = bin.Deserialize(fs) as PetDatas;

        fs.Close();

        SetPetsFromData();
    }

    /// <summary>
    /// Removes the stored Base64 string and rewrites the default stats into AppData. It needs
    /// dicNexts filled and leaves datas as it is.
    /// </summary>
    public static void Clear(string _filename)
    {        
        AppData.ReSetString("LittleMagePetDB");
        InitPetInfos();
    }
}

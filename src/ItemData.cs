using System.Collections.Generic;

/// <summary>
/// One row of the item table (ServerlessManager.StringToItemDBs fills dicItemDB by ProductID).
/// Codes: weapons from nWeaponID, clothes from nClothID, pets from nPetID (three levels each),
/// etc items from nEtcID; codes from nCoinID on are counters kept in AppData.
/// </summary>
public class ItemData
{
    public enum ItemType
    {
        Item_Weapon = 0,
        Item_Cloth,
        Item_Pet,
        Item_Etc
    }

    public static Dictionary<int, ItemData> dicItemDB = new Dictionary<int, ItemData>();

    public static int nWeaponID = 0;        // basicWeapon
    public static int nClothID = 1000;      // basicCloth
    public static int nPetID = 2000;        // FireDragon +0, IceSpirit +3, Fairy +6, GoldPig +9
    public static int nEtcID = 9000;

    public static int nCoinID = 9001;
    public static int nLoonID = 9002;
    public static int nPetRStone = 9003;
    // 방어구석 (grade cards)
    public static int nRnd_Common = 9004;
    public static int nRnd_UnCommon = 9005;
    public static int nRnd_Rear = 9006;
    public static int nRnd_Unique = 9007;
    public static int nRnd_Legend = 9008;
    public static int nStatusLoon_Lv1 = 9009;
    public static int nStatusLoon_Lv2 = 9010;
    public static int nStatusLoon_Lv3 = 9011;
    // 무기석 (grade cards 9012-9016)
    public static int nRnd_Common_Weapon = 9012;
    public static int nRnd_Cloth = 9017;
    public static int nRnd_Weapon = 9018;
    public static int nRubyID = 9019;
    public static int nStatusPointID = 9020;
    public static int nNickname = 9021;
    public static int nRnd_Cloth_Normal = 9022;
    public static int nRnd_Weapon_Normal = 9023;

    public ItemType eType;
    public int nProductID;
    public int nPrice;
    public int nLevel;
    public float fAttack;
    public float fMaxHP;
    public float fCritical;
    public string strName = "";
}

/// <summary>
/// Item codes the gacha draws from, per grade (GaChaPopup.LetsGaChaBox_Weapon/_Cloth).
/// Weapons are nWeaponID + 1..25 and clothes nClothID + 1..25, two codes per grade, those the item
/// table holds.
/// </summary>
public class ItemList
{
    public static int[] CommonWeaponList   = { 1, 2 };
    public static int[] UnCommonWeaponList = { 6, 10 };
    public static int[] RearWeaponList     = { 11, 12 };
    public static int[] UniqueWeaponList   = { 16, 17 };
    public static int[] LegendWeaponList   = { 21, 25 };

    public static int[] CommonClothList   = { 1001, 1002 };
    public static int[] UnCommonClothList = { 1006, 1007 };
    public static int[] RearClothList     = { 1011, 1012 };
    public static int[] UniqueClothList   = { 1016, 1020 };
    public static int[] LegendClothList   = { 1023, 1024 };
}

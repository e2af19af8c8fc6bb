/// <summary>
/// Item grade, the value of ItemData.nLevel (0 to 4) and the index of the gacha rank odds.
/// </summary>
public enum EItemRank
{
    COMMON = 0,
    UNCOMMON,
    REAR,
    UNIQUE,
    LEGEND
}

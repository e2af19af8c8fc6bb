/// <summary>
/// Item state kept by AppData.SetItemState under the item name; only Have (1) is shown or equipped.
/// </summary>
public enum EItemState
{
    None = 0,
    Have = 1
}

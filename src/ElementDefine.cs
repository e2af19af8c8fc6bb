/// <summary>
/// 플레이어의 현재 속성 (PlayerInfo.nCurrentElement, SkillBaseCtrl.nElem : 0 불, 1 얼음, 2 전기, 3 바람)
/// </summary>
public static class ElementDefine
{
    public static class eElement
    {
        // 넉백 속성 (HitPoint)
        public const int Earth = 3;
    }
}

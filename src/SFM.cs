/// <summary>
/// 스테이지 상태 (AppData.GetStageState / SetStageStage)
/// </summary>
public class SFM
{
    public enum STATE { LOCKED = 0, ACTIVE = 1, CLEARD = 2 }
}

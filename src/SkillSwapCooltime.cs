/// <summary>
/// 스킬 프리셋 교체 버튼의 재사용 대기. 스킬 버튼의 재사용 대기와 같다: nState 가 RUN(2) 이면 바꿀 수 있다.
/// </summary>
public class SkillSwapCooltime : SkillCooltime
{
}

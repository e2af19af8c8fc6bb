/// <summary>
/// 피격 효과 번호 (MonsterHitEffects.Effect) : 속성 순서, None 은 무기(공통, 4)
/// </summary>
public enum ElementType { Fire, Ice, Lgn, Wind, None }

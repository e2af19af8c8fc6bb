using System;
using UnityEngine;

/// <summary>
/// 무기에 달린 기본 공격 스킬
/// </summary>
[Serializable]
public class BasicAttackFromWeapon : MonoBehaviour
{
    /// <summary>
    /// 공격 시전할 스킬 이름
    /// </summary>
    public string strBasicAttackSkillName = "BaseAttackCtrl";

    /// <summary>
    /// 사용할 값. defualt 값은 지정 없음 -> None
    /// </summary>
    public string strUsing = "";

    /// <summary>
    /// Creates the skill from its type name. It returns null when the type cannot be found.
    /// </summary>
    public SkillCtrl GetBasicAttackSkill()
    {
        if(Type.GetType(strBasicAttackSkillName) != null)
        {
            SkillCtrl skill = (SkillCtrl)Activator.CreateInstance(Type.GetType(strBasicAttackSkillName));
            skill.strUsed = strUsing;   // 무기 공격은 Prefabs/Skills/Common/{strUsed} 를 쓴다
            return skill;
        }
        return null;
    }
}

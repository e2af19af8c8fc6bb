using UnityEngine;

/// <summary>
/// States of the arc-flying bugs (BigBee, BigBee3, BombBug, DropBug) in info.nState: the same
/// values as MonsterBase.MonsterState, 0 normal, 1 flying (homing or backing off), 2 attacking.
/// </summary>
public class BigBeeDrone : MonoBehaviour
{
    public enum eState
    {
        ST_ARC_NORMAL = (int)MonsterBase.MonsterState.Idle,
        ST_ARC_APPERING = (int)MonsterBase.MonsterState.RUN,
        ST_ARC_ATTACK = (int)MonsterBase.MonsterState.ATTACK,
    }
}

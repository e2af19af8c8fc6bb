/*
 * Applies hits and status ailments to Owner, choosing the case by the tags of owner and attacker:
 * an enemy hitting the player, the player hitting a monster or a PvP AI, the player hitting a
 * lobby mob, or a pet hitting an enemy. HP is always clamped at zero, and the optional _after
 * callback runs only in branches that applied damage. Pairs that match no case, and hits on a dead
 * enemy monster that has no PvP AI, change nothing.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Linq;
using UnityEngine;

public class HitPoint : MonoBehaviour
{
    public GameObject Owner;

    private String[] strPlayerHitSoundNames = {"sfx_character_hurt_01", "sfx_character_hurt_02", "sfx_character_hurt_03"};

    public void ProcessHit(
        GameObject _attacker, 
        float _damage, 
        Action _after = null, // piercing monster shots pass none
        bool _critical = false)
    {
        if (Owner.CompareTag("Player") && _attacker.CompareTag("Enemy"))
        {
            // A player in Respawn, or any hit during stage clear, gets no damage, sound or shake.
            if (Owner.GetComponent<PlayerCtrl>() != null &&
                !AppData.bClearProc &&
                Owner.GetComponent<PlayerCtrl>().info.nState != PlayerCtrl.PlayerInfo.State.Respawn)
            {
            
                // With ints, Random.Range(0, 3) yields 0 to 2, so any of the three names can be
                // picked.
                SoundManager.Instance.Play(strPlayerHitSoundNames[UnityEngine.Random.Range(0, 3)]);
                Owner.GetComponent<PlayerCtrl>().info.fHP = Mathf.Max(Owner.GetComponent<PlayerCtrl>().info.fHP - _damage, 0);
                Owner.GetComponent<PlayerCtrl>().HitAnim();

                if (Camera.main.GetComponent<CamCtrl>())
                    Camera.main.GetComponent<CamCtrl>().Wave(Vector2.left, 0.075f, 0.1f);

                if (_after != null)
                    _after();
            }
        }
        else if (Owner.CompareTag("Enemy") && _attacker.CompareTag("Player"))
        {
            if (Owner.GetComponent<MonsterBase>() != null &&
                Owner.GetComponent<MonsterBase>().info.nState != MonsterBase.MonsterInfo.State.DIE)
                {
                    // Combo rule: a hit within 0.5 s of the previous one, or the first ever, adds
                    // to nComboInStage, while a slower hit restarts it at 1. Hits at 0.0, 0.3 and
                    // 1.0 s give +1, +1, then 1.
                    AppData.currHitTime = System.DateTime.Now;
            
                    if ((AppData.currHitTime - AppData.prevHitTime).TotalSeconds < 0.5 || 
                        AppData.prevHitTime.Equals(DateTime.MinValue))
                    {
                        AppData.nComboInStage += 1;
                        AppData.prevHitTime = AppData.currHitTime;
                    }
                    else
                    {
                        AppData.nComboInStage = 1;
                        AppData.prevHitTime = AppData.currHitTime;
                    }
                    Owner.GetComponent<MonsterBase>().info.fHP = Mathf.Max(Owner.GetComponent<MonsterBase>().info.fHP - _damage, 0);
                    Owner.GetComponent<MonsterBase>().Hit(transform.position);
                    // Only this player-on-monster branch shows damage numbers and counts combos by
                    // time.
                    Owner.GetComponent<MonsterBase>().PrintDamage(_damage, _critical);
                    // KnockBack
                    if (Owner.GetComponent<MonsterBase>().info.nState != MonsterBase.MonsterInfo.State.STUN &&
                        _attacker.GetComponent<PlayerCtrl>().info.nCurrentElement == ElementDefine.eElement.Earth)
                    {
                        // Knockback applies only while the monster is not stunned and the
                        // attacker's current element is Earth. Drag 100 makes the 750 push
                        // opposite info.vDir die out quickly.
                        Owner.GetComponent<Rigidbody2D>().drag = 100;
                        Owner.GetComponent<Rigidbody2D>().AddForce(
                            -Owner.GetComponent<MonsterBase>().info.vDir * 750f);
                    }

                    if (_after != null)
                        _after(); 
                }
            else if (Owner.GetComponent<PvPAICtrl>() != null)
            {
                // This branch is reached when the owner has no MonsterBase or its monster is dead.
                // Damage goes to the PvP AI's player controller, and the combo grows with no time
                // window.
                Owner.GetComponent<PvPAICtrl>().playerctrl.info.fHP = Mathf.Max(Owner.GetComponent<PvPAICtrl>().playerctrl.info.fHP - _damage, 0);
                Owner.GetComponent<PvPAICtrl>().playerctrl.HitAnim();
                AppData.nComboInStage += 1;
                if (_after != null)
                    _after(); 
            } 
        
        }
        else if (Owner.CompareTag("RobyMob") && _attacker.CompareTag("Player"))
        {
            // Lobby mobs get no death-state check, no combo and no damage numbers.
            if (Owner.GetComponent<MonsterBase>() != null)
            {
                Owner.GetComponent<MonsterBase>().info.fHP = Mathf.Max(Owner.GetComponent<MonsterBase>().info.fHP - _damage, 0);
                Owner.GetComponent<MonsterBase>().Hit(transform.position);
                if (_after != null)
                    _after(); 
            }

        }
        else if (Owner.CompareTag("Enemy") &&
            _attacker.CompareTag("Pet"))
        {
            // Pet hits skip the combo, damage numbers and knockback.
            if (Owner.GetComponent<MonsterBase>() != null &&
                Owner.GetComponent<MonsterBase>().info.nState != MonsterBase.MonsterInfo.State.DIE)
            {
                Owner.GetComponent<MonsterBase>().info.fHP = Mathf.Max(Owner.GetComponent<MonsterBase>().info.fHP - _damage, 0);
                Owner.GetComponent<MonsterBase>().Hit(transform.position);
                if (_after != null)
                    _after();
            }
        }
    }

    /// <summary>
    /// Applies only to a living monster hit by the player. Burning and fainting ignore _level, and
    /// types outside the switch do nothing.
    /// </summary>
    public void ProcessStatusAilments(GameObject _attacker, StatusAilments.StatusAilmentsType _type, int _level)
    {
        if (Owner.CompareTag("Enemy") &&
            _attacker.CompareTag("Player"))
        {
            if (Owner.GetComponent<MonsterBase>() != null &&
                Owner.GetComponent<MonsterBase>().info.nState != MonsterBase.MonsterInfo.State.DIE)
            {
                MonsterBase ownerMonster = Owner.GetComponent<MonsterBase>();

                switch (_type)
                {
                    // status ailments
                    case StatusAilments.StatusAilmentsType.StatusAilments_Burnning:
                        ownerMonster.SA_Burn();
                        break;
                    case StatusAilments.StatusAilmentsType.StatusAilments_Freezing:
                        ownerMonster.SA_Freeze(_level);
                        break;
                    case StatusAilments.StatusAilmentsType.StatusAilments_ElectricShock:
                        ownerMonster.SA_ElectricShock(_level);
                        break;
                    case StatusAilments.StatusAilmentsType.StatusAilments_Fainting:
                        ownerMonster.SA_Faint();
                        break;
                    case StatusAilments.StatusAilmentsType.StatusAilments_Slow:
                        ownerMonster.SA_Slow(_level);
                        break;
                }
            }
        }
    }

}

/*
 * Drives a ranged orc that, while detected, either fires one bullet along its facing or backs
 * away, chosen at random. Init sets speed and HP, prepares the bullet pool and hands StateMachine
 * and CheckMcgState to ComeAnim. CheckMcgState starts Fire or RunAway through procCurrPattern, and
 * each pattern clears procCurrPattern when it ends. A started pattern is only spared on the next
 * frame if it has already set nState to Attack or set bRunAway, because the loop cancels anything
 * else.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrcMgcCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 60;
        // Bullets is prepared from the first prefab in MyOriBullets with the count 5 before
        // base.Init runs.
        Bullets.Init(5, MyOriBullets[0]);

        base.Init();
        ComeAnim(StateMachine, CheckMcgState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach(Coroutine each in liUsedCoroutines) StopCoroutine(each);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> currData = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        // The single step list is 2.5 s of homing followed by Fire with 1.5.
        currData.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        currData.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 1.5f));
        info.liSeq.Add(currData);
    }

    protected override void ApplyData()
    {
    }

    /// <summary>
    /// Runs every frame; each detected frame outside a retreat or an attack cancels the running
    /// pattern and picks a new one at random.
    /// </summary>
    IEnumerator CheckMcgState()
    {
        while (true)
        {
            if (info.bDetected && !info.bRunAway && info.nState != millti_MonsterState._State.Attack)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }
                switch (Random.Range(0, 2))
                {
                    // Random.Range with int bounds returns 0 or 1. Case 0 starts Fire only while
                    // nState is Moving, as TargetHomming or RunAway leave it; in any other state
                    // no pattern starts this frame.
                    case 0: if (info.nState == millti_MonsterState._State.Moving) procCurrPattern = StartCoroutine(Fire(1.5f)); break;
                    case 1:
                        // RunAway sets bRunAway before its first yield, so from the next frame the
                        // outer check fails and the retreat is not cancelled.
                        if (info.bRunAway == false)
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        break;
                }
            }
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;
        info.nState = millti_MonsterState._State.Moving;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {

        // Without detection the coroutine ends at once with bRunAway cleared.
        if (info.bDetected)
        {
            float timer = 0.0f;
            info.bRunAway = true;
            info.nState = millti_MonsterState._State.Moving;
            while (timer < _during)
            {
                // Same step as TargetHomming with the sign reversed, so the orc moves away from
                // the direction it faces.
                transform.position -= (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }            
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // When not attackable, it waits one frame and clears procCurrPattern without firing.
        if (IsAttackableState() == false)
        {
            yield return null;
        }
        else
        {
            // Setting Attack before the first yield keeps CheckMcgState from cancelling this
            // pattern; Attack is then held for exactly one frame.
            info.nState = millti_MonsterState._State.Attack;
            GetComponent<Animator>().SetBool("att", true);
            
            SoundManager.Instance.Play("sfx_mon_attack_one_01");
            
            GameObject bullet = Bullets.Alloc();
            // If Alloc returns nothing, no bullet flies but the state change, animation and sound
            // still happen.
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.transform.position = transform.position;
                bullet.transform.rotation = transform.rotation;
                // The bullet starts at the orc's position and rotation and moves along vDir scaled
                // by 5.04.
                bullet.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
            }

            yield return null;

            info.nState = millti_MonsterState._State.Idle;
            GetComponent<Animator>().SetBool("att", false);
        }
        procCurrPattern = null;
    }
}

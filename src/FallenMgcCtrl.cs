/*
 * Drives a monster that keeps backing away from a detected target while a separate loop fires a
 * four-bullet fan about once a second. CheckMcgState, passed to ComeAnim together with
 * StateMachine and NormalAttack, restarts RunAway whenever bRunAway is false. NormalAttack does
 * not use procCurrPattern and sets nState to 2 for a single frame per volley. The list added to
 * info.liSeq pairs TargetHomming with 2.5 and NonePattern with 1.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

public class FallenMgcCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 60;

        // Sixteen entries hold four volleys of four.
        StartCoroutine(Bullets.InitAsync(16, 16, MyOriBullets[0]));
        base.Init();

        ComeAnim(StateMachine, CheckMcgState, NormalAttack);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        for (int i = 0; i < liUsedCoroutines.Count; ++i)
        {
            StopCoroutine(liUsedCoroutines[i]);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liKVPSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        liKVPSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
        liKVPSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), 1));
        info.liSeq.Add(liKVPSeq);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckMcgState()
    {
        while (true)
        {
            if (info.bDetected)
            {
                // While the target is detected, a new 1.5 s retreat starts on the frame after the
                // last one ends, so the monster keeps backing away.
                if (info.bRunAway == false)
                {
                    if (procCurrPattern != null)
                    {
                        StopCoroutine(procCurrPattern);
                        procCurrPattern = null;
                    }
                    procCurrPattern = StartCoroutine(RunAway(1.5f));
                }

            }

            yield return null;
        }
    }

    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0;
        info.nState = 1;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;

            yield return null;
        }

        procCurrPattern = null;
    }

    private IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0;

            info.bRunAway = true;
            info.nState = 1;

            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;

                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    private IEnumerator NormalAttack()
    {
        while (true)
        {
            // When not attackable, the loop waits a frame and then the shared one-second wait
            // below, so the state is polled roughly once a second.
            if (!IsAttackableState())
            {
                yield return null;
            }
            else
            {
                // The pool is recycled only when every entry is in use, so earlier bullets stay in
                // flight until then.
                if (Bullets.GetUsingCount() >= Bullets.Count)
                    Bullets.AllFree();

                info.nState = 2;

                float unit_deg = 15;
                float start_deg = -unit_deg * 2;
                Vector2 dir = info.vDir;
                // This is the full 0 to 360 angle of vDir from +x. For example, vDir (0,-1) gives
                // 360 - 90 = 270, and the four shots leave at 240, 255, 270 and 285 degrees.
                float deg = 
                    dir.y < 0 ?
                    360 - Vector2.Angle(Vector2.right, dir) :
                    Vector2.Angle(Vector2.right, dir);
                
                SoundManager.Instance.Play("sfx_mon_attack_one_01");

                for (int j = 0; j < 4; ++j)
                {
                    GameObject go = Bullets.Alloc();
                    float dd = start_deg + unit_deg * j;

                    if (!!go)
                    {
                        go.GetComponent<FallenBulletCtrl>().Pool = Bullets;
                        go.GetComponent<FallenBulletCtrl>().Owner = gameObject;

                        go.transform.position = transform.position;

                        // The sprite is turned to its flight direction, which is +x rotated by the
                        // same angle.
                        go.transform.rotation = Quaternion.Euler(0, 0, deg + dd);
                        go.GetComponent<LinearMovable>().velocity = (Vector2)(Quaternion.Euler(0, 0, deg + dd) * Vector2.right) * 5.04f;
                    }
                }

                yield return null;

                info.nState = 0;
            }



            yield return new WaitForSeconds(1.0f);
        }
    }
}

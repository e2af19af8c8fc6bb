/*
 * Runs a small ranged monster that fires three-bullet spreads from a pool of 9. Init sets stats
 * and runs StateMachine together with CheckMgcState. The default step list homes in and then
 * fires. Once the player is detected, CheckMgcState replaces the running pattern with Fire or
 * RunAway, and procCurrPattern holds whichever one is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class MermanMgcCtrl : MonsterBase
{
    override public void Init()
    {
        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 20.0f;

        Bullets.Init(9, MyOriBullets[0], null);
        base.Init();
        System.Func<IEnumerator>[] Funcs = new System.Func<IEnumerator>[2] {StateMachine ,CheckMgcState };
        ComeAnim(Funcs);
    }

    override public void CancelAllState()
    {
        CancelCurrentState();
        foreach (var line in liUsedCoroutines)
        {
            StopCoroutine(line);
        }
        liUsedCoroutines.Clear();
    }

    override protected void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liSeqUnit = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        // Default step list: home in, then Fire, 2.5 s each.
        liSeqUnit.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
        liSeqUnit.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f));
        info.liSeq.Add(liSeqUnit);
    }

    override protected void ApplyData()
    {
    }

    IEnumerator CheckMgcState()
    {
        while (true)
        {
            if (info.bDetected && info.nState != CurrState.ATTACK && !info.bRunAway)
            {
                // Each frame the player is detected and no Fire or RunAway is running, the running
                // pattern is stopped and a new one picked.
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // Integer Random.Range excludes the upper bound, so 0 and 1 are equally likely.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        // Fire starts only if the stopped pattern left the state at MOVE, as
                        // TargetHomming and RunAway do. Otherwise nothing runs until the next
                        // frame.
                        if (info.nState == CurrState.MOVE)
                        {
                            procCurrPattern = StartCoroutine(Fire(2.5f));
                        }
                        break;
                    case 1:
                        if (!info.bRunAway)
                        {
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        }
                        break;
                }
            }
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;
        info.nState = CurrState.MOVE;
        while (timer < _during)
        {
            transform.position += (Vector3)info.vDir * ((float)info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        // Without detection it ends at once. While it runs, info.bRunAway keeps CheckMgcState from
        // interrupting it.
        if (info.bDetected)
        {
            float timer = 0.0f;
            info.bRunAway = true;
            info.nState = CurrState.MOVE;
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir) * ((float)info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // When the monster is not attackable, it waits one frame and ends without firing.
        if (IsAttackableState() == false)
        {
            yield return null;
        }
        else
        {
            info.nState = CurrState.ATTACK;
            GetComponent<Animator>().SetBool("att", true);
            SoundManager.Instance.Play("sfx_mon_attack_one_01");
            // Fires three bullets at -15°, 0° and +15° around info.vDir. The velocity is
            // normalized before scaling, so speed is 5.04 whatever vDir's length. Each sprite is
            // turned by the same offset from the monster's rotation.
            float[] degs = new float[] { -15.0f, 0, 15.0f };
            for (int i = 0; i < 3; ++i)
            {
                GameObject bullet = Bullets.Alloc();
                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.transform.position = transform.position;
                    bullet.transform.rotation = transform.rotation;
                    bullet.transform.Rotate(0, 0, degs[i]);
                    bullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, degs[i]) * (Vector3)info.vDir).normalized * 5.04f;
                }
            }
            // ATTACK is held for a single frame before going back to IDLE.
            yield return null;
            info.nState = CurrState.IDLE;
            GetComponent<Animator>().SetBool("att", false);
        }
        procCurrPattern = null;
    }
}

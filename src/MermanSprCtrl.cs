/*
 * Runs a small monster with a single-bullet Fire in its default step list and a short melee
 * Attack. Init sets stats, creates a pool of 5 bullets, and runs StateMachine with CheckSprState.
 * While the player is detected and neither a run nor an attack is in progress, CheckSprState stops
 * the current pattern and picks RunAway or Attack at even odds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class MermanSprCtrl : MonsterBase
{
    override public void Init()
    {
        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 20.0f;

        Bullets.Init(5, MyOriBullets[0], null);
        base.Init();
        System.Func<IEnumerator>[] Funcs = new System.Func<IEnumerator>[2] {StateMachine ,CheckSprState };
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
        // Default step list: home in for 2.5 s, then Fire.
        liSeqUnit.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
        liSeqUnit.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f));
        info.liSeq.Add(liSeqUnit);
    }

    override protected void ApplyData()
    {
    }

    IEnumerator CheckSprState()
    {
        while (true)
        {
            // While it is running away or swinging, a new choice is skipped, so the run or swing
            // finishes.
            if (info.bDetected && !info.bRunAway && info.nState != CurrState.ATTACK)
            {
                // Range(0, 2) returns 0 or 1: 0 runs away for 2.5 s, and 1 attacks.
                int randomrange = UnityEngine.Random.Range(0, 2);
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                if (randomrange == 0)
                {
                    procCurrPattern = StartCoroutine(RunAway(2.5f));
                }
                else
                {
                    procCurrPattern = StartCoroutine(Attack(2.5f));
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
        // Without detection it ends at once. While the run lasts, bRunAway keeps CheckSprState
        // from choosing again.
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

    IEnumerator Attack(float _during)
    {
        // Plays a scratch sound and holds ATTACK with att set for 0.2 s; no bullet is spawned.
        SoundManager.Instance.Play("sfx_mon_scratch_01");
        info.nState = CurrState.ATTACK;
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(0.2f);
        info.nState = CurrState.IDLE;
        GetComponent<Animator>().SetBool("att", false);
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
            // After a 0.2 s wind-up, one bullet leaves from the child "Weapon" at info.vDir times
            // 5.04. vDir is not normalized here, so the speed follows its length.
            yield return new WaitForSeconds(0.2f);
            SoundManager.Instance.Play("sfx_mon_attack_stick_01");
            GameObject bullet = Bullets.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.transform.position = transform.Find("Weapon").position;
                bullet.transform.rotation = transform.rotation;
                bullet.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
            }
            // ATTACK is held one more frame before going back to IDLE.
            yield return null;
            info.nState = CurrState.IDLE;
            GetComponent<Animator>().SetBool("att", false);
        }
        procCurrPattern = null;
    }
}

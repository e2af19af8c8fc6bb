/*
 * Drives a monster that fires a pair of bullets from its two wing points at its Target. Init
 * builds a 4-bullet pool and hands StateMachine and CheckArcState to ComeAnim. Once the target is
 * detected, the poller stops any unguarded pattern and rolls 0 or 1. On 0 it starts Fire if the
 * monster is moving (nState 1); on 1 it starts RunAway. While Fire holds nState at 2, or RunAway
 * holds bRunAway, the poller waits. Each pattern clears procCurrPattern when it finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;   // List

using CodeStage.AntiCheat.ObscuredTypes;


/// <summary>
/// 중간보스 하비
/// </summary>
public class HarpyCtrl : MonsterBase
{
    public override void Init()
    {
        this.info.fDefaultModeSpeed = 0.85f;
        // HP and max HP are set equal, so the monster spawns at full health.
        this.info.fHP = this.info.fMaxHP = 60f;

        /////////////////////////////////////
        /// 공용 초기화처리
        ///
        this.Bullets.Init(4, this.MyOriBullets[0]); // 미리 4개만 만들어 둔다.
        // The 4-bullet pool requested just above holds two of Fire's two-bullet volleys.
        base.Init();
        /////////////////////////////////////

        this.ComeAnim(this.StateMachine,
                      this.CheckArcState);
    }

    public override void CancelAllState()
    {
        // Stops the current pattern, then every recorded coroutine, and clears the list so its
        // handles are not stopped again.
        this.CancelCurrentState();
        
        foreach (var iter in this.liUsedCoroutines)
            this.StopCoroutine(iter);
        this.liUsedCoroutines.Clear();
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    protected override void MakeMonstersSequence()
    {
        // One sequence goes into info.liSeq: TargetHomming for 2.5 s, then Fire for 2.5 s.
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> listSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        listSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        listSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
        this.info.liSeq.Add(listSeq);
    }

    protected override void ApplyData()
    {
    }

    /// <summary>
    /// Polls once per frame for as long as the monster exists.
    /// </summary>
    IEnumerator CheckArcState()
    {
        while (true)
        {
            // 발견하면 랜덤 패턴 수행
            if (this.info.bDetected && this.info.nState != 2 && !this.info.bRunAway)
            {
                // A pattern not covered by the guard, such as TargetHomming, is cut off here
                // before the roll.
                if (this.procCurrPattern != null)
                {
                    this.StopCoroutine(this.procCurrPattern);
                    this.procCurrPattern = null;
                }

                // The roll is 0 or 1. If case 0 comes up while nState is not 1, nothing starts and
                // the roll repeats next frame.
                int nRand = UnityEngine.Random.Range(0, 2);
                switch (nRand)
                {
                    case 0:
                        if (this.info.nState == 1)
                            this.procCurrPattern = this.StartCoroutine(Fire(2.5f));
                        break;
                    case 1:
                        if (this.info.bRunAway == false)
                            this.procCurrPattern = this.StartCoroutine(RunAway(1.5f));
                        break;
                }
            }

            yield return null;
        }
    }

    #region Pattern
    /// <summary>
    /// Sets nState to 1, which the poller needs before it will start Fire, and moves along vDir for
    /// _during seconds.
    /// </summary>
    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;

        this.info.nState = 1;

        while (timer < _during)
        {
            this.transform.position = this.transform.position + (Vector3)this.info.vDir * (float)this.info.fRunSpeed * Time.deltaTime;

            timer += Time.deltaTime;
            yield return null;
        }
        this.procCurrPattern = null;
    }

    /// <summary>
    /// Moves along -vDir only if the target is detected. In every case it resets bRunAway and
    /// procCurrPattern.
    /// </summary>
    IEnumerator RunAway(float _during)
    {
        if (this.info.bDetected == true)
        {
            float timer = 0f;

            this.info.bRunAway = true;
            this.info.nState = 1;

            while (timer < _during)
            {
                this.transform.position = this.transform.position + (Vector3)(-this.info.vDir) * (float)this.info.fRunSpeed * Time.deltaTime;

                timer += Time.deltaTime;
                yield return null;
            }
        }
        this.info.bRunAway = false;
        this.procCurrPattern = null;
    }

    /// <summary>
    /// If attacking is not allowed, the coroutine waits one frame and then clears procCurrPattern.
    /// </summary>
    IEnumerator Fire(float _during)
    {
        if (IsAttackableState() == false)
            yield return null;
        else
        {
            this.info.nState = 2;

            this.GetComponent<Animator>().SetBool("att", true);
            yield return new WaitForSeconds(0.45f);

            // The pool is released only once every bullet is in use, so the two allocations below
            // can succeed.
            if (this.Bullets.IsAllUsed())
            {
                this.Bullets.AllFree();
            }

            SoundManager.Instance.Play("sfx_mon_attack_dia_01");

            // Each bullet starts at its wing child's position, and both are initialised towards
            // Target with mirrored values of 30 and -30.
            GameObject b_1 = this.Bullets.Alloc();
            if(b_1)
            {
                b_1.transform.position = this.transform.Find("wing1").position;
                b_1.transform.rotation = this.transform.rotation;
                b_1.GetComponent<HarpyBulletCtrl>().Owner = this.gameObject;
                b_1.GetComponent<HarpyBulletCtrl>().Pool = this.Bullets;
                b_1.GetComponent<HarpyBulletCtrl>().Init(this.Target, 30f);
            }

            GameObject b_2 = this.Bullets.Alloc();
            if(b_2)
            {
                b_2.transform.position = this.transform.Find("wing2").position;
                b_2.transform.rotation = this.transform.rotation;
                b_2.GetComponent<HarpyBulletCtrl>().Owner = this.gameObject;
                b_2.GetComponent<HarpyBulletCtrl>().Pool = this.Bullets;
                b_2.GetComponent<HarpyBulletCtrl>().Init(this.Target, -30f);
            }

            // nState goes back to 0 after one frame, which leaves the poller free to pick a new
            // pattern.
            yield return null;

            this.info.nState = 0;
            this.GetComponent<Animator>().SetBool("att", false);
        }

        this.procCurrPattern = null;
    }

    #endregion
}

/*
 * Drives a monster that, once it has detected its target, chooses at random between a six-way
 * burst and backing away whenever it is not already firing or fleeing. Init builds a 12-bullet
 * pool and hands StateMachine and CheckArcState to ComeAnim. The poller stops any running pattern
 * and rolls 0 or 1. Fire is started only from nState 1, while RunAway is started when not already
 * fleeing. Fire's nState 2 and RunAway's bRunAway keep the poller from interrupting them, and each
 * coroutine clears procCurrPattern when it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;   // List

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 멈칫 하비
/// </summary>
public class Harpy3Ctrl : MonsterBase
{
    public override void Init()
    {
        this.info.fDefaultModeSpeed = 0.85f;
        // HP and max HP are set equal, so the monster starts at full health.
        this.info.fHP = this.info.fMaxHP = 60f;

        /////////////////////////////////////
        /// 공용 초기화처리
        ///
        this.Bullets.Init(3 * 4, this.MyOriBullets[0]); // 미리 12개를 만들어 둔다.
        // The 12-bullet pool is created here without a coroutine. It holds two of Fire's
        // six-bullet rings.
        base.Init();
        /////////////////////////////////////

        this.ComeAnim(this.StateMachine,
                      this.CheckArcState);
    }

    public override void CancelAllState()
    {
        // Stops the current pattern, then each coroutine in liUsedCoroutines, and empties that
        // list.
        this.CancelCurrentState();

        foreach (var iter in this.liUsedCoroutines)
            this.StopCoroutine(iter);
        this.liUsedCoroutines.Clear();
    }
    
    //////////////////////////////////////////////////////////////////////////////////////////
    protected override void MakeMonstersSequence()
    {
        // Registers one sequence in info.liSeq: TargetHomming for 2.5 s, then Fire for 2.5 s.
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> listSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        listSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        listSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
        this.info.liSeq.Add(listSeq);
    }

    protected override void ApplyData()
    {
    }

    /// <summary>
    /// Polls every frame for the monster's lifetime.
    /// </summary>
    IEnumerator CheckArcState()
    {
        while (true)
        {
            // 발견하면 랜덤 패턴 수행
            if (this.info.bDetected && this.info.nState != 2 && !this.info.bRunAway)
            {
                // Stops an unguarded pattern, for example TargetHomming, before rolling a new one.
                if (this.procCurrPattern != null)
                {
                    this.StopCoroutine(this.procCurrPattern);
                    this.procCurrPattern = null;
                }

                // The roll is 0 or 1. Case 0 fires only when nState is 1, so from other states
                // that frame starts nothing.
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
    /// nState 1 marks the monster as moving, which is the only state in which the poller will start
    /// Fire.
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
    /// Backs away along -vDir only while the target is detected. In every case it clears bRunAway
    /// and procCurrPattern at the end.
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

            // Six bullets 60° apart make a full ring that starts at vDir: 0°, 60° and on up to
            // 300°.
            float GAP = 60f;
            float ori_deg = 0f;

            SoundManager.Instance.Play("sfx_mon_attack_one_02");

            for (int i = 0; i < 1; i++)
            {
                // With a single pass (i = 0), this adds nothing, so the ring is not offset.
                ori_deg += 15f * i;
                for (int j = 0; j < 6; j++)
                {
                    GameObject bullet = this.Bullets.Alloc();
                    if (bullet)
                    {
                        float d = ori_deg + GAP * j;
                        Quaternion q = Quaternion.Euler(0f, 0f, d);
                        // The rotated vDir is normalized, so every bullet moves at 84 × 0.06 =
                        // 5.04.
                        Vector2 dir = (Vector2)(q * ((Vector3)this.info.vDir)).normalized;
                        bullet.GetComponent<BulletCtrl>().Pool = this.Bullets;
                        bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                        bullet.transform.position = this.transform.position;
                        // The bullet takes the ring angle itself as its rotation, not an angle
                        // relative to the monster's rotation.
                        bullet.transform.rotation = q;
                        bullet.GetComponent<LinearMovable>().velocity = dir * (84.0f * 0.06f);
                    }
                }

                yield return new WaitForSeconds(0.25f);
            }

            // The state is reset only after the 0.25 s wait, so the poller cannot start a new
            // pattern during the burst.
            this.info.nState = 0;
            this.GetComponent<Animator>().SetBool("att", false);
        }

        this.procCurrPattern = null;
    }
    #endregion
}

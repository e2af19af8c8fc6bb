/*
 * Drives a monster that, once it has detected its target, picks a random action on each frame it
 * is not firing or fleeing. CheckArcState stops any running pattern and rolls 0 or 1. On 0 it
 * starts Fire, but only from the moving state (nState 1). On 1 it starts RunAway. Fire sets nState
 * to 2 and RunAway sets bRunAway, and both of these block the poller until the coroutine ends.
 * Fire spreads five bullets in a fan around vDir, taken from a 10-bullet pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;   // List

using CodeStage.AntiCheat.ObscuredTypes;


/// <summary>
/// 폭격 하비 (하비2마리)
/// </summary>
public class Harpy2Ctrl : MonsterBase
{
    public override void Init()
    {
        // fHP and fMaxHP start equal, so the monster spawns at full health.
        this.info.fDefaultModeSpeed = 0.85f;
        this.info.fHP = this.info.fMaxHP = 60f;

        /////////////////////////////////////
        /// 공용 초기화처리
        ///
        StartCoroutine(this.Bullets.InitAsync(5 * 2, 5 * 2, this.MyOriBullets[0])); // 미리 10개만 만들어 둔다.
        // The 10-bullet pool requested just above holds two of Fire's five-bullet fans.
        base.Init();
        /////////////////////////////////////

        this.ComeAnim(this.StateMachine,
                      this.CheckArcState);
    }

    public override void CancelAllState()
    {
        // Stops the current pattern, then each recorded coroutine, and empties the list so its
        // handles are not stopped again.
        this.CancelCurrentState();

        foreach (var iter in this.liUsedCoroutines)
            this.StopCoroutine(iter);
        this.liUsedCoroutines.Clear();
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    protected override void MakeMonstersSequence()
    {
        // A single sequence is registered in info.liSeq: TargetHomming for 2.5 s, then Fire for
        // 2.5 s.
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> listSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        listSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        listSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
        this.info.liSeq.Add(listSeq);
    }

    /// <summary>
    /// Left empty, so no extra data is applied.
    /// </summary>
    protected override void ApplyData()
    {
    }

    IEnumerator CheckArcState()
    {
        while (true)
        {
            // 발견하면 랜덤 패턴 수행
            if (this.info.bDetected && this.info.nState != 2 && !this.info.bRunAway)
            {
                // Any pattern not protected by the guard, such as a TargetHomming in progress, is
                // stopped here before the roll.
                if (this.procCurrPattern != null)
                {
                    this.StopCoroutine(this.procCurrPattern);
                    this.procCurrPattern = null;
                }

                // The integer Range excludes its upper bound, so the roll is 0 or 1.
                int nRand = UnityEngine.Random.Range(0, 2);
                switch (nRand)
                {
                    case 0:
                        // From any state other than 1, case 0 starts nothing. The roll then
                        // repeats on the next frame.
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
    /// Sets nState to 1, the state that allows the poller's Fire branch, and moves along vDir for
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
    /// Runs only when the target is detected. bRunAway blocks the poller while the monster backs
    /// away along -vDir.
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
        // These reset in every case, including when nothing moved, so the poller can act again.
        this.info.bRunAway = false;
        this.procCurrPattern = null;
    }

    /// <summary>
    /// If attacking is not allowed, the coroutine waits one frame and ends.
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
            
            this.GetComponent<Animator>().SetBool("att", false);

            // bHumming stays false from the moment the volley starts until the end of the
            // one-second rest.
            this.info.bHumming = false;

            // The fan is centred on vDir: angles are -40 + 20 × j, giving -40°, -20°, 0°, 20° and
            // 40°.
            float GAP = 20f;
            float deg = -40f;

            Quaternion ori_q = this.transform.rotation;

            for (int i = 0; i < 1; i++)
            {
                Vector2 dir = this.info.vDir.normalized;

                for (int j = 0; j < 5; j++)
                {
                    float d = deg + GAP * j;
                    Vector2 b_dir = (Vector2)(Quaternion.Euler(0f, 0f, d) * ((Vector3)dir));
                    // Each bullet's rotation is the monster's rotation at fire time plus the same
                    // fan angle, so the sprite faces the way it travels.
                    Quaternion b_rot = ori_q * Quaternion.Euler(0f, 0f, d);
                    GameObject bullet = this.Bullets.Alloc();
                    if (bullet)
                    {
                        bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                        bullet.GetComponent<BulletCtrl>().Pool = this.Bullets;
                        bullet.transform.position = this.transform.position;
                        bullet.transform.rotation = b_rot;
                        // Speed is 84 × 0.06 = 5.04 along the normalized direction.
                        bullet.GetComponent<LinearMovable>().velocity = b_dir * (84.0f * 0.06f);
                    }
                }

                yield return new WaitForSeconds(0.25f);
            }
            // nState stays 2 through the 0.25 s and 1 s waits, which keeps the poller from
            // interrupting the volley.
            yield return new WaitForSeconds(1f);

            this.info.bHumming = true;
            this.info.nState = 0;
        }

        this.procCurrPattern = null;
    }
    #endregion
}

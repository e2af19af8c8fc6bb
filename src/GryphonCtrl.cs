/*
 * Drives one monster type. Init sets its speed and HP, starts filling a 27-bullet pool and runs
 * the shared base setup, then hands StateMachine and CheckMcgState to ComeAnim. CheckMcgState
 * polls every frame and starts Attack whenever no pattern is held in procCurrPattern, the target
 * is detected and the monster is not running away. Each pattern coroutine sets procCurrPattern
 * back to null as it ends, and that is what lets the poller start the next one. Fire launches 27
 * bullets along vDir, then re-aims them as three rotated rings of nine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;   // List

using CodeStage.AntiCheat.ObscuredTypes;


/// <summary>
/// 독수리
/// </summary>
public class GryphonCtrl : MonsterBase
{
    public override void Init()
    {
        // fHP and fMaxHP are assigned together, so the monster always starts at full health.
        this.info.fDefaultModeSpeed = 0.65f;
        this.info.fHP = this.info.fMaxHP = 60f;

        /////////////////////////////////////
        /// 공용 초기화처리
        ///
        StartCoroutine(this.Bullets.InitAsync(3 * 9, 3 * 9, this.MyOriBullets[0])); // 미리 27개를 만들어 둔다.
        // The 27-bullet pool requested just above is 3 rings of 9, which matches Fire. Fire
        // re-aims bullets by index, from 0 to 26.
        base.Init();
        /////////////////////////////////////

        this.ComeAnim(this.StateMachine,
                      this.CheckMcgState);
    }

    public override void CancelAllState()
    {
        // Stops the running pattern first, then every coroutine recorded in liUsedCoroutines.
        this.CancelCurrentState();

        foreach (var iter in this.liUsedCoroutines)
            this.StopCoroutine(iter);
        // Clearing the list means a later call does not stop the same handles a second time.
        this.liUsedCoroutines.Clear();
    }

    //////////////////////////////////////////////////////////////////////////////////////////
    protected override void MakeMonstersSequence()
    {
        // Each pair holds a pattern coroutine and the duration passed to it. The whole list is
        // added to info.liSeq as a single sequence: move for 1.5 s, then fire.
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> listSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        listSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 1.5f));
        listSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
        this.info.liSeq.Add(listSeq);
    }

    /// <summary>
    /// Left empty, so this monster applies no extra data.
    /// </summary>
    protected override void ApplyData()
    {
    }

    /// <summary>
    /// Runs for the monster's lifetime as a frame-by-frame poller, and yields once per frame.
    /// </summary>
    IEnumerator CheckMcgState()
    {
        while (true)
        {
            // All three conditions must hold together. While a pattern is still running,
            // procCurrPattern is non-null and the poller does nothing.
            if (this.procCurrPattern == null &&
                this.info.bDetected && this.info.bRunAway == false)
            {
                if (this.procCurrPattern != null)
                {
                    this.StopCoroutine(this.procCurrPattern);
                    this.procCurrPattern = null;
                }
                else
                {
                    // Attack clears procCurrPattern after its one-second wait. The poller can then
                    // start the next Attack on the following frame.
                    this.procCurrPattern = this.StartCoroutine(Attack(1.0f));
                }
            }

            yield return null;
        }
    }

    #region Pattern
    /// <summary>
    /// Sets nState to 1 and clears both attack bools, so the animator leaves its attack poses while
    /// the monster moves.
    /// </summary>
    IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;

        this.info.nState = 1;
        this.GetComponent<Animator>().SetBool("att", false);
        this.GetComponent<Animator>().SetBool("att2", false);

        while (timer < _during)
        {
            // The step is scaled by deltaTime, so the distance does not depend on frame rate. For
            // example, fRunSpeed 2 over 1.5 s moves 3 units along a unit-length vDir.
            this.transform.position = this.transform.position + (Vector3)this.info.vDir * (float)this.info.fRunSpeed * Time.deltaTime;

            timer += Time.deltaTime;
            yield return null;
        }
        this.procCurrPattern = null;
    }

    /// <summary>
    /// Moves opposite vDir only when the target is detected. In every case it finishes by clearing
    /// bRunAway and procCurrPattern.
    /// </summary>
    IEnumerator RunAway(float _during)
    {
        if (this.info.bDetected == true)
        {
            float timer = 0f;

            this.GetComponent<Animator>().SetBool("att", false);
            this.GetComponent<Animator>().SetBool("att2", false);

            // While bRunAway is true, the poller's condition fails and no new pattern starts.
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
    /// Holds the att bool for one second with nState 2, then resets the state to 0.
    /// </summary>
    IEnumerator Attack(float _during)
    {
        this.info.nState = 2;

        this.GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(1f);

        this.info.nState = 0;

        this.GetComponent<Animator>().SetBool("att", false);
        this.procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // When attacking is not allowed, the coroutine waits one frame and then falls through to
        // clear procCurrPattern.
        if (IsAttackableState() == false)
            yield return null;
        else
        {
            this.info.nState = 2;
            this.GetComponent<Animator>().SetBool("att2", true);
            yield return new WaitForSeconds(0.45f);

            this.info.nState = 0;
            this.GetComponent<Animator>().SetBool("att2", false);

            // The pool is released before the loop below allocates up to Bullets.Count bullets.
            this.Bullets.AllFree();


            SoundManager.Instance.Play("sfx_mon_attack_one_01");

            // Every bullet leaves from the monster's position along vDir at speed 84 × 0.06 =
            // 5.04.
            var bullet_dir = this.info.vDir;
            for (int i = 0; i < this.Bullets.Count; i++)
            {
                GameObject bullet = this.Bullets.Alloc();
                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Pool = this.Bullets;
                    bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    bullet.transform.position = this.transform.position;
                    bullet.transform.rotation = this.transform.rotation;
                    bullet.GetComponent<LinearMovable>().velocity = bullet_dir * (84.0f * 0.06f);
                }
            }

            // After 0.01 s the same bullets are re-aimed by pool index. Bullets whose ring has not
            // come up yet keep their vDir velocity until then.
            yield return new WaitForSeconds(0.01f);

            // Nine directions 40° apart cover the full circle: 0°, 40° and on up to 320°. Each
            // ring starts 10.5° further round, so the rings begin at 0°, 10.5° and 21°.
            float GAP = 40f;
            float deg = 0f;
            int nCount = 0;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    float d = deg + GAP * j;
                    Vector2 dir = (Vector2)(Quaternion.Euler(0f, 0f, d) * ((Vector3)Vector2.right));
                    // nCount advances only when Get returns a bullet. If a slot is empty, later
                    // directions move onto the next index.
                    GameObject b = this.Bullets.Get(nCount);
                    if (b)
                    {
                        b.GetComponent<LinearMovable>().velocity = dir * (84.0f * 0.06f);
                        nCount++;
                    }
                }
                deg += 10.5f;
                yield return new WaitForSeconds(0.25f);
            }
            
            // A 2.5 s rest before procCurrPattern is cleared keeps the poller from starting
            // another pattern straight away.
            yield return new WaitForSeconds(2.5f);
        }

        this.procCurrPattern = null;
    }
    #endregion
}

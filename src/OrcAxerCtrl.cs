/*
 * Runs an orc monster with 60 HP and a 42-bullet pool that repeats one attack sequence. The
 * sequence is a 1.5 s walk toward the target, a spinning burst of bullet rings, then twice more a
 * walk followed by a line volley. Each pattern is a coroutine that sets info.nState (1 walking, 2
 * attacking) and info.bHumming while it runs. On exit it clears procCurrPattern. Every attack
 * frees the whole bullet pool before spawning, and the pool is freed again before death.
 */
using System.Collections;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class OrcAxerCtrl : MonsterBase
{
    /// <summary>
    /// The pool holds 42 bullets, which is exactly what SpinBullets spawns: 7 rings × 6 bullets.
    /// </summary>
    override public void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 60;
        Bullets.Init(42, MyOriBullets[0]);
        base.Init();

        ComeAnim(StateMachine, CheckMcgState);

        SoundManager.Instance.Play("sfx_boss_middle_02");
    }

    public override void CancelAllState()
    {
        // Every tracked coroutine is stopped, then the list is emptied so the same handles are not
        // stopped a second time on a later cancel.
        CancelCurrentState();

        // call stop smart
        foreach (Coroutine i in liUsedCoroutines)
        {
            StopCoroutine(i);
        }
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        Bullets.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>> newList =
                                new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>>();
        // The six entries alternate a 1.5 homing step with an attack: one spin burst, then two
        // line volleys.
        newList.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 1.5f));
        newList.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(SpinBullets, 5.5f));

        newList.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 1.5f));
        newList.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 3.5f));

        newList.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 1.5f));
        newList.Add(new System.Collections.Generic.KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 3.5f));

        info.liSeq.Add(newList);
    }

    override protected void ApplyData()
    {
        // do nothing //
    }

    /// <summary>
    /// Only yields each frame and performs no per-frame checks of its own.
    /// </summary>
    IEnumerator CheckMcgState()
    {
        while (true)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Moves along info.vDir at info.fRunSpeed scaled by deltaTime. The loop stops on the first
    /// frame where the accumulated time reaches _during.
    /// </summary>
    IEnumerator TargetHomming(float _during)
    {
        float timer = 0;
        info.nState = 1;// walk

        while (timer < _during)
        {
            transform.position
                = transform.position + ((Vector3)(info.vDir * info.fRunSpeed) * Time.deltaTime);
            timer += Time.deltaTime;

            yield return null;
        }

        procCurrPattern = null;
    }

    /// <summary>
    /// Moves only when a target is detected. Either way it clears bRunAway and procCurrPattern on
    /// exit.
    /// </summary>
    IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0;
            info.bRunAway = true;
            info.nState = 1;// walk

            while (timer < _during)
            {
                transform.position
                    = transform.position + ((Vector3)(-info.vDir * info.fRunSpeed) * Time.deltaTime);
                timer += Time.deltaTime;

                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator SpinBullets(float _during)
    {
        info.bHumming = false;
        info.nState = 2;// att state
        // Freeing the whole pool first leaves room for a full 42-bullet burst. Alloc can still
        // return null, which the check below skips.
        Bullets.AllFree();

        GetComponent<Animator>().SetBool("att2", true);

        yield return new WaitForSeconds(0.4f);

        float RowCount = 1;
        // tslice = 1 / 5 = 0.2 s between rings, so 7 rings take about 1.4 s after the 0.4 s
        // wind-up.
        float tslice = RowCount / (float)5;
        // Spin runs alongside this coroutine for 1.5 s and is not waited on.
        StartCoroutine(Spin((float)RowCount + 0.5f));

        float slice = 60;
        float deg = 0;
        float add = 0;

        // The center is captured once, so every ring spawns around the position held when the
        // burst began.
        Vector2 center = transform.position;

        for (int i = 0; i < 7; i++)
        {
            SoundManager.Instance.Play("sfx_mon_attack_dia_02");

            for (int j = 0; j < 6; j++)
            {
                // Six bullets sit 60° apart, and each ring is shifted 15° further. Ring 0 is at 0,
                // 60, …, 300; ring 1 is at 15, 75, …, 315.
                deg = slice * j + add;

                Quaternion q
                    = Quaternion.Euler(0, 0, deg);
                Vector2 dir = (q * Vector2.right).normalized;
                // Each bullet spawns 2.5 / 2 = 1.25 units out from the center along its own
                // direction.
                Vector2 newCenter = center + (dir * (float)2.5 / (float)2);

                GameObject newBullet = Bullets.Alloc();
                if (newBullet != null)
                {
                    newBullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    newBullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    newBullet.transform.position = newCenter;
                    newBullet.transform.rotation = q;
                    // Speed is 5 × 0.84 × 1.2 = 5.04 units per second, outward.
                    newBullet.GetComponent<LinearMovable>().velocity = dir * (5 * 0.84f * 1.2f);
                }
            }

            add += 15;
            yield return new WaitForSeconds(tslice);
        }
        GetComponent<Animator>().SetBool("att2", false);

        yield return null;
        info.bHumming = true;
        info.nState = 1;// humming
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // These are local offsets at x 0.5 with y from -3.75 to 3.75 in 1.5 steps, forming a
        // six-bullet line across the facing. They are rotated by q before use.
        Vector2[] shape = 
        {
            new Vector3(0.5f, -3.75f),
            new Vector3(0.5f, -2.25f),
            new Vector3(0.5f, -0.75f),
            new Vector3(0.5f, 0.75f),
            new Vector3(0.5f, 2.25f),
            new Vector3(0.5f, 3.75f)
        };

        info.bHumming = false;
        info.nState = 2;// att state
        Bullets.AllFree();

        GetComponent<Animator>().SetBool("att", true);

        yield return new WaitForSeconds(0.2f);

        Vector2 center = transform.position;
        // Heading and rotation are read once after the wind-up, so the whole volley keeps one
        // direction even if the monster turns.
        Vector2 dir = info.vDir.normalized;
        Quaternion q = transform.rotation;

        SoundManager.Instance.Play("sfx_mon_attack_dia_02");

        for (int i = 0; i < 6; i++)
        {
            Vector2 newCenter = center + (Vector2)(q * shape[i]);
            GameObject newBullet = Bullets.Alloc();
            if (newBullet != null)
            {
                newBullet.GetComponent<BulletCtrl>().Pool = Bullets;
                newBullet.GetComponent<BulletCtrl>().Owner = gameObject;
                newBullet.transform.position = newCenter;
                newBullet.transform.rotation = q;
            }
            yield return new WaitForSeconds(0.1f);
        }

        // Launches pool entries 0 to 5 one at a time, 0.1 s apart, at 9.04 units per second along
        // dir.
        for (int i = 0; i < 6; i++)
        {
            GameObject newBullet = Bullets.Get(i);
            if (newBullet != null)
            {
                newBullet.GetComponent<LinearMovable>().velocity
                    = dir * 9.04f;
            }
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;
        GetComponent<Animator>().SetBool("att", false);
        info.nState = 1;
        info.bHumming = true;
        procCurrPattern = null;
    }

    /// <summary>
    /// Turns the monster at 180° per second. For the 1.5 s passed by SpinBullets that is about
    /// 270°, and the rotation is left where it stops.
    /// </summary>
    IEnumerator Spin(float _mtimer)
    {
        float timer = 0;
        float spinspeed = 180.0f;
        float deg = 0;

        while (timer < _mtimer)
        {
            yield return null;
            timer += Time.deltaTime;

            deg += spinspeed * Time.deltaTime;
            transform.rotation = Quaternion.Euler(0, 0, deg);
        }
    }
}

/*
 * Drives a 20-HP monster whose attack sprays two short sweeps of bullets from 30 degrees either
 * side of its heading, curving inward, and repeats this twice. Once the target is detected,
 * CheckMcgState interrupts the walking pattern and randomly starts Fire or RunAway. Those two hold
 * info.nState or info.bRunAway so they are not interrupted. Fire launches Spiral and Spiral_Back
 * as separate coroutines, so bullets keep coming after Fire itself has returned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class TrollMgcCtrl : MonsterBase
{
    public override void Init()
    {        
        info.fDefaultModeSpeed = 0.6f;

        info.fHP = info.fMaxHP = 20;

        // Twelve bullets match one Fire: two rounds of two sweeps of three bullets each.
        StartCoroutine(Bullets.InitAsync(12, 12, MyOriBullets[0]));

        base.Init();

        ComeAnim(new System.Func<IEnumerator>(StateMachine), new System.Func<IEnumerator>(CheckMcgState));
    }

    public override void CancelAllState()
    {
        // Stops the tracked coroutines too and clears the list so the handles are not reused.
        CancelCurrentState();

        foreach (Coroutine co in liUsedCoroutines)
        {
            StopCoroutine(co);
        }

        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liState = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        // Home for 2.5, then fire for 2.5, added to info.liSeq as one step.
        liState.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        liState.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(liState);
    }

    protected override void ApplyData()
    {
    }

    /// <summary>
    /// Each frame, while detected, not fleeing and not attacking, stops the current pattern and
    /// flips a coin. A 0 fires only in RUN, and a 1 flees; a 0 outside RUN leaves no pattern until
    /// the next roll.
    /// </summary>
    IEnumerator CheckMcgState()
    {
        while (true)
        {
            if (info.bDetected && false == info.bRunAway && info.nState != (int)MonsterState.ATTACK)
            {
                if (null != procCurrPattern)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }


                switch (Random.Range(0, 2))
                {
                    case 0:
                        if (info.nState == (int)MonsterState.RUN)
                        {
                            procCurrPattern = StartCoroutine(Fire(2.5f));
                        }
                        break;

                    case 1:
                        if (false == info.bRunAway)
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

        info.nState = (int)MonsterState.RUN;

        // Steps along the current vDir at fRunSpeed per second for _during seconds of frame time.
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
        // If the target is not detected, it skips straight to the resets below.
        if (info.bDetected)
        {
            float timer = 0.0f;

            info.bRunAway = true;
            info.nState = (int)MonsterState.RUN;

            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }

        // Reset on both paths so the checker can interrupt again.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        if (false == IsAttackableState())
        {
            yield return null;
        }
        else
        {
            // After the first round's 0.2 s wait nothing yields, so the second round's Spiral
            // starts in the same frame as the first round's Spiral_Back.
            for (int i=0;i<2;++i)
            {
                info.nState = (int)MonsterState.ATTACK;

                GetComponent<Animator>().SetBool("att", true);

                SoundManager.Instance.Play("sfx_mon_attack_one_01");

                // Heading of vDir in 0 to 360 degrees; Vector2.Angle is unsigned, so headings
                // below the x axis are mirrored, for example (0, -1) becomes 270.
                float start_deg = info.vDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);

                // The sweeps are not stored in procCurrPattern, so stopping the pattern leaves
                // them running.
                StartCoroutine(Spiral(start_deg - 30));

                yield return new WaitForSeconds(0.2f);

                StartCoroutine(Spiral_Back(start_deg + 30));

                // No yield lies between this and the next round's ATTACK, so the checker only sees
                // NONE after the last round.
                info.nState = (int)MonsterState.NONE;

                GetComponent<Animator>().SetBool("att", false);
            }
        }

        procCurrPattern = null;
    }

    IEnumerator Spiral(float _create_deg)
    {
        float start_deg = 0.0f;
        float create_deg = _create_deg;

        for (int i=0;i<3;++i)
        {
            // With _create_deg = s the three bullets head at s, s+21 and s+27. Step 0 gives s,
            // then create_deg gains 15, since i % 10 is 0 only at i = 0 here, while start_deg adds
            // 1.5 and the 4.5 term adds 4.5 per step.
            float deg = create_deg + start_deg + 4.5f * i;
            Vector2 velocity = (Vector2)(Quaternion.Euler(0, 0, deg) * Vector2.right);

            GameObject bullet = Bullets.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.transform.position = transform.position;   
                bullet.GetComponent<LinearMovable>().velocity = velocity * BULLET_SPEED;
            }

            start_deg += 1.5f;
            if ((i % 10) == 0)
            {
                create_deg += 15;
            }

            // Bullets leave 0.1 s apart, so one sweep spans about 0.3 s.
            yield return new WaitForSeconds(0.1f);
        }
    }

    IEnumerator Spiral_Back(float _create_deg)
    {
        float start_deg = 0.0f;
        float create_deg = _create_deg;

        for (int i = 0; i < 3; ++i)
        {
            // Mirror of Spiral: with _create_deg = t the bullets head at t, t-21 and t-27.
            float deg = create_deg + start_deg - 4.5f * i;
            Vector2 velocity = (Vector2)(Quaternion.Euler(0, 0, deg) * Vector2.right);

            GameObject bullet = Bullets.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.transform.position = transform.position;
                bullet.GetComponent<LinearMovable>().velocity = velocity * BULLET_SPEED;
            }

            start_deg -= 1.5f;
            if ((i % 10) == 0)
            {
                create_deg -= 15;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }
}

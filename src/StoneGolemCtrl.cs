/*
 * Drives a 60-HP monster that walks along info.vDir and throws two arm projectiles per attack.
 * Once the target is detected, a per-frame check keeps cutting off the current pattern and starts
 * firing or backing away instead. Init fills two bullet pools, then hands StateMachine and
 * CheckArcState to ComeAnim. The patterns share procCurrPattern, info.nState and info.bRunAway.
 * Fire holds ATTACK and RunAway holds bRunAway while they run, which keeps CheckArcState from
 * cutting them short, and each clears procCurrPattern when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class StoneGolemCtrl : MonsterBase
{
    /// <summary>
    /// Second pool, allocated from only by Boom for its four-way burst; Bullets holds the arm
    /// projectiles thrown by Fire.
    /// </summary>
    ObjectPool Bullet2s = new ObjectPool();

    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;

        info.fHP = info.fMaxHP = 60;

        // Four arm bullets while each Fire takes two; Fire checks every Alloc result and skips a
        // bullet it cannot get.
        Bullets.Init(4, MyOriBullets[0], null);

        // Filled by a coroutine, so this pool's setup can carry on past the end of Init.
        StartCoroutine(Bullet2s.InitAsync(16, 16, MyOriBullets[1]));

        base.Init();

        // Both coroutines are passed as factories, so ComeAnim decides when they actually start.
        ComeAnim(new System.Func<IEnumerator>(StateMachine), new System.Func<IEnumerator>(CheckArcState));
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        // Tracked coroutines are stopped too, and the list is emptied so a later cancel does not
        // stop the same handles again.
        foreach (Coroutine co in liUsedCoroutines)
        {
            StopCoroutine(co);
        }

        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        // Returns the projectiles of both pools before death, so none stay in flight with this
        // object as Owner.
        Bullets.AllFree();
        Bullet2s.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liState = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        // One sequence step: home for 2.5, then fire for 2.5, with each duration held as an
        // ObscuredFloat.
        liState.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        liState.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(liState);
    }

    protected override void ApplyData()
    {
    }

    /// <summary>
    /// Each frame while detected and not firing or fleeing, aborts the running pattern and randomly
    /// starts firing (only while running) or fleeing (only if not already fleeing).
    /// </summary>
    IEnumerator CheckArcState()
    {
        while (true)
        {
            if (info.bDetected && info.nState != (int)MonsterState.ATTACK && false == info.bRunAway)
            {
                if (null != procCurrPattern)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // Integer Random.Range excludes the upper bound, so 0 and 1 are equally likely.
                // Rolling 0 outside RUN starts nothing, which leaves no pattern running until the
                // next frame's roll.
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

        // Steps along the current info.vDir at fRunSpeed per second, rereading vDir each frame,
        // until _during seconds of frame time have passed.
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
        // If the target is not detected when this starts, there is no movement, only the flag
        // resets below.
        if (info.bDetected)
        {
            float timer = 0.0f;
                      

            info.bRunAway = true;
            info.nState = (int)MonsterState.RUN;

            while (timer < _during)
            {
                // Same step as TargetHomming but along -vDir, so the monster backs away from its
                // heading.
                transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }

        // Cleared on both paths, so CheckArcState can interrupt and reroll again.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // When not attackable, it waits one frame and ends without firing.
        if (false == IsAttackableState())
        {
            yield return null;
        }
        else
        {
            // ATTACK, held across both throws, keeps CheckArcState from stopping the volley during
            // the 0.7 s gap.
            info.nState = (int)MonsterState.ATTACK;

            GetComponent<Animator>().SetBool("att", true);

            SoundManager.Instance.Play("sfx_mon_spin_01");

            GameObject bullet = Bullets.Alloc();
            if (bullet)
            {
                bullet.GetComponent<StoneGolemArmBulletCtrl>().Pool = Bullets;
                bullet.GetComponent<StoneGolemArmBulletCtrl>().Owner = gameObject;
                bullet.transform.position = transform.Find("Weapon").position;
                bullet.transform.rotation = transform.rotation;
                bullet.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
            }

            // The second arm is thrown 0.7 s after the first, from the other weapon child, at the
            // same 5.04 times vDir.
            yield return new WaitForSeconds(0.7f);

            bullet = Bullets.Alloc();
            if (bullet)
            {
                bullet.GetComponent<StoneGolemArmBulletCtrl>().Pool = Bullets;
                bullet.GetComponent<StoneGolemArmBulletCtrl>().Owner = gameObject;
                bullet.transform.position = transform.Find("Weapon (1)").position;
                bullet.transform.rotation = transform.rotation;
                bullet.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
            }

            yield return null;

            // Ends in NONE rather than RUN, so the checker's fire branch waits for something to
            // set RUN again.
            info.nState = (int)MonsterState.NONE;

            GetComponent<Animator>().SetBool("att", false);
        }

        procCurrPattern = null;
    }

    IEnumerator Boom(Vector3 _center)
    {
        // Fans four bullets out of _center at -30, -10, 10 and 30 degrees around the direction
        // from _center to Target.
        Vector2 vExplosionToTarget = (Target.transform.position - _center).normalized;
        float start_wide_deg = -30;
        float wide_deg = 20;
        SoundManager.Instance.Play("sfx_mon_attack_dia_02");

        for (int i=0;i<4;++i)
        {
            float deg = start_wide_deg + wide_deg * i;
            Vector2 dir = Quaternion.Euler(0, 0, deg) * vExplosionToTarget;

            // Vector2.Angle is unsigned, 0 to 180, so downward directions are mirrored into 180 to
            // 360. For example, (0, -1) gives 90, then 270.
            float cur_deg = dir.y < 0 ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);


            GameObject bullet = Bullet2s.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = Bullet2s;
                bullet.transform.position = _center;
                bullet.transform.rotation = Quaternion.Euler(0, 0, cur_deg);
                bullet.GetComponent<LinearMovable>().velocity = dir * BULLET_SPEED;
            }
        }

        yield return null;
    }
}

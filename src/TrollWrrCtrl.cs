/*
 * Controls a 20-HP monster that walks along info.vDir. Once the target is detected, CheckWrrState
 * drives it into a loop of wind-up-and-throw attacks. Attack holds ATTACK through a 1 s wind-up
 * and a 2 s recovery, then sets RUN. The checker reads that on the next frame and starts the next
 * Attack, stopping whatever pattern was running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class TrollWrrCtrl : MonsterBase
{
    public override void Init()
    {        
        info.fDefaultModeSpeed = 0.85f;

        info.fHP = info.fMaxHP = 20;

        base.Init();

        // Filled after base.Init and by a coroutine, so the pool's setup can run on past Init.
        StartCoroutine(Bullets.InitAsync(8, 8, MyOriBullets[0]));

        ComeAnim(new System.Func<IEnumerator>(StateMachine), new System.Func<IEnumerator>(CheckWrrState));
    }

    public override void CancelAllState()
    {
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

        // Home for 2.5, then attack for 2.5, as one step of info.liSeq.
        liState.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        liState.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Attack, 2.5f));

        info.liSeq.Add(liState);
    }

    protected override void ApplyData()
    {        
    }

    // FSM
    IEnumerator CheckWrrState()
    {
        while (true)
        {
            // An attack under way is left to finish: it winds up 1 s before it throws.
            if (info.bDetected && info.nState != (int)MonsterState.ATTACK)
            {
                if (null != procCurrPattern)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // Only RUN starts an attack, so a detected monster in any other non-ATTACK state
                // is left with no pattern.
                if ( info.nState == (int)MonsterState.RUN )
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
        
        // Steps along the current vDir at fRunSpeed per second for _during seconds of frame time.
        info.nState = (int)MonsterState.RUN;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    IEnumerator Attack(float _during)
    {
        if (false == IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = (int)MonsterState.ATTACK;

            //simulated attack time delay            
            GetComponent<Animator>().SetBool("att", true);            

            yield return new WaitForSeconds(1.0f);

            GetComponent<Animator>().SetBool("att", false);

            // Bullets from the previous throw are recalled before the four new ones are drawn from
            // the pool of 8.
            Bullets.AllFree();

            float degInterval = 15.0f;
            // Angles are -10, 5, 20 and 35 degrees from the normalized heading; normalizing keeps
            // each bullet at BULLET_SPEED whatever the length of vDir.
            float degStart = -10;            

            Vector2 vDir = info.vDir.normalized;

            SoundManager.Instance.Play("sfx_mon_attack_one_01");

            for (int i=0;i< 4;++i)
            {
                GameObject bullet = Bullets.Alloc();
                float deg = degStart + degInterval * i;
                Vector2 velocity = (Quaternion.Euler(0, 0, deg) * vDir);

                // Vector2.Angle is unsigned, so downward velocities are mirrored into 180 to 360
                // to give the sprite's full rotation.
                float cur_deg = velocity.y < 0 ? 360 - Vector2.Angle(Vector2.right, velocity) : Vector2.Angle(Vector2.right, velocity);

                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet.transform.position = transform.position;
                    bullet.transform.rotation = Quaternion.Euler(0, 0, cur_deg);
                    bullet.GetComponent<LinearMovable>().velocity = velocity * BULLET_SPEED;
                    // Each bullet also spins one full turn per second while it flies.
                    bullet.GetComponent<LinearRotatable>().angularVelocity = 360.0f;
                }
            }

            yield return new WaitForSeconds(2);

            // RUN rather than NONE, so the checker restarts Attack on the next frame while the
            // target stays detected, a cycle of about 3 s.
            info.nState = (int)MonsterState.RUN;
        }

        procCurrPattern = null;
    }
}

/*
 * Drives a monster that chains short melee swipes while the target is detected, and whose Fire
 * pattern shoots a four-bullet fan at the end of a wind-up. CheckArcState starts Attack through
 * procCurrPattern whenever bRunAway is false and no swipe is running. Each swipe holds the "att"
 * animator flag for 0.35 s. TargetHomming and Fire are paired with 2.5 each in the list added to
 * info.liSeq.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

public class FireBearCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 60;

        // Eight entries hold two four-bullet volleys.
        StartCoroutine(Bullets.InitAsync(8, 8, MyOriBullets[0]));
        base.Init();

        ComeAnim(StateMachine, CheckArcState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        for (int i = 0; i < liUsedCoroutines.Count; ++i)
        {
            StopCoroutine(liUsedCoroutines[i]);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liKVPSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        liKVPSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
        liKVPSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f));
        info.liSeq.Add(liKVPSeq);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckArcState()
    {
        while (true)
        {
            if (info.bDetected)
            {
                if (info.bRunAway == false && info.nState != 2)
                {
                    if (procCurrPattern != null)
                    {
                        StopCoroutine(procCurrPattern);
                        procCurrPattern = null;
                    }
                    // A running swipe (state 2) is left to finish before the next one starts.
                    procCurrPattern = StartCoroutine(Attack(1.5f));
                }

            }

            yield return null;
        }
    }

    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0;
        info.nState = 1;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;

            yield return null;
        }

        procCurrPattern = null;
    }

    private IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0;

            info.bRunAway = true;
            info.nState = 1;

            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;

                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    private IEnumerator Attack(float _during)
    {
        // The swipe lasts a fixed 0.35 s. Resetting to state 0 reopens CheckArcState, which starts
        // the next swipe on the following frame while the target stays detected.
        info.nState = 2;
        GetComponent<Animator>().SetBool("att", true);

        yield return new WaitForSeconds(0.35f);

        info.nState = 0;
        GetComponent<Animator>().SetBool("att", false);

        procCurrPattern = null;
    }

    private IEnumerator Fire(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = 2;
            GetComponent<Animator>().SetBool("att", true);

            // Bullets are reclaimed only once IsAllUsed reports the pool full, so earlier shots
            // stay in flight until then.
            if (Bullets.IsAllUsed() == true)
            {
                Bullets.AllFree();
            }

            // Shots leave after the 0.35 s wind-up, from the position and vDir at that moment.
            yield return new WaitForSeconds(0.35f);

            info.nState = 0;
            GetComponent<Animator>().SetBool("att", false);


            SoundManager.Instance.Play("sfx_mon_attack_one_02");

            float unit_deg = 15;
            // Starting at -30 in 15-degree steps gives -30, -15, 0 and 15: one shot flies straight
            // at the player.
            float start_deg = -unit_deg * 2;
            Vector2 dir = info.vDir;

            for (int i = 0; i < 4; ++i)
            {
                float dd = start_deg + unit_deg * i;

                // Each shot's direction is vDir rotated by dd, so its speed is 5.04 times the
                // length of vDir.
                Vector2 dir_temp = Quaternion.Euler(0, 0, dd) * dir;
                
                // This is dir_temp's angle from +x over 0 to 360, used only for the sprite's
                // rotation. For example, vDir (1,0) with dd -30 gives 360 - 30 = 330.
                float deg =
                dir_temp.y < 0 ?
                360 - Vector2.Angle(Vector2.right, dir_temp) :
                Vector2.Angle(Vector2.right, dir_temp);


                GameObject go = Bullets.Alloc(i);

                if (!!go)
                {
                    go.GetComponent<FireBearBulletCtrl>().Owner = gameObject;
                    go.GetComponent<FireBearBulletCtrl>().Pool = Bullets;

                    go.transform.position = transform.position;

                    go.transform.rotation = Quaternion.Euler(0, 0, deg);
                    go.GetComponent<LinearMovable>().velocity = dir_temp * 5.04f;
                }
            }

            // If the target is detected, CheckArcState sees state 0 and replaces this wait with a
            // swipe on the next frame.
            yield return new WaitForSeconds(_during);
        }

        procCurrPattern = null;
    }
}

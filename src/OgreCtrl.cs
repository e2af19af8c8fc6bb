/*
 * Drives a monster that follows a sequence of homing and then attacking, while a watcher coroutine
 * checks detection and breaks in with a random attack or retreat. The coroutines share
 * info.nState, info.bRunAway and procCurrPattern, and each pattern clears procCurrPattern when it
 * ends. An attack places one pooled OgreEffectCtrl object on the monster's own position and
 * rotation and gives it no velocity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


//  Don't Modify this script!!!
public class OgreCtrl : MonsterBase
{
    public  override    void        Init()
    {
        //  각 몬스터들의 스텟;
        info.fDefaultModeSpeed = 0.6f;
        // The chained assignment starts the monster at full health, 20 of 20.
        info.fHP = info.fMaxHP = 20;
        // Builds a pool of five from the first prefab before base.Init runs.
        Bullets.Init(5, MyOriBullets[0], null);


        // Should call this...
        base.Init();


        //  Pattern를 동시에 실행시켜준다(유니크한 패턴);
        ComeAnim(new System.Func<IEnumerator>[] {
                                              StateMachine               //  isAttackable 변수의 상태를 파악한다;
                                            , CheckMcgState     });    //  시선처리를 여기서한다;
    }

    public  override    void        CancelAllState()
    {
        //  Don't Modify this function!!!
        CancelCurrentState();

        // Every recorded coroutine is stopped and the list is emptied, so a second call has
        // nothing left to stop.
        foreach (Coroutine proc in liUsedCoroutines)
        {
            StopCoroutine(proc);
        }
        liUsedCoroutines.Clear();
    }

    protected override void        MakeMonstersSequence()
    {
        // One step of the sequence: home for 2.5 seconds, then call Fire with 2.5 as its duration.
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> _lis = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        _lis.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        _lis.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));

        info.liSeq.Add(_lis);
    }

    protected override void        ApplyData()
    {
    }

    /// <summary>
    /// While detected and no retreat or attack is in progress, the current pattern is stopped each
    /// frame and Fire or RunAway is chosen at random.
    /// </summary>
    IEnumerator                               CheckMcgState()
    {
        while (true)
        {
            if (info.bDetected && !info.bRunAway && info.nState != (int)eMONN_STATE.ATTACK)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // Integer Random.Range excludes 2, so the roll is 0 or 1 with even odds.
                int IsBlocked = Random.Range(0, 2);
                switch (IsBlocked)
                {
                    case 0:
                        // Fire is started only from RUN; in any other state nothing starts, and
                        // the roll repeats next frame.
                        if (info.nState == (int)eMONN_STATE.RUN)
                            procCurrPattern = StartCoroutine(Fire(2.5f));
                        break;
                    case 1:
                        // The outer check already needs bRunAway false, so this branch always
                        // starts RunAway.
                        if (!info.bRunAway)
                            procCurrPattern = StartCoroutine(RunAway(1.5f)); // run away
                        break;
                }
            }

            yield return null;
        }
    }


    IEnumerator                               TargetHomming(float _during)
    {
        float timer = 0;
        info.nState = (int)eMONN_STATE.RUN;
        while (timer < _during)
        {
            // With a unit vDir and fRunSpeed 2, 2.5 seconds of homing covers about 5 units.
            transform.position += (Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;

            timer = timer + Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator                               RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0;
            // Setting bRunAway blocks the watcher until the retreat ends.
            info.bRunAway = true;
            info.nState = (int)eMONN_STATE.RUN;
            while (timer < _during)
            {
                transform.position += -(Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;

                timer = timer + Time.deltaTime;
                yield return null;
            }
        }

        // Cleared even when nothing moved; a real retreat leaves nState at RUN, which makes Fire
        // possible on a later roll.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator                               Fire(float _during)
    {
        if (IsAttackableState())
        {
            info.nState = (int)eMONN_STATE.ATTACK;

            GetComponent<Animator>().SetBool("att", true); // this thing must be called once...
            SoundManager.Instance.Play("sfx_mon_attack_one_01");

            GameObject attack = Bullets.Alloc();
            if (attack)
            {
                attack.GetComponent<OgreEffectCtrl>().Pool = Bullets;
                attack.GetComponent<OgreEffectCtrl>().Owner = gameObject;
                // Init runs before position and rotation are set, so it sees the object's previous
                // placement.
                attack.GetComponent<OgreEffectCtrl>().Init();

                attack.transform.position = transform.position;
                attack.transform.rotation = transform.rotation;
             }

            // nState stays ATTACK for 1.01 seconds, the window in which MonsterWeapon damages a
            // touching player.
            yield return new WaitForSeconds(1.01f);


            info.nState = (int)eMONN_STATE.IDLE;
            GetComponent<Animator>().SetBool("att", false); // this thing must be called once...
        }
        else
        {
            yield return null;
        }


        procCurrPattern = null;
    }

}

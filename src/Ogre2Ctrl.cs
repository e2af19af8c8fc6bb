/*
 * Drives a monster that follows a sequence of homing and then firing, while a watcher coroutine
 * checks detection and breaks in with a random shot or retreat. The coroutines coordinate only
 * through info.nState, info.bRunAway and procCurrPattern, and each pattern clears procCurrPattern
 * when it ends. Each shot takes one pooled bullet that carries OgreBullet2Ctrl and flies straight
 * along info.vDir.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


//  Don't Modify this script!!!
public class Ogre2Ctrl : MonsterBase
{
    public  override    void        Init()
    {
        //  각 몬스터들의 스텟;
        info.fDefaultModeSpeed = 0.6f;
        // The chained assignment starts the monster at full health, 20 of 20.
        info.fHP = info.fMaxHP = 20;
        // Builds a pool of five from the first prefab; the stats and the pool are filled in before
        // base.Init runs.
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

        // Every coroutine recorded in liUsedCoroutines is stopped and the list is emptied, so a
        // second call has nothing left to stop.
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
    /// Runs every frame while detected and no retreat or attack is in progress: cancels the current
    /// pattern, then picks Fire or RunAway at random.
    /// </summary>
    IEnumerator                               CheckMcgState()
    {
        while(true)
        {
            if(info.bDetected && !info.bRunAway && info.nState != (int)eMONN_STATE.ATTACK)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // Integer Random.Range excludes the upper bound, so the roll is 0 or 1 with even
                // odds.
                int IsBlocked = Random.Range(0, 2);
                switch(IsBlocked)
                {
                    case 0:
                        // Fire starts only from RUN, which TargetHomming and RunAway leave behind.
                        // In any other state this frame starts nothing, and the roll repeats next
                        // frame.
                        if (info.nState == (int)eMONN_STATE.RUN)
                            procCurrPattern = StartCoroutine(Fire(2.5f));
                        break;
                    case 1:
                        // The outer check already requires bRunAway to be false, so a roll of 1
                        // always starts RunAway.
                        if (!info.bRunAway)
                            procCurrPattern = StartCoroutine(RunAway(1.5f));// run away
                        break;
                }
            }

            yield return null;
        }
    }

    IEnumerator                               TargetHomming(float _during)
    {
        float   timer = 0;
        info.nState = (int)eMONN_STATE.RUN;
        while (timer < _during)
        {
            // Moves fRunSpeed times the length of vDir per second; with a unit vDir and speed 2,
            // 2.5 seconds covers about 5 units.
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
            float   timer = 0;
            // Setting bRunAway shuts out CheckMcgState, so the watcher cannot cut the retreat
            // short.
            info.bRunAway = true;
            info.nState = (int)eMONN_STATE.RUN;
            while (timer < _during)
            {
                transform.position += -(Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;

                timer = timer + Time.deltaTime;
                yield return null;
            }
        }

        // This is cleared even when nothing moved; after a retreat, nState is still RUN, so the
        // watcher may choose Fire next.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator                               Fire(float _during)
    {
        if (IsAttackableState())
        {
            info.nState = (int)eMONN_STATE.ATTACK;

            GetComponent<Animator>().SetBool("att", true); // this thing must be called once...
            SoundManager.Instance.Play("sfx_mon_attack_one_02");

            GameObject mole = Bullets.Alloc();
            if (mole)
            {
                mole.GetComponent<OgreBullet2Ctrl>().Pool = Bullets;
                mole.GetComponent<OgreBullet2Ctrl>().Owner = gameObject;

                mole.transform.position = transform.position;
                mole.transform.rotation = transform.rotation;
                // The speed is 5.04 times the length of vDir, for example 5.04 units per second
                // with a unit vDir.
                mole.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
                mole.GetComponent<OgreBullet2Ctrl>().Init();
            }

            // nState stays ATTACK for 1.02 seconds. In that window MonsterWeapon counts a touching
            // player as hit, and the watcher holds off.
            yield return new WaitForSeconds(1.02f);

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

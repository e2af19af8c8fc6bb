/*
 * Drives an archer monster that follows a sequence of homing and then firing, while a watcher
 * coroutine checks detection and breaks in with a random shot or retreat. The coroutines share
 * info.nState, info.bRunAway and procCurrPattern, and each pattern clears procCurrPattern when it
 * ends. The arrow prefab is loaded by path from Resources, and each shot sends one arrow along
 * info.vDir.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


//  Don't Modify this script!!!
public class OrcArcCtrl : MonsterBase
{
    //  Initailize(Be called only once);
    public  override    void        Init()
    {
        //  각 몬스터들의 스텟;
        info.fDefaultModeSpeed = 0.85f;
        // The chained assignment starts the monster at full health, 60 of 60.
        info.fHP = info.fMaxHP = 60;
        // Resources.Load finds the asset only at this path under a Resources folder and returns
        // null if it is missing. The pool of five is filled before base.Init.
        Bullets.Init(5, Resources.Load<GameObject>("Prefabs/Monsters/Bullets/Arc_arrow_1"), null);


        // Should call this...
        base.Init();


        //  Pattern를 동시에 실행시켜준다(유니크한 패턴);
        ComeAnim(new System.Func<IEnumerator>[] {
                                              StateMachine
                                            , CheckArcState     });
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
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> _lis = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

        _lis.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        // The sequence homes for 2.5 seconds, then fires with 1.5 as the duration.
        _lis.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 1.5f));

        info.liSeq.Add(_lis);
    }

    protected override void        ApplyData()
    {
    }

    /// <summary>
    /// While detected and no retreat or attack runs, stops the running pattern and picks Fire or RunAway.
    /// </summary>
    IEnumerator                               CheckArcState()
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
                        // Fire is started only from RUN; in any other state the roll repeats next
                        // frame.
                        if (info.nState == (int)eMONN_STATE.RUN)
                            procCurrPattern = StartCoroutine(Fire(1.5f));
                        break;
                    case 1:
                        // The outer check already requires bRunAway to be false, so a roll of 1
                        // always starts RunAway.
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
            // With a unit vDir and fRunSpeed 2, 2.5 seconds covers about 5 units.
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
            // Raising bRunAway keeps the watcher from interrupting the retreat.
            info.bRunAway = true;
            info.nState = (int)eMONN_STATE.RUN;
            while (timer < _during)
            {
                transform.position += -(Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;

                timer = timer + Time.deltaTime;
                yield return null;
            }
        }

        // Cleared even when nothing moved; a real retreat leaves nState at RUN.
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator                               Fire(float _during)
    {
        if (IsAttackableState())
        {
            info.nState = (int)eMONN_STATE.ATTACK;

            GetComponent<Animator>().SetBool("att", true); // this thing must be called once...
            SoundManager.Instance.Play("sfx_mon_attack_dia_01");

            GameObject mole = Bullets.Alloc();
            if (mole)
            {
                mole.GetComponent<BulletCtrl>().Pool = Bullets;
                mole.GetComponent<BulletCtrl>().Owner = gameObject;

                // The arrow starts at the monster's own position and rotation.
                mole.transform.position = transform.position;
                mole.transform.rotation = transform.rotation;
                mole.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f; // 핑크돼지 속도 : 5.04f
            }

            // ATTACK lasts only one frame, so the watcher can roll again on the next frame, and
            // MonsterWeapon has just that frame to register a hit.
            yield return null;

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

/*
 * Drives a monster that follows a sequence of homing and then firing, while a watcher coroutine
 * checks detection and breaks in with a random attack or retreat. The coroutines share
 * info.nState, info.bRunAway and procCurrPattern, and each pattern clears procCurrPattern when it
 * ends. An attack fires three volleys of three bullets, fanned at −15, 0 and +15 degrees around
 * info.vDir.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

//  Don't Modify this script!!!
public class Ogre3Ctrl : MonsterBase
{
    public  override    void        Init()
    {
        //  각 몬스터들의 스텟;
        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 20;
        // The pool holds nine, the same as the 3 × 3 bullets one Fire call takes. Whenever Alloc
        // returns nothing, that bullet is skipped.
        Bullets.Init(9, MyOriBullets[0], null);


        // Should call this...
        base.Init();


        //  Pattern를 동시에 실행시켜준다(유니크한 패턴);
        ComeAnim(new System.Func<IEnumerator>[] {
                                              StateMachine              //  isAttackable 변수의 상태를 파악한다;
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

    /*  
     *  
     *  시선처리 + 무빙은 동일하게 들어가버린다면은 캐릭터가 막콜을 했다거나하면 시선처리보다 무빙의 info가 더 많이 들어가버리면서 
     *  몬스터가 시선처리를 못하는 경우가 생기므로, 뚜렷한 pattern1, 2를 정하고 그것이 아닌 상황을 따로 처리하기위해 하나의 메소드
     *  CheckMcgState()를 두어 시선처리+무빙이 뒤섞인(?) 상황을 해결해준다.
    */
    IEnumerator                               CheckMcgState()
    {
        // Each detected frame, unless a retreat or attack is running, cancels the running pattern
        // and rolls 0 or 1 for Fire or RunAway.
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
                        // Fire starts only from RUN; in any other state the frame passes with no
                        // pattern, and the roll repeats next frame.
                        if (info.nState == (int)eMONN_STATE.RUN)
                            procCurrPattern = StartCoroutine(Fire(2.5f));
                        break;
                    case 1:
                        // The outer check already ensures bRunAway is false, so a roll of 1 always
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
            // Covers fRunSpeed times the length of vDir per second; with a unit vDir and speed 2,
            // 2.5 seconds moves about 5 units.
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
            // While bRunAway is set, the watcher skips its checks, so it cannot stop this retreat.
            info.bRunAway = true;
            info.nState = (int)eMONN_STATE.RUN;
            while (timer < _during)
            {
                transform.position += -(Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;

                timer = timer + Time.deltaTime;
                yield return null;
            }
        }

        // Cleared even when nothing moved; after a real retreat, nState remains RUN, so Fire
        // becomes possible next.
        info.bRunAway = false;
        procCurrPattern = null;
    }


    IEnumerator                               Fire(float _during)
    {
        if (IsAttackableState())
        {
            // ATTACK lasts about 1.32 seconds: three volleys with 0.1-second gaps, plus the
            // 1.02-second wait. MonsterWeapon deals damage only during this window.
            info.nState = (int)eMONN_STATE.ATTACK;

            GetComponent<Animator>().SetBool("att", true); // this thing must be called once...
            SoundManager.Instance.Play("sfx_mon_attack_dia_01");

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // i counts volleys and j picks the angle, so each volley spreads one bullet
                    // left, one straight and one right.
                    float[] shiftAmount = { -15, 0, 15 };

                    GameObject bullet = Bullets.Alloc();
                    if (bullet)
                    {
                        bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                        bullet.GetComponent<BulletCtrl>().Owner = gameObject;

                        bullet.transform.position = transform.position;
                        bullet.transform.rotation = transform.rotation;
                        // Turns the bullet's sprite by the same angle its velocity uses below.
                        bullet.transform.Rotate(0f, 0f, shiftAmount[j]);
                        // Rotates vDir about z, then normalizes it, so each bullet moves at 5.04
                        // units per second whatever the length of vDir; for example, vDir (1,0) at
                        // +15 degrees gives about (4.87, 1.30).
                        bullet.GetComponent<LinearMovable>().velocity = 
                            (Quaternion.Euler(0f, 0f, shiftAmount[j]) * (Vector3)info.vDir) .normalized * 5.04f;
                    }
                }

                yield return new WaitForSeconds(0.1f);            
            }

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

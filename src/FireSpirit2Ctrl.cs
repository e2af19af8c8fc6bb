/*
 * Drives a monster that, once the target is detected, keeps choosing between retreating and a
 * volley. The volley combines a stream of fast bullets with a two-armed spread that pauses and
 * then turns toward the target. A second pool, Bullet2s, feeds the stream, and ActionBeforeDie
 * frees both pools. CheckMcgState stops procCurrPattern and rolls Fire or RunAway whenever the
 * target is detected, nState is not 2 and no retreat is running. Fire launches Humming and BanHo
 * as separate coroutines, so they keep running after Fire ends or is stopped.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

public class FireSpirit2Ctrl : MonsterBase
{
    ObjectPool Bullet2s = new ObjectPool();

    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 60;

        // Twelve entries, exactly the two bullets per step over BanHo's six steps.
        StartCoroutine(Bullets.InitAsync(12, 12, MyOriBullets[0]));
        // Filled at once rather than asynchronously; Humming fires one shot per Bullet2s.Count
        // entry.
        Bullet2s.Init(5, MyOriBullets[1]);
        base.Init();

        ComeAnim(StateMachine, CheckMcgState);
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

    public override void ActionBeforeDie()
    {
        Bullets.AllFree();
        Bullet2s.AllFree();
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

    private IEnumerator CheckMcgState()
    {
        while (true)
        {
            if (info.bDetected && info.nState != 2 && !info.bRunAway)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                switch (UnityEngine.Random.Range(0, 2))
                {
                    case 0:
                        // Fire requires state 1. Fire itself ends by setting state 1, so a later
                        // roll can start another volley straight away.
                        if (info.nState == 1)
                            procCurrPattern = StartCoroutine(Fire(2.5f));
                        break;
                    case 1:
                        if (info.bRunAway == false)
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        break;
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

    private IEnumerator Fire(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = 2;
            Bullets.AllFree();
            Bullet2s.AllFree();

            SoundManager.Instance.Play("sfx_mon_attack_one_01");
            SoundManager.Instance.Play("sfx_mon_attack_one_02");

            StartCoroutine(Humming());

            // The loop runs once, so deg is vDir's angle shifted 15 degrees clockwise, and a
            // single BanHo spread is launched.
            for (int i = 0; i < 1; ++i)
            {
                float deg =
                info.vDir.y < 0 ?
                360 - Vector2.Angle(Vector2.right, info.vDir) :
                Vector2.Angle(Vector2.right, info.vDir);

                deg += -15 + 15 * i;

                StartCoroutine(BanHo(6, deg, transform.position));

                yield return new WaitForSeconds(1.0f);
            }

            // State 2 lasts 1 + _during seconds (3.5 with the checker's 2.5), keeping the checker
            // from interrupting the volley.
            yield return new WaitForSeconds(_during);
            info.nState = 1;
        }



        procCurrPattern = null;
    }

    /// <summary>
    /// One shot every 0.25 s along vDir as read at that moment, so the stream follows the target as
    /// it moves.
    /// </summary>
    private IEnumerator Humming()
    {
        for (int i = 0; i < Bullet2s.Count; ++i)
        {
            var go = Bullet2s.Alloc();
            if (!!go)
            {
                go.GetComponent<BulletCtrl>().Owner = gameObject;
                go.GetComponent<BulletCtrl>().Pool = Bullet2s;
                go.transform.position = transform.position;
                go.GetComponent<LinearMovable>().velocity = info.vDir * 8.5f;
            }

            yield return new WaitForSeconds(0.25f);
        }
    }

    private IEnumerator BanHo(int _count, float _create_deg, Vector3 _center)
    {
        float k = 0;
        float h = 0;

        // Both values are degrees: the arms' starting angles, 20 degrees to either side of
        // _create_deg.
        float dir_down_rad = _create_deg + 20;
        float dir_up_rad = _create_deg - 20;

        List<GameObject> liWho = new List<GameObject>();

        for (int i = 0; i < _count; ++i)
        {
            // k grows by 1.5 per step, so the arm angles are 20 + 9i and -20 - 9i about
            // _create_deg. Over six steps that is 20 to 65 and -20 to -65.
            float dir_down_deg = dir_down_rad + k + 7.5f * i;

            Vector2 dir_down = Quaternion.Euler(0, 0, dir_down_deg) * Vector2.right;

            float dir_up_deg = dir_up_rad + h - 7.5f * i;

            Vector2 dir_up = Quaternion.Euler(0, 0, dir_up_deg) * Vector2.right;

            GameObject go = Bullets.Alloc();

            if (!!go)
            {
                go.GetComponent<BulletCtrl>().Owner = gameObject;
                go.GetComponent<BulletCtrl>().Pool = Bullets;
                go.transform.position = _center;
                go.GetComponent<LinearMovable>().velocity = dir_down * 7.04f;

                // Only allocated bullets are kept, so the later loops touch no missing objects.
                liWho.Add(go);
            }

            GameObject g = Bullets.Alloc();

            if (!!g)
            {
                g.GetComponent<BulletCtrl>().Owner = gameObject;
                g.GetComponent<BulletCtrl>().Pool = Bullets;
                g.transform.position = _center;
                g.GetComponent<LinearMovable>().velocity = dir_up * 7.04f;

                liWho.Add(g);
            }

            k += 1.5f;
            h -= 1.5f;
        }

        // The bullets fly outward at 7.04 for 0.25 s, then hold still for 0.2 s.
        yield return new WaitForSeconds(0.25f);

        for (int i = 0; i < liWho.Count; ++i)
        {
            liWho[i].GetComponent<LinearMovable>().velocity = Vector2.zero;
        }

        yield return new WaitForSeconds(0.2f);

        // vDir is read after the pause, so every kept bullet turns to the same direction toward
        // where the target is then, at speed 5.04.
        Vector2 dir_3 = info.vDir.normalized;

        for (int i = 0; i < liWho.Count; ++i)
        {
            liWho[i].GetComponent<LinearMovable>().velocity = dir_3 * 5.04f;
        }
    }
}

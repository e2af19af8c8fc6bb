/*
 * Drives a monster that, once the target is detected, keeps choosing between firing a
 * fifteen-bullet volley and backing away. CheckMcgState is the per-frame loop passed to ComeAnim.
 * It stops whatever coroutine procCurrPattern holds and starts Fire or RunAway, but it holds off
 * while info.nState is 2 or info.bRunAway is set. Each pattern hands control back by clearing
 * procCurrPattern. Fire delegates the spawning to HoHo, which places every bullet before its only
 * yield.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

public class FallenFireMgcCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.65f;
        info.fHP = info.fMaxHP = 60;

        // The pool gets 15 entries, the same number HoHo allocates per volley (6 plus 3 groups of
        // 3).
        StartCoroutine(Bullets.InitAsync(15, 15, MyOriBullets[0]));
        base.Init();

        ComeAnim(StateMachine, CheckMcgState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        // Each tracked coroutine is stopped before the list is emptied, so none keeps running
        // after a cancel.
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

                // Re-rolled every frame while detected and no volley or retreat is in progress.
                // Any other running pattern is stopped first.
                switch (UnityEngine.Random.Range(0, 2))
                {
                    // Fire can only start from state 1. After a volley nState is 0, so rolling 0
                    // then starts nothing, and only RunAway (which sets state 1) can follow.
                    case 0:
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

            // bRunAway stays true for the whole retreat, which keeps CheckMcgState from
            // interrupting it. It is reset even when the target was not detected.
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
            // State 2 shields the first second from the checker. Once nState drops to 0, a
            // detected target lets the checker stop this coroutine on the next frame.
            info.nState = 2;
            GetComponent<Animator>().SetBool("att", true);
            // Freeing the whole pool first reclaims the previous volley's bullets before fifteen
            // more are allocated.
            Bullets.AllFree();

            SoundManager.Instance.Play("sfx_mon_attack_one_02");

            StartCoroutine(HoHo(info.vDir.normalized, transform.position));


            yield return new WaitForSeconds(1.0f);

            info.nState = 0;
            GetComponent<Animator>().SetBool("att", false);
            yield return new WaitForSeconds(1.0f);
        }


        procCurrPattern = null;
    }

    private IEnumerator HoHo(Vector2 _startdir, Vector3 _center)
    {
        float unit_deg = 30;
        float start_deg = -75;
        GameObject go;
        Vector2 dir;

        // Six bullets fan out at -75, -45, -15, 15, 45 and 75 degrees from _startdir, so none
        // flies dead ahead. Rotation keeps length, so each moves at 5.04 for a unit _startdir.
        for (int i = 0; i < 6; ++i)
        {
            float dd = start_deg + unit_deg * i;
            dir = Quaternion.Euler(0, 0, dd) * _startdir;

            go = Bullets.Alloc();
            // !!go converts the Unity object to a bool; when Alloc yields no object, this bullet
            // is skipped.
            if (!!go)
            {
                go.GetComponent<BulletCtrl>().Owner = gameObject;
                go.GetComponent<BulletCtrl>().Pool = Bullets;

                go.transform.position = _center;
                go.GetComponent<LinearMovable>().velocity = dir * 5.04f;
            }
        }

        Vector3[] temp = {
            new Vector3(1, 0, 0),
            new Vector3(0, 0.5f, 0),
            new Vector3(0, -0.5f, 0) };
        unit_deg = 70;
        start_deg = -70;

        for (int i = 0; i < 3; ++i)
        {
            float dd = start_deg + unit_deg * i;
            dir = Quaternion.Euler(0, 0, dd) * _startdir;
            // Vector2.Angle is unsigned (0 to 180), so directions below the x axis map to 360
            // minus it, giving the full counterclockwise angle from +x.
            float deg_ =
                dir.y < 0 ?
                360 - Vector2.Angle(Vector2.right, dir) :
                Vector2.Angle(Vector2.right, dir);
            float m_cos = Mathf.Cos(deg_ * Mathf.Deg2Rad);
            float m_sin = Mathf.Sin(deg_ * Mathf.Deg2Rad);

            for (int j = 0; j < 3; ++j)
            {
                go = Bullets.Alloc();

                if (!!go)
                {
                    go.GetComponent<BulletCtrl>().Owner = gameObject;
                    go.GetComponent<BulletCtrl>().Pool = Bullets;

                    // Rotates the offset by deg_. For example, with dir (0,1), deg_ is 90, cos 0
                    // and sin 1. The offsets (1,0), (0,0.5) and (0,-0.5) then become (0,1),
                    // (-0.5,0) and (0.5,0): a lead bullet with two flankers, all moving along dir.
                    go.transform.position = _center + new Vector3(
                        m_cos * temp[j].x - m_sin * temp[j].y,
                        m_sin * temp[j].x + m_cos * temp[j].y, 0);
                    go.GetComponent<LinearMovable>().velocity = dir * 5.04f;
                }
            }
        }

        yield return null;
    }
}

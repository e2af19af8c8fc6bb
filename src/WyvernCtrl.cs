/*
 * Defines a monster with a move-then-fire pattern list, plus a per-frame watcher that keeps firing
 * once the player is detected. CheckWrrState, Fire and TargetHomming share info.nState and
 * procCurrPattern. When TargetHomming sets nState to 1, the watcher can replace the running
 * pattern with Fire. Fire holds nState at 2 until its cooldown ends and then sets it back to 1.
 * Each shot launches two six-bullet fans from the wing points, drawn from one pool of twelve.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class WyvernCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 1.25f;
        info.fHP = info.fMaxHP = 60;
        // The bullet pool is filled by a coroutine rather than inline; the two fans of one Fire
        // use all twelve objects.
        StartCoroutine(Bullets.InitAsync(12, 12, MyOriBullets[0]));
        base.Init();
        ComeAnim(StateMachine, CheckWrrState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        foreach (var routine in liUsedCoroutines)
        {
            StopCoroutine(routine);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        var liMcgSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        // One sequence: 2.5 seconds of homing movement, then Fire with a 2.5-second wait after its
        // volley.
        liMcgSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        liMcgSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 2.5f));
        info.liSeq.Add(liMcgSeq);
    }

    protected override void ApplyData()
    {

    }

    /// <summary>
    /// While the player is detected and nState is 1, any running pattern is stopped and a new Fire
    /// starts.
    /// </summary>
    IEnumerator CheckWrrState()
    {
        while (true)
        {
            if (info.bDetected && info.nState == 1)
            {
                // After a full Fire, nState returns to 1, so while detection holds, a new Fire
                // starts on the next frame. If Fire finds the monster not attackable, it leaves
                // nState at 1, so this loop stops it and starts another each frame.
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                if (info.nState == 1)
                    procCurrPattern = StartCoroutine(Fire(2.5f));
            }
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        var timer = 0f;
        info.nState = 1;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = 2;

            GetComponent<Animator>().SetBool("att", true);

            // One second of attack animation plays before the bullets appear.
            yield return new WaitForSeconds(1.0f);
            // 공격 애니메이션 출력 종료

            GetComponent<Animator>().SetBool("att", false);

            SoundManager.Instance.Play("sfx_mon_attack_dia_02");
            // The fans start from the positions of the wing and wing2 child transforms at this
            // moment.
            StartCoroutine(Ho(info.vDir, transform.Find("wing").position));
            StartCoroutine(Ho(info.vDir, transform.Find("wing2").position));

            // With _during at 2.5, a full Fire lasts about 3.5 seconds before nState returns to 1.
            yield return new WaitForSeconds(_during);

            info.nState = 1;
        }

        procCurrPattern = null;
    }

    IEnumerator Ho(Vector2 _dir, Vector3 _center)
    {
        var slice = 22.5f;

        // Offsets are -90, -67.5, -45, -22.5, 0 and 22.5 degrees from _dir, and all six spawn in
        // the same frame.
        var sdeg = -90;

        for (int i = 0; i < 6; ++i)
        {
            var ddeg = sdeg + slice * i;
            var ddir = (Vector2)(Quaternion.Euler(0, 0, ddeg) * _dir);

            // Each bullet's rotation uses the same 0 to 360 conversion, so it faces its own flight
            // direction.
            var angle = ddir.y < 0 ? 360 - Vector2.Angle(Vector2.right, ddir) : Vector2.Angle(Vector2.right, ddir);

            var bullet = Bullets.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.transform.position = _center;
                bullet.transform.rotation = Quaternion.Euler(0, 0, angle);
                bullet.GetComponent<LinearMovable>().velocity = (Vector2)(ddir * 5.04f);
            }
        }
        yield return null;
    }
}

/*
 * Runs a red orc warrior. Init fills a five-bullet pool and hands StateMachine and CheckWrrState
 * to ComeAnim. CheckWrrState recomputes detection by distance every frame and sets nState from it.
 * Fire throws one bullet along vDir, and TargetHomming walks toward the target. The att animation
 * flag is driven by CheckWrrState only while no pattern holds procCurrPattern.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RedOrcWrrCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = new ObscuredFloat(1.25f);
        info.fHP = info.fMaxHP = new ObscuredFloat(60f);
        Bullets.Init(5, MyOriBullets[0]);
        base.Init();
        ComeAnim(() => StateMachine(), () => CheckWrrState());
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine cor in liUsedCoroutines)
        {
            StopCoroutine(cor);
        }

        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> seq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        seq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
        seq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f));

        this.info.liSeq.Add((List<KeyValuePair<MonsterPattern, ObscuredFloat>>)seq);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckWrrState()
    {
        bool _wasDetected = false;
        while (true)
        {
            if (Target != null)
            {
                // Detection is inclusive: a target exactly fDetectRange away counts as detected.
                info.bDetected = Vector2.Distance(Target.transform.position, transform.position) <=
                                 (float)info.fDetectRange;
            }

            if (info.bDetected)
            {
                // Plays the scratch sound once when the target comes into range.
                info.nState = 2;
                if (!_wasDetected)
                    SoundManager.Instance.Play("sfx_mon_scratch_01");
            }
            else
            {
                // This per-frame write overrides the nState values the patterns set.
                info.nState = 0;
            }
            // Keeping the previous frame's result makes the sound play only on the frame the
            // target comes into range.
            _wasDetected = info.bDetected;

            if (procCurrPattern == null)
            {
                GetComponent<Animator>().SetBool("att", info.bDetected);
            }

            yield return null;
        }
    }

    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        info.nState = 1;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed) * Time.deltaTime;
            timer += Time.deltaTime;

            yield return null;
        }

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
            SoundManager.Instance.Play("sfx_mon_spin_01");
            GameObject bullet = Bullets.Alloc();

            if ((bool)bullet)
            {
                // The bullet's aim point is 5 units ahead. From (0, 0) with vDir (0.6, 0.8), it is
                // (3, 4).
                Vector2 target = (Vector2)transform.position + (info.vDir.normalized * 5);
                bullet.GetComponent<RedOrcWrrBulletCtrl>().Pool = Bullets;
                bullet.GetComponent<RedOrcWrrBulletCtrl>().Owner = gameObject;
                bullet.transform.position = transform.position;
                bullet.transform.rotation = transform.rotation;
                // Velocity uses vDir as it is, not normalized, so the speed is 5.04 times vDir's
                // length.
                bullet.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
                bullet.GetComponent<RedOrcWrrBulletCtrl>().Init(target);
            }

            // The attack pose holds for 0.4 s before nState returns to 0.
            yield return new WaitForSeconds(0.4f);
            info.nState = 0;
            GetComponent<Animator>().SetBool("att", false);
        }

        procCurrPattern = null;
    }
}

/*
 * Runs a melee orc whose state is set each frame from its distance to Target: within
 * info.fDetectRange it is in Attack with the att animator flag on, otherwise Idle. Init fixes
 * speed and HP before base.Init and hands the state loop to ComeAnim; the sequence holds a single
 * 2.5 s homing step.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrcNgtCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 1.5f;
        info.fHP = info.fMaxHP = 100;

        base.Init();
        ComeAnim(StateMachine, CheckNgtState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine each in liUsedCoroutines) StopCoroutine(each);
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> currData = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        currData.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f));
        info.liSeq.Add(currData);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckNgtState()
    {
        bool _wasDetected = false;
        while (true)
        {
            if (Target != null)
                info.bDetected = Vector2.Distance(Target.transform.position, transform.position) <= info.fDetectRange;
            if (info.bDetected)
            {
                info.nState = millti_MonsterState._State.Attack;
                // The sound plays once when the target comes into range, not on every frame.
                if (!_wasDetected)
                    SoundManager.Instance.Play("sfx_mon_cut_01");
            }
            else
                info.nState = millti_MonsterState._State.Idle;
            _wasDetected = info.bDetected;
            GetComponent<Animator>().SetBool("att", info.bDetected);
            yield return null;
        }
        
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;
        info.nState = millti_MonsterState._State.Moving;

        while (timer < _during)
        {
            // Each frame adds vDir times fRunSpeed times the frame time, so over _during seconds
            // the orc travels about fRunSpeed × _during along vDir when vDir has unit length.
            transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }
}

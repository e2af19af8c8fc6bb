/*
 * Drives a goblin that tracks the target by 2D distance and attacks while it is in range. Its
 * sequence holds only homing movement. Each frame the loop sets nState to 2 when detected or 0
 * otherwise, and copies detection into the animator's att flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GoblinWrrCtrl : MonsterBase {

    public override void Init() {

        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 20f;

        base.Init();

        ComeAnim(StateMachine, CheckWrrState);

    }

    public override void CancelAllState() {
        CancelCurrentState();
        foreach (Coroutine _c in liUsedCoroutines) {
            StopCoroutine(_c);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence() {
        List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>> _pairWrr = new List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>> {
            new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f)
        };
        info.liSeq.Add(_pairWrr);
    }
    protected override void ApplyData() { }


    IEnumerator CheckWrrState() {
        bool _wasDetected = false;
        while (true) {

            // Without a target, bDetected keeps its previous value. Example: a detect range of 3
            // at distance 3 counts as detected.
            if (null != Target) { info.bDetected = Vector2.Distance(Target.transform.position, transform.position) <= info.fDetectRange; }

            // While detected, nState stays 2; the cut sound plays once when detection begins.
            if ((bool)info.bDetected) { info.nState = 2; if (!_wasDetected) { SoundManager.Instance.Play("sfx_mon_cut_01"); } } // 공격
            else { info.nState = 0; }
            // Remembering the previous frame's detection is what keeps the sound from replaying.
            _wasDetected = (bool)info.bDetected;

            GetComponent<Animator>().SetBool("att", (bool)info.bDetected ? true : false);
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during) {
        float timer = 0f;
        info.nState = 1;
        while (timer < _during) {
            // Moves along vDir at fRunSpeed for _during seconds, then clears procCurrPattern so
            // another pattern can run.
            transform.position += (Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }


}

/*
 * Drives a goblin whose behaviour loop tracks the target by distance and switches to attacking
 * while it is in range. The sequence holds only homing movement. Each frame the loop sets nState
 * to 2 or 0 and mirrors detection into the animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GoblinNgtCtrl : MonsterBase {

    public override void Init() {

        info.fDefaultModeSpeed = 1f;
        info.fHP = info.fMaxHP = 40f;

        base.Init();

        ComeAnim(StateMachine, CheckNgtState);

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


    IEnumerator CheckNgtState() {
        bool _wasDetected = false;
        while (true) {

            // Detection is recomputed from 2D distance only when a target exists; otherwise the
            // previous bDetected value is kept.
            if (null != Target) { info.bDetected = Vector2.Distance(Target.transform.position, transform.position) <= info.fDetectRange; }

            // The cut sound is played once when detection begins, not on every detected frame.
            if ((bool)info.bDetected) { info.nState = 2; if (!_wasDetected) { SoundManager.Instance.Play("sfx_mon_cut_01"); } } // 공격
            else { info.nState = 0; }
            // Remembering the previous frame's detection lets the sound trigger only on a change
            // from undetected to detected.
            _wasDetected = (bool)info.bDetected;

            GetComponent<Animator>().SetBool("att", (bool)info.bDetected ? true : false);
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during) {
        float timer = 0f;
        info.nState = 1;
        while (timer < _during) {
            // Moves along vDir at fRunSpeed for _during seconds, then clears procCurrPattern.
            transform.position += (Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }


}

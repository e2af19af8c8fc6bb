/*
 * Drives a goblin that, while detected, rerolls its behaviour each frame between a single straight
 * shot and a timed retreat. Its sequence pairs homing movement with firing. The patterns
 * coordinate through info.nState (1 moving, 2 shooting, 0 after a shot), info.bRunAway and
 * procCurrPattern, which the check loop stops before each roll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GoblinMgcCtrl : MonsterBase {

    public override void Init() {

        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 20f;
        Bullets.Init(5, MyOriBullets[0]);

        base.Init();

        ComeAnim(StateMachine, CheckMcgState);
    }
    public override void CancelAllState() {
        CancelCurrentState();
        // Every handle is stopped, then the list is cleared so a later cancel does not stop stale
        // handles again.
        foreach (Coroutine _c in liUsedCoroutines) {
            StopCoroutine(_c);
        }
        liUsedCoroutines.Clear();
    }
    protected override void MakeMonstersSequence() {
        List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>> _pairWrr = new List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>> {
            new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f),
            new KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f),
        };
        info.liSeq.Add(_pairWrr);
    }
    protected override void ApplyData() { }


    IEnumerator CheckMcgState() {
        while (true) {
            // While detected and no shot or flee is running, the current pattern is cancelled and
            // replaced by a random fire or flee roll.
            if ((bool)info.bDetected && info.nState != 2 && !info.bRunAway) {

                if (null != procCurrPattern) { StopCoroutine(procCurrPattern); procCurrPattern = null; }

                // The roll is 0 or 1; firing also needs nState 1, so a shot only follows movement.
                int nRandVal = Random.Range(0, 2);
                switch (nRandVal) {
                    case 0: if (info.nState == 1) { procCurrPattern = StartCoroutine(Fire(1.5f)); } break; // 공격
                    case 1: if (!info.bRunAway) { procCurrPattern = StartCoroutine(RunAway(1.5f)); } break; // 도주
                }
            }
            yield return null;
        }
    }
    IEnumerator TargetHomming(float _during) {
        float timer = 0f;
        info.nState = 1;
        while (timer < _during) {
            transform.position += (Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }
    IEnumerator RunAway(float _during) {
        // If detection was lost before the retreat starts, it only resets bRunAway and
        // procCurrPattern. Example: fRunSpeed 2 for 1.5 s moves about 3 units against vDir.
        if ((bool)info.bDetected) {
            float timer = 0f;
            info.bRunAway = true;
            info.nState = 1;
            while (timer < _during) {
                transform.position += (Vector3)(-info.vDir) * (float)info.fRunSpeed * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }
    IEnumerator Fire(float _during) {
        // When attacking is not allowed, it waits one frame and clears procCurrPattern without
        // firing.
        if (false == IsAttackableState()) { yield return null; procCurrPattern = null; yield break; }
        info.nState = 2;
        GetComponent<Animator>().SetBool("att", true);
        SoundManager.Instance.Play("sfx_mon_attack_one_01");

        GameObject objUnit = Bullets.Alloc();
        // A null or destroyed pooled object is skipped, so that shot is lost.
        if ((bool)objUnit) {
            objUnit.GetComponent<BulletCtrl>().Pool = Bullets;
            objUnit.GetComponent<BulletCtrl>().Owner = gameObject;
            objUnit.transform.position = transform.position;
            objUnit.transform.rotation = transform.rotation;
            // vDir is not normalised here, so bullet speed is 5.04 times its length.
            objUnit.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
        }

        // The attack flag lasts one frame; then nState 0 leaves only a retreat possible on the
        // next roll.
        yield return null;
        info.nState = 0;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }





}

/*
 * Drives a goblin that, while detected, rerolls its behaviour each frame between a three-bullet
 * spread shot and a timed retreat; its sequence pairs homing movement with firing. Patterns share
 * state through info: nState is 1 while moving, 2 during a shot and 0 after it. bRunAway blocks
 * rerolls during a retreat, and procCurrPattern holds the running pattern so the check loop can
 * stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GoblinMgc2Ctrl : MonsterBase {

    public override void Init() {

        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 20f;
        Bullets.Init(6, MyOriBullets[0]);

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
            // While detected and no shot or flee is running, the running pattern is stopped and a
            // new one may start.
            if ((bool)info.bDetected && info.nState != 2 && !info.bRunAway) {

                if (null != procCurrPattern) { StopCoroutine(procCurrPattern); procCurrPattern = null; }

                // With int bounds the upper bound is excluded, so the roll is 0 or 1; a 0 while
                // nState is not 1 leaves no pattern running that frame.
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
        // The retreat only moves if still detected when it starts; either way the flags are
        // cleared at the end so the check loop can roll again. Example: fRunSpeed 2 over 1.5 s
        // moves about 3 units against vDir.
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
        // When attacking is not allowed, it waits one frame, clears procCurrPattern and fires
        // nothing.
        if (false == IsAttackableState()) { yield return null; procCurrPattern = null; yield break; }
        info.nState = 2;
        GetComponent<Animator>().SetBool("att", true);
        SoundManager.Instance.Play("sfx_mon_attack_one_02");

        // Each angle in degrees turns both the bullet sprite and vDir, giving a 30-degree fan.
        float[] fRadianDegree = { -15f, 0f, 15f };
        for (int i = 0; i < 3; i++) {
            GameObject objUnit = Bullets.Alloc();
            // A null or destroyed result from Alloc is skipped, so a volley can hold fewer than
            // three bullets.
            if ((bool)objUnit) {
                objUnit.GetComponent<BulletCtrl>().Pool = Bullets;
                objUnit.GetComponent<BulletCtrl>().Owner = gameObject;
                objUnit.transform.position = transform.position;
                objUnit.transform.rotation = transform.rotation;
                objUnit.transform.Rotate(0, 0, fRadianDegree[i]);
                // Normalising after the rotation keeps each bullet at speed 5.04 whatever the
                // length of vDir.
                objUnit.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, fRadianDegree[i]) * info.vDir).normalized * 5.04f; ;
            }
        }

        // The attack flag and nState 2 last one frame; with nState 0 afterwards, the next roll can
        // only start a retreat.
        yield return null;
        info.nState = 0;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }





}

/*
 * A 100-HP enemy that drifts along info.vDir and, once detected, alternates at random between a
 * three-way spread shot and a wander in a random direction. MakeMonstersSequence registers
 * TargetHomming then Fire. CheckDropBugState is handed to ComeAnim and replaces procCurrPattern
 * every frame unless the attack state is set. WaRiGaRi overwrites the shared info.vDir, so the
 * heading it picks is also used by later homing moves and by Fire's aim. Fire spins the body a
 * half-turn's worth of accumulated rotation before shooting and unwinds it afterwards.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DropBugCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 1.0f;
        // HP and speed are set before base.Init so that the base setup reads them.
        info.fHP = info.fMaxHP = 100;

        Bullets.Init(5, MyOriBullets[0], null);

        base.Init();

        ComeAnim(StateMachine, CheckDropBugState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine p in liUsedCoroutines)
        {
            StopCoroutine(p);
        }
        // The list is emptied so the same coroutine handles are not stopped twice.
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> pair1 = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        // The step pairs TargetHomming with 2.5 and Fire with 1.5, in that order.
        KeyValuePair<MonsterPattern, ObscuredFloat> pair11 = new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 2.5f);
        KeyValuePair<MonsterPattern, ObscuredFloat> pair12 = new KeyValuePair<MonsterPattern, ObscuredFloat>(Fire, 1.5f);

        pair1.Add(pair11);
        pair1.Add(pair12);
        info.liSeq.Add(pair1);
    }

    protected override void ApplyData()
    {

    }

    IEnumerator CheckDropBugState()
    {
        while (true)
        {
            // A Fire under way (attack state) runs to its shots before a new pick.
            if (info.bDetected && info.nState != (int)BigBeeDrone.eState.ST_ARC_ATTACK)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // 0 or 1 with equal odds. Fire starts only from the appearing state, and the
                // wander starts whenever bRunAway is false.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        if (info.nState == (int)BigBeeDrone.eState.ST_ARC_APPERING)
                        {
                            procCurrPattern = StartCoroutine(Fire(1.5f));
                        }
                        break;
                    case 1:
                        if (!info.bRunAway)
                        {
                            // Nothing in WaRiGaRi sets bRunAway or the attack state, so the next
                            // frame's check stops this run and rolls again.
                            procCurrPattern = StartCoroutine(WaRiGaRi(1.5f));
                        }
                        break;
                }
            }
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        float timer = 0.0f;
        info.nState = (int)BigBeeDrone.eState.ST_ARC_APPERING;
        while (timer < _during)
        {
            // For example, fRunSpeed 2 with a unit vDir moves the monster about 5 units over 2.5
            // s.
            transform.position += (Vector3)(info.vDir * ((float)info.fRunSpeed) * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator WaRiGaRi(float _during)
    {
        float timer = 0.0f;
        // Random.Range with float arguments includes both ends, so any heading from 0° to 360° is
        // possible.
        float degree = Random.Range(0.0f, 360.0f);
        // Rotating Vector2.right by the chosen angle gives a unit heading. For example, 90° gives
        // (0, 1). It is then stored in the shared vDir.
        info.vDir = (Vector2)(Quaternion.Euler(0, 0, degree) * Vector2.right);
        info.vDir.Normalize();
        info.nState = (int)BigBeeDrone.eState.ST_ARC_APPERING;
        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * ((float)info.fRunSpeed) * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        // When the monster is not attackable, this waits one frame and then clears
        // procCurrPattern.
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = (int)BigBeeDrone.eState.ST_ARC_ATTACK;

            float timer = 0.0f;
            float mtimer = 0.25f;
            // The loop yields before rotating, so the first turn is 0°. Each later frame turns
            // 180° × timer / 0.25. At 60 frames per second that is about 15 frames with ratios
            // k/15, adding up to roughly 7 × 180° = 1260°.
            while (timer < mtimer)
            {
                yield return null;
                float ratio = timer / mtimer;
                transform.Rotate(0.0f, 0.0f, 180.0f * ratio);
                timer += Time.deltaTime;
            }

            GetComponent<Animator>().SetBool("att", true);

            yield return new WaitForSeconds(0.2f);
            SoundManager.Instance.Play("sfx_mon_attack_one_02");
            // The three bullets fan out at -15°, 0° and +15° around the current aim.
            float[] arrRot = { -15.0f, 0.0f, 15.0f };

            for (int i = 0; i < 3; i++)
            {
                GameObject bullet1 = Bullets.Alloc();
                if (bullet1)
                {
                    bullet1.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet1.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    bullet1.transform.position = transform.position;
                    bullet1.transform.rotation = transform.rotation;
                    // The sprite is turned by the body's spun rotation plus the offset. The
                    // velocity ignores the body's rotation and turns vDir by the offset only.
                    bullet1.transform.Rotate(0.0f, 0.0f, arrRot[i]);
                    // The velocity is 5.04 units per second along vDir rotated by the offset. For
                    // example, with vDir = (1, 0) the +15° bullet moves at about (4.87, 1.30).
                    bullet1.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0.0f, 0.0f, arrRot[i]) * info.vDir).normalized * 5.04f;
                }
            }


            yield return null;

            // The state goes back to normal before the unwind, so the monster is no longer in the
            // attack state while it turns back.
            info.nState = (int)BigBeeDrone.eState.ST_ARC_NORMAL;
            timer = 0.0f;
            mtimer = 0.25f;
            // This mirrors the first spin with negative angles. Over the same frame times the two
            // loops cancel out and the body ends where it started.
            while (timer < mtimer)
            {
                yield return null;
                float ratio = timer / mtimer;
                transform.Rotate(0.0f, 0.0f, -180.0f * ratio);
                timer += Time.deltaTime;
            }
        }

        procCurrPattern = null;
    }
}

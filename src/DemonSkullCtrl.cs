/*
 * Drives a boss monster that alternates between drifting along its heading and two bullet
 * patterns. Init sets its stats and sizes three object pools to fit the patterns.
 * MakeMonstersSequence queues the patterns with their durations. Each pattern coroutine sets
 * info.nState, info.bHumming and the Animator's "att" flag, fires from the pools, and clears
 * procCurrPattern when it finishes. ActionBeforeDie and CancelAllState release the pooled objects
 * and stop the tracked coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class DemonSkullCtrl : MonsterBase {
    /// <summary>
    /// Centers holds the spawn markers BulletAtt places on screen, and Bullet2s holds the bullets
    /// each marker fires in FireFromHoll.
    /// </summary>
    private ObjectPool Centers = new ObjectPool();
    private ObjectPool Bullet2s = new ObjectPool();
    public override void Init() {
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 1000;
        info.fDetectRange = 4f;

        // Pool sizes match peak use. RingAtt fires 3 rings of 36, BulletAtt places 4 + 2 = 6
        // markers, and FireFromHoll fires 12 per marker, 72 in all.
        Bullets.Init(36 * 3, MyOriBullets[0]);
        Centers.Init(4 + 2, MyOriBullets[1]);
        Bullet2s.Init(12 * 6, MyOriBullets[2]);

        base.Init();

        ComeAnim(StateMachine, CheckSkullState);
        SoundManager.Instance.Play("sfx_boss_middle_06");
    }

    public override void CancelAllState() {
        CancelCurrentState();

        // Stops every coroutine recorded in liUsedCoroutines, then empties the list so the same
        // handles are not stopped twice.
        foreach(var v in liUsedCoroutines) {
            StopCoroutine(v);
        }

        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie() {
        // Returns every bullet and marker in all three pools before death, so nothing this boss
        // fired stays on screen.
        Bullets.AllFree();
        Centers.AllFree();
        Bullet2s.AllFree();
    }

    protected override void MakeMonstersSequence() {
        // A single fixed sequence of four patterns. Each float is passed to its pattern as
        // _during, e.g. 6.5 reaches BulletAtt.
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> liSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        liSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 1.5f));
        liSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(RingAtt), 3.5f));
        liSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 1.5f));
        liSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(BulletAtt), 6.5f));
        info.liSeq.Add(liSeq);
    }

    protected override void ApplyData() {
    }

    IEnumerator CheckSkullState() {
        // Yields every frame and does no other work.
        while(true) {

            yield return null;
        }
    }

    /// <summary>
    /// Moves along info.vDir at fRunSpeed each frame until _during seconds have passed, e.g. 1.5 s
    /// from the sequence, then clears procCurrPattern.
    /// </summary>
    IEnumerator TargetHomming(float _during) {
        float timer = 0f;
        info.bHumming = true;
        GetComponent<Animator>().SetBool("att", false);
        info.nState = 1;
        while(timer < _during) {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator RingAtt(float _during) {
        info.nState = 2;
        info.bHumming = false;
        GetComponent<Animator>().SetBool("att", true);
        // The one-second wait with "att" set gives a wind-up before the first ring.
        yield return new WaitForSeconds(1f);
        GetComponent<Animator>().SetBool("att", false);
        Bullets.AllFree(); // 쓰지 않았던 탄 컨트롤

        SoundManager.Instance.Play("sfx_boss_06_ling_01");

        // Three rings fired 0.25 s apart. Each ring has 36 bullets at 10° steps (0° to 350°), a
        // full circle moving outward at 6.6, so 108 bullets exactly fill the pool.
        for(int n = 0; n < 3; n++) {
            for(int i = 0; i < 36; i++) {
                GameObject goBul = Bullets.Alloc();
                if(goBul) {
                    goBul.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    goBul.GetComponent<BulletCtrl>().Pool = Bullets;
                    goBul.transform.position = transform.position;
                    goBul.transform.rotation = Quaternion.Euler(0f, 0f, 10f * i);
                    goBul.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0f, 0f, 10f * i) * Vector2.right) * 6.6f;
                }
            }
            yield return new WaitForSeconds(0.25f);
        }
        info.bHumming = true;
        info.nState = 1;
        procCurrPattern = null;
    }

    IEnumerator BulletAtt(float _during) {
        info.nState = 2;
        GetComponent<Animator>().SetBool("att", true);
        yield return new WaitForSeconds(1f);
        GetComponent<Animator>().SetBool("att", false);
        // Six fixed world positions, indexed by n in the loop below, so they line up with the six
        // markers the pool was created with.
        Vector3[] poss = {
                                new Vector3(-10f,6.5f), new Vector3(+10f,6.5f), new Vector3(+0f,6.5f),
                                new Vector3(+0f,+0f),
                                new Vector3(-10f,-6.5f), new Vector3(10f,-6.5f)
                            };

        // Both pools are freed first so each cast starts with every marker and bullet available.
        Centers.AllFree();
        Bullet2s.AllFree();
        for(int n = 0; n < Centers.Count; n++) {
            GameObject goBul = Centers.Alloc();
            if(goBul) {
                goBul.transform.position = poss[n];
                goBul.GetComponentInChildren<ParticleSystem>().Play();
            }
        }

        yield return new WaitForSeconds(1f);

        SoundManager.Instance.Play("sfx_boss_06_tanmak_01");
        // Each marker gets its own FireFromHoll coroutine, so all six bursts start together.
        for(int n = 0; n < Centers.Count; n++) {
            GameObject goCenter = Centers.Get(n);
            if(goCenter) {
                StartCoroutine(FireFromHoll(goCenter));
            }
        }

        yield return new WaitForSeconds(1.6f);

        Centers.AllFree();
        // With the 6.5 s duration from the sequence, this waits a further 4.9 s before the pattern
        // ends.
        yield return new WaitForSeconds((_during - 1.6f));
        info.nState = 1;
        procCurrPattern = null;
    }


    /// <summary>
    /// After 0.1 s, fires 12 bullets in a single frame from the marker's position, at 30° steps
    /// (0°, 30° … 330°) and speed 7.62.
    /// </summary>
    IEnumerator FireFromHoll(GameObject _center) {
        yield return new WaitForSeconds(0.1f);
        float slice = 30f;
        float dir = 0f;

        for(int n = 0; n < 12; n++) {
            float deg = dir + slice * n;
            Vector3 pos = _center.transform.position;
            GameObject goBul = Bullet2s.Alloc();
            if(goBul) {
                goBul.GetComponent<Bullet2Ctrl>().Owner = this.gameObject;
                goBul.GetComponent<Bullet2Ctrl>().Pool = Bullet2s;
                goBul.transform.position = pos;
                goBul.transform.rotation = Quaternion.Euler(0f, 0f, deg);
                goBul.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0f, 0f, deg) * Vector2.right) * 7.62f;
            }
        }

    }
}

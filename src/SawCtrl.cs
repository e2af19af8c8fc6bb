/*
 * Drives a boss that moves toward its target, fires a recurring four-way volley, and runs two
 * named patterns loaded from data. Awake fills five object pools asynchronously. ApplyData maps
 * pattern names to DoubleAtt and RotationAtt, and MakeMonstersSequence turns the loaded text into
 * timed sequences. CheckSawState moves the boss while info.bHumming is true, and Attack fires only
 * while procCurrPattern is null. Every pattern clears procCurrPattern when it ends. DoubleAtt
 * launches a single projectile, and SecondAttack fires a stream from it for as long as it stays
 * active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SawCtrl : MonsterBase {
    /// <summary>
    /// Handle to the running SecondAtt, kept so SecondAttack can stop it before starting a new one.
    /// </summary>
    private Coroutine procSec;
    private ObjectPool Bullet2s = new ObjectPool();
    /// <summary>
    /// p1_1 holds the one projectile MoveBeforeDoubleAtt launches, p1_2 holds the shots SecondAtt
    /// fires from it, and p2_1 holds the 36 bullets RotationAtt fires in 6 rings of 6.
    /// </summary>
    private ObjectPool p1_1 = new ObjectPool();
    private ObjectPool p1_2 = new ObjectPool();
    private ObjectPool p2_1 = new ObjectPool();

    void Awake() {
        // Pools are filled by coroutines. MyOriBullets must list the prefabs in this order,
        // indices 0 to 4.
        StartCoroutine(Bullets.InitAsync(36, 36, MyOriBullets[0]));
        StartCoroutine(Bullet2s.InitAsync(12, 12, MyOriBullets[1]));
        StartCoroutine(p1_1.InitAsync(1, 1, MyOriBullets[2]));
        StartCoroutine(p1_2.InitAsync(36, 36, MyOriBullets[3]));
        StartCoroutine(p2_1.InitAsync(36, 36, MyOriBullets[4]));
    }

    public override void Init() {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 1000;
        info.fDetectRange = 4f;

        base.Init();

        ComeAnim(StateMachine, CheckSawState, Attack);
    }

    public override void CancelAllState() {
        // Stops every coroutine recorded in liUsedCoroutines, then empties the list.
        CancelCurrentState();

        foreach(var v in liUsedCoroutines) {
            StopCoroutine(v);
        }

        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie() {
        Bullets.AllFree();
        p1_1.AllFree();
        p1_2.AllFree();
        p2_1.AllFree();
    }

    protected override void MakeMonstersSequence() {
        // Each loaded string is one sequence of comma-separated items such as "(A:2.5)". The first
        // character is dropped to get the name, and the text after ':' up to ')' is parsed as the
        // duration, so this item gives name "A" and 2.5 s. Empty items, e.g. after a trailing
        // comma, are skipped. An item with no ':' or no ')' throws.
        for(int n = 0; n < LoadData.liSeq.Count; n++) {
            List<string> liContents = new List<string>(LoadData.liSeq[n].Split(','));
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> liSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

            for(int i = 0; i < liContents.Count; i++) {
                if(liContents[i].Length > 0) {
                    string[] substr = liContents[i].Split(':');
                    string name = substr[0].Substring(1, substr[0].Length - 1);
                    // InvariantCulture makes "2.5" parse the same whatever the device locale is.
                    float dur = float.Parse(substr[1].Substring(0, substr[1].IndexOf(')')), CultureInfo.InvariantCulture);

                    if(dicKorPatterns.ContainsKey(name)) {
                        liSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[name], dur));
                        continue;
                    }
                    // An unknown name still keeps its duration, as a NonePattern.
                    liSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), dur));
                }
            }

            info.liSeq.Add(liSeq);
        }
    }

    protected override void ApplyData() {
        // Patterns are registered and sequences built only when pattern data was loaded.
        // Dictionary.Add throws if a name is already present, so this runs once per instance.
        if(LoadData.liPattern_Kor.Count > 0) {
            dicKorPatterns.Add("이중공격", new MonsterPattern(DoubleAtt));
            dicKorPatterns.Add("회전공격", new MonsterPattern(RotationAtt));

            MakeMonstersSequence();
        }
    }

    IEnumerator CheckSawState() {
        while(true) {
            // Moves only while a target exists and info.bHumming is set. Patterns clear the flag
            // so the boss stands still while firing.
            if(Target && info.bHumming) {
                transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
            }

            // On stages whose number ends in 5, while bBossAction is set, HP at or below 30% is
            // dropped to zero. For example, 300 of 1000 gives 0.3, so fHP becomes 0.
            if((int)AppData.nCurrentStageNum % 10 == 5 && AppData.bBossAction) {
                if((float)info.fHP / (float)info.fMaxHP <= 0.3f) {
                    info.fHP = 0f;
                }
            }
            yield return null;
        }
    }

    public override IEnumerator EnumeratorActionBeforeDie() {
        CancelCurrentState();

        // Only on stages ending in 0 does the boss speak for 3 s, wait 1.5 s, then start the clear
        // explosion at its position. On other stages it just waits one frame.
        if((int)AppData.nCurrentStageNum % 10 == 0) {
            GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Saw_Ment5"), 3f);

            yield return new WaitForSeconds(1.5f);

            GameObject.Find("ClearAnimation_Normal").GetComponent<LastManAnimation_Normal>().LastExp(1, transform.position);

        } else {
            yield return null;
        }
    }

    public void RunAway() {
        StartCoroutine(RunSaw());
    }

    /// <summary>
    /// Over 5 s, slides the boss 100 units opposite to info.vDir, facing the reverse way.
    /// Vector2.Lerp clamps at 1, so the last frame lands on end. Only afterwards is
    /// bBossActionAfterBattle set.
    /// </summary>
    IEnumerator RunSaw() {
        float timer = 0;
        float mtimer = 5f;
        Vector2 start = transform.position;
        Vector2 end = start - GetComponent<MonsterBase>().info.vDir.normalized * 100f;
        Quaternion rot = transform.rotation * Quaternion.Euler(0f, 0f, -180f);
        while(timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            transform.position = Vector2.Lerp(start, end, timer / mtimer);
            transform.rotation = rot;
        }

        AppData.bBossActionAfterBattle = true;
    }



    void IdleMode() {

        // Resets "att1" up to "attN", where N is the Animator's parameter count, so the Animator
        // must have a bool with each of those names.
        var nAttCount = this.GetComponent<Animator>().parameterCount;
        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = 0;
        info.fRunSpeed = info.fDefaultModeSpeed;
        for(int n = 0; n < nAttCount; n++)
            this.GetComponent<Animator>().SetBool(string.Format("att{0}", n + 1), false);
    }

    IEnumerator Attack() {
        while(true) {
            // Fires only when no pattern is running. Otherwise it checks again after 2 s.
            if(procCurrPattern == null) {
                info.nState = 2;
                info.bHumming = false;
                this.GetComponent<Animator>().SetBool("att1", true);
                yield return new WaitForSeconds(1.0f);
                info.nState = 0;
                this.GetComponent<Animator>().SetBool("att1", false);

                Vector2 dir = info.vDir.normalized;
                float slice = 90f;
                // Vector2.Angle gives an unsigned 0–180° angle, so headings below the x-axis are
                // mirrored into 180–360°. For example, (0,-1) gives 90 and then 270.
                float ori = (dir.y < 0f) ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
                // Both pools are freed before each volley so all its bullets can be taken.
                Bullets.AllFree();
                Bullet2s.AllFree();
                // Three waves 0.15 s apart. Each wave fires 4 Bullets along the heading plus 0°,
                // 90°, 180° and 270° at speed 7.8, and 4 Bullet2s at 45° offsets from those at
                // speed 9. The 12 Bullet2s per volley exactly fill that pool.
                for(int n = 0; n < 3; n++) {
                    for(int i = 0; i < 4; i++) {
                        float slice1 = slice * i;
                        float slice2 = 45f + slice * i;
                        GameObject goBul1 = Bullets.Alloc();
                        Quaternion rot = Quaternion.Euler(0f, 0f, ori + slice1);
                        if(goBul1) {
                            goBul1.GetComponent<BulletCtrl>().Pool = Bullets;
                            goBul1.GetComponent<BulletCtrl>().Owner = this.gameObject;
                            goBul1.transform.position = transform.position;
                            goBul1.transform.rotation = rot;
                            goBul1.GetComponent<LinearMovable>().velocity = (rot * Vector2.right).normalized * 7.8f;
                        }

                        GameObject goBul2 = Bullet2s.Alloc();
                        Quaternion rot2 = Quaternion.Euler(0f, 0f, ori + slice2);
                        if(goBul2) {
                            goBul2.GetComponent<BulletCtrl>().Owner = this.gameObject;
                            goBul2.GetComponent<BulletCtrl>().Pool = Bullet2s;
                            goBul2.transform.position = transform.position;
                            goBul2.transform.rotation = rot2;
                            goBul2.GetComponent<LinearMovable>().velocity = (rot2 * Vector2.right).normalized * 9f;
                        }
                    }
                    yield return new WaitForSeconds(0.15f);
                }
                info.bHumming = true;
            }

            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Runs the move-and-launch step to completion before handing control back. The launched
    /// projectile keeps flying after this ends.
    /// </summary>
    IEnumerator DoubleAtt(float _during) {
        info.nState = 2;
        info.bHumming = false;
        yield return StartCoroutine(MoveBeforeDoubleAtt());

        info.nState = 1;
        info.bHumming = true;
        procCurrPattern = null;
    }

    /// <summary>
    /// Rotate spins the sprite at 1.15 turns per second for 1.15 s while this fires. The six rings
    /// take 6 × 11.5 / 60 ≈ 1.15 s, so both finish together.
    /// </summary>
    IEnumerator RotationAtt(float _during) {
        info.nState = 2;
        info.bHumming = false;

        StartCoroutine(Rotate(1.15f));

        float tslice = 11.5f / 60;
        float slice = 60f;
        float d = 2f;
        float deg = 0f;
        Vector2[] poss = new Vector2[6];
        Vector3 center = transform.position;
        for(int n = 0; n < 6; n++) {
            // Six points on a circle of radius 2 at 60° steps, taken around the position the boss
            // had when the pattern started.
            poss[n] = new Vector2(d * Mathf.Cos(slice * n * Mathf.Deg2Rad), d * Mathf.Sin(slice * n * Mathf.Deg2Rad));
        }

        SoundManager.Instance.Play("sfx_boss_04_saw_turn_shot_01");
        for(int n = 0; n < 6; n++) {
            for(int i = 0; i < 6; i++) {

                float v = Mathf.Cos(deg * Mathf.Deg2Rad);
                float w = Mathf.Sin(deg * Mathf.Deg2Rad);

                // Rotates poss[i] by deg with the 2D rotation formula, giving the point at angle
                // deg + 60i. The bullet's direction uses the same angle, so each bullet starts on
                // the circle and moves straight outward at 4.62.
                Vector3 p = new Vector3(v * poss[i].x - w * poss[i].y, w * poss[i].x + v * poss[i].y, 0f);
                Vector2 dir = Quaternion.Euler(0f, 0f, deg + slice * i) * Vector2.right;
                dir = dir.normalized;
                float ori = (dir.y < 0f) ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);

                GameObject goBul1 = p2_1.Alloc();
                if(goBul1) {
                    goBul1.GetComponent<BulletCtrl>().Pool = p2_1;
                    goBul1.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    goBul1.transform.position = center + p;
                    goBul1.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, ori));
                    goBul1.GetComponent<LinearMovable>().velocity = dir * 4.62f;
                }
            }
            yield return new WaitForSeconds(tslice);
            // Each ring is turned 10.5° more than the last, so the sixth ring sits at 52.5° and
            // the rings form a spiral. The 36 bullets exactly fill p2_1.
            deg += 10.5f;
        }

        yield return null;
        info.bHumming = true;
        info.nState = 1;
        procCurrPattern = null;
    }

    IEnumerator MoveBeforeDoubleAtt() {
        // 우측 접근하면 오른쪽으로, 왼쪽으로 접근하면 왼쪽으로
        Vector3[] poss = {
                new Vector3(-13f, 0f), new Vector3(13f, 0f),
        };

        // Picks x = -13 when moving left and x = +13 otherwise.
        int nd = (info.vDir.x < 0f) ? 0 : 1;

        Vector3 start = transform.position;
        Vector3 end = poss[nd];
        float timer = 0f;
        float mtimer = 1.5f;
        while(timer < mtimer) {
            yield return null;

            timer += Time.deltaTime;

            transform.position = Vector3.Lerp(start, end, timer / mtimer);
            // The heading is recomputed each frame toward end, so the sprite faces where it is
            // sliding.
            info.vDir = (end - transform.position).normalized;
            float ori = (info.vDir.y < 0f) ? 360 - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);
            transform.rotation = Quaternion.Euler(0f, 0f, ori);
        }
        // Snaps exactly onto end, since the last Lerp step may fall short.
        transform.position = end;

        // 다이나마이트 날리기
        p1_1.AllFree();
        GameObject goBul = p1_1.Alloc();
        // From the left side the projectile flies right, and from the right side it flies left,
        // back across the screen at 5.46.
        Vector2 dir2 = (nd == 0) ? Vector2.right : Vector2.left;
        float angle = (dir2.y < 0f) ? 360 - Vector2.Angle(Vector2.right, dir2) : Vector2.Angle(Vector2.right, dir2);
        transform.rotation = Quaternion.Euler(0f, 0f, angle);
        if(goBul) {
            goBul.GetComponent<SawBullet3Ctrl>().Owner = this.gameObject;
            goBul.GetComponent<SawBullet3Ctrl>().Pool = p1_1;
            goBul.transform.position = transform.position;
            goBul.transform.rotation = Quaternion.Euler(0f, 0f, angle);
            goBul.GetComponent<LinearMovable>().velocity = dir2 * 5.46f;
            // Owner, Pool and motion are set before Init is called with the boss object.
            goBul.GetComponent<SawBullet3Ctrl>().Init(this.gameObject);
        }
    }

    IEnumerator Rotate(float _during) {
        float timer = 0f;
        float deg = 0f;
        while(timer < _during) {
            yield return null;
            timer += Time.deltaTime;
            // Adds 1.15 turns per second, i.e. 414° per second, to an angle that starts at 0 each
            // call.
            deg += (Time.deltaTime * 1.15f) * 360f;
            transform.rotation = Quaternion.Euler(0f, 0f, deg);
        }
    }

    public void SecondAttack() {
        // Stops any earlier stream so only one SecondAtt runs at a time.
        if(procSec != null) {
            StopCoroutine(procSec);
            procSec = null;
        }
        procSec = StartCoroutine(SecondAtt());
    }

    IEnumerator SecondAtt() {
        p1_2.AllFree();
        // Fires while the projectile in p1_1 slot 0 is active. Every 0.2 s, one shot goes up and
        // one goes down at 5.46 from its "fire" child. When the projectile is gone, the boss
        // resumes moving and clears procCurrPattern.
        while(p1_1.IsActive(0)) {
            GameObject goBul1 = p1_2.Alloc();
            // If Alloc gives nothing, that shot is skipped and the loop keeps going.
            if(goBul1) {
                goBul1.GetComponent<BulletCtrl>().Pool = p1_2;
                goBul1.GetComponent<BulletCtrl>().Owner = gameObject;
                goBul1.transform.position = p1_1.Get(0).transform.Find("fire").position;
                goBul1.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
                goBul1.GetComponent<LinearMovable>().velocity = Vector2.up * 5.46f;
            }
            GameObject goBul2 = p1_2.Alloc();
            if(goBul2) {
                goBul2.GetComponent<BulletCtrl>().Pool = p1_2;
                goBul2.GetComponent<BulletCtrl>().Owner = gameObject;
                goBul2.transform.position = p1_1.Get(0).transform.Find("fire").position;
                goBul2.transform.rotation = Quaternion.Euler(0f, 0f, -90f);
                goBul2.GetComponent<LinearMovable>().velocity = Vector2.down * 5.46f;
            }
            yield return new WaitForSeconds(0.2f);
        }

        info.bHumming = true;
        info.nState = 1;
        procCurrPattern = null;
    }

}

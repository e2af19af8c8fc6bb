/*
 * Drives a boss monster. Awake fills eight object pools from the MyOriBullets prefabs, and Init
 * sets boss stats and hands three endless loops (state machine, chase movement, ring shot) to
 * ComeAnim. ApplyData parses the loaded sequence text into info.liSeq entries, each pairing a
 * pattern coroutine with a duration. Every pattern coroutine sets info.nState to attack, clears
 * info.bHumming to stop the chase, fires from its pools, and ends by setting procCurrPattern to
 * null. NormalAttack fires its ring only while procCurrPattern is null or bCross is true, so the
 * patterns and the ring coordinate through those two fields.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UniRx;
using UnityEngine;

public class BalrogCtrl : MonsterBase
{
    #region 변수
    // 칼 공격 원형탄
    ObjectPool SBullets = new ObjectPool();
    // 날개 미사일
    ObjectPool WBullets = new ObjectPool();
    // 2번째 패턴에서 터지는 작은 불
    ObjectPool Fires = new ObjectPool();
    // 칼 공전
    ObjectPool Swords = new ObjectPool();
    // 2번째 패턴에서 터진 작은 불에서 나오는 탄막
    ObjectPool Bullet3s = new ObjectPool();
    // 4번째 패턴에 고리의 중심이 되는 오브젝트
    ObjectPool Centers = new ObjectPool();
    // 4번째 패턴에서 나오는 5방향탄
    ObjectPool Bounds = new ObjectPool();

    public GameObject SwordFirePos;
    public GameObject RWingFirePos;
    public GameObject LWingFirePos;
    public GameObject SwordSommonPos;

    /// <summary>
    /// Child object named GroundArea, looked up in Init and faded in and out by GroundOn and
    /// GroundOff during the sword-orbit pattern.
    /// </summary>
    GameObject SwordArea;
    #endregion

    /// <summary>
    /// Raised 0.5 s into WingAtt, after its wind-up, and lowered when that pattern ends.
    /// </summary>
    bool bCross = false;

    // 보스에서 사용하는 탄 캐싱
    private void Awake()
    {
        // Each pool is filled by its own coroutine from MyOriBullets[0] to [7], so the prefab
        // array needs at least eight entries in this order. Bullets is inherited, and the other
        // seven are declared above. Patterns later read specific components off these objects:
        // Fires objects must carry BalrogFBulletCtrl, and Bounds objects must carry
        // BalrogHBulletCtrl.
        StartCoroutine(Bullets.InitAsync(400, 20, MyOriBullets[0], null, null));
        StartCoroutine(SBullets.InitAsync(70, 35, MyOriBullets[1], null, null));
        StartCoroutine(WBullets.InitAsync(50, 25, MyOriBullets[2], null, null));
        StartCoroutine(Fires.InitAsync(6, 6, MyOriBullets[3], null, null));
        StartCoroutine(Swords.InitAsync(1, 1, MyOriBullets[4], null, null));
        StartCoroutine(Bullet3s.InitAsync(216, 36, MyOriBullets[5], null, null));
        StartCoroutine(Centers.InitAsync(8, 8, MyOriBullets[6], null, null));
        StartCoroutine(Bounds.InitAsync(72, 36, MyOriBullets[7], null, null));
    }

    // 논리 오브젝트를 재활용하거나, 처음 생성되었을 시 초기 입력을 설정한다.
    // 주로 논리 오브젝트의 변수나, 활성화되는 스크립트, 상태 등을 초기화하는 역할을 맡는다.
    public override void Init() {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 1000.0f; // 최대 hp 조절
        info.fDetectRange = 4.0f; // 탐지 거리 조절
        base.Init();
        // CheckBalrogState and NormalAttack loop forever, so they run until something stops them
        // from outside.
        ComeAnim(new System.Func<IEnumerator>[] { StateMachine, CheckBalrogState, NormalAttack });
        SoundManager.Instance.Play("sfx_boss_09_voice_01");
        // Init can run again when the object is reused, so the lookup is done only once. Without a
        // child named GroundArea, transform.Find returns null and .gameObject throws.
        if (SwordArea == null) {
            SwordArea = transform.Find("GroundArea").gameObject;
        }
    }

    // 현재 상태와 사용 중인 코루틴을 모두 중지한다.
    override public void CancelAllState() {
        CancelCurrentState();
        // Every handle is stopped, and the list is cleared afterwards so a later cancel does not
        // go over handles that were already stopped.
        foreach (Coroutine co in liUsedCoroutines) {
            StopCoroutine(co);
        }
        liUsedCoroutines.Clear();
    }

    // LoadData.liSeq 와 LoadData.liPattern_Kor 을 이용해서 info.liSeq 를 만든다.
    // info.liSeq 는 실제 보스 패턴과 패턴 실시 시간이 들어가 있는 패턴 시퀀스의 리스트이다.
    override protected void MakeMonstersSequence() {
        // Each LoadData.liSeq string becomes one sequence of comma-separated elements of the form
        // (name:seconds). For example, "(검공격:5.5)" splits into "(검공격" and "5.5)"; dropping the
        // first character gives the key 검공격, and the text before ')' gives 5.5. Empty elements,
        // such as one after a trailing comma, are skipped. An element without ':' or ')', or with
        // a non-numeric duration, throws.
        for (int i = 0; i < LoadData.liSeq.Count; i++) {
            List<string> li = new List<string>(LoadData.liSeq[i].Split(','));
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> pattern = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
            for (int j = 0; j < li.Count; j++) {
                if (li[j].Length > 0) {
                    string[] split = li[j].Split(':');
                    string kor = split[0].Substring(1, split[0].Length - 1);
                    // InvariantCulture keeps '.' as the decimal separator on devices whose locale
                    // uses a comma.
                    float during = float.Parse(split[1].Substring(0, split[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);
                    // Unknown names still add an entry, with NonePattern and the parsed duration,
                    // so the sequence keeps its length and timing.
                    if (dicKorPatterns.ContainsKey(kor)) {
                        // 유효한 보스 패턴 시퀀스 element
                        pattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[kor], during));
                    }
                    else {
                        // 잘못된 패턴 판독.
                        pattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), during));
                    }
                }
            }
            info.liSeq.Add(pattern);
        }
    }

    /// <summary>
    /// 보스가 죽기 직전에 할 일들을 정의. 예를 들어 탄 파괴.
    /// </summary>
    public override void ActionBeforeDie() {
        // Frees the objects of all eight pools, the inherited Bullets included, along with any
        // child bullets the fire orbs already spawned into Bullet3s.
        Bullets.AllFree();
        SBullets.AllFree();
        WBullets.AllFree();
        Fires.AllFree();
        Swords.AllFree();
        Bullet3s.AllFree();
        Centers.AllFree();
        Bounds.AllFree();
    }

    /// <summary>
    /// 보스 기믹을 이루는 패턴과 문자열을 매칭하기.
    /// </summary>
    protected override void ApplyData() {
        if (LoadData.liPattern_Kor.Count >= 0) {
            // The dictionary must be filled before MakeMonstersSequence runs, because it looks
            // each parsed name up here, and these keys must match the names in LoadData.liSeq
            // exactly. Dictionary.Add throws if a key is already present.
            dicKorPatterns.Add("검공격", new MonsterPattern(SwordAtt));
            dicKorPatterns.Add("날개공격", new MonsterPattern(WingAtt));
            dicKorPatterns.Add("불꽃패턴", new MonsterPattern(FireAtt));
            dicKorPatterns.Add("구슬패턴", new MonsterPattern(BubbleAtt));
            dicKorPatterns.Add("검휘두르기", new MonsterPattern(FireSwordRotAtt));
            dicKorPatterns.Add("탄막", new MonsterPattern(BulletAtt));
            
            // info.liSeq 초기화
            MakeMonstersSequence();
        }
    }

    IEnumerator CheckBalrogState() {
        while (true) {
            // 만약 플레이어가 감지되었으면, 타겟을 따라간다.
            if (Target && info.bHumming) {
                // Moves by vDir × fRunSpeed × deltaTime, so the speed is per second and
                // independent of frame rate. vDir is not normalized here, so its length scales the
                // speed.
                transform.position = transform.position + (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);
            }
            yield return null;
        }
    }

    /// <summary>
    /// 대기 상태
    /// </summary>
    void IdleMode() {
        // Re-finds the Player-tagged object as Target, restores the default run speed and chasing,
        // and sets att1 to attN false, where N is the animator's parameter count, so no attack
        // flag stays on.
        int paramCount = GetComponent<Animator>().parameterCount;
        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = (int)eState.eIdle;
        info.fRunSpeed = info.fDefaultModeSpeed;
        info.bHumming = true;
        for (int i = 0; i < paramCount; ++i) {
            GetComponent<Animator>().SetBool($"att{i + 1}", false);
        }
    }

    #region Ground
    IEnumerator GroundOn() {
        float timer = 0.0f;
        float mtimer = 1.5f;
        Color colStart = new Color(1f, 1f, 1f, 0f);
        Color colEnd = new Color(1f, 1f, 1f, 0.2f);
        // Fades the sprite's alpha from 0 to 0.2 over 1.5 s. Color.Lerp clamps t, so the frame
        // that passes 1.5 s already lands on colEnd.
        SpriteRenderer colorRenderer = SwordArea.GetComponent<SpriteRenderer>();
        SwordArea.SetActive(true);
        colorRenderer.color = colStart;
        while (timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            colorRenderer.color = Color.Lerp(colStart, colEnd, timer / mtimer);
        }
        colorRenderer.color = colEnd;
    }

    IEnumerator GroundOff (float _during) {
        float timer = 0.0f;
        float mtimer = _during;
        Color colStart = new Color(1f, 1f, 1f, 0.2f);
        Color colEnd = new Color(1f, 1f, 1f, 0f);
        // Reverse fade from alpha 0.2 to 0 over _during seconds, then hides the area. With _during
        // of zero or less the loop is skipped, and the last two lines still set the final color
        // and deactivate the area.
        SpriteRenderer colorRenderer = SwordArea.GetComponent<SpriteRenderer>();
        colorRenderer.color = colStart;
        while (timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            colorRenderer.color = Color.Lerp(colStart, colEnd, timer / mtimer);
        }
        colorRenderer.color = colEnd;
        SwordArea.SetActive(false);
    }
    #endregion

    #region 평타
    IEnumerator NormalAttack () {
        while (true) {
            // Checks every 2 s. A ring that fires takes 2 s more (1 s wind-up, 1 s hold), so while
            // firing is allowed, rings come about every 4 s.
            yield return new WaitForSeconds(2.0f);
            // The ring fires when no pattern is active, or during one once bCross is set. WingAtt
            // sets it and clears it again when it ends.
            if (procCurrPattern == null || (procCurrPattern != null && bCross)) {
                GetComponent<Animator>().SetBool("att1", true);
                yield return new WaitForSeconds(1.0f);

                float slice = 10.0f;
                // 36 bullets 10° apart cover the circle once, at 0°, 10°, ..., 350°, each leaving
                // the boss at speed 5.4.
                for (int i = 0; i < 36; ++i) {
                    float deg = slice * i;
                    GameObject g = Bullets.Alloc();
                    if (g) {
                        g.GetComponent<BulletCtrl>().Pool = Bullets;
                        g.GetComponent<BulletCtrl>().Owner = gameObject;
                        g.transform.position = transform.position;
                        g.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, deg) * Vector3.right) * 5.4f;
                    }
                }
                yield return new WaitForSeconds(1.0f);
                GetComponent<Animator>().SetBool("att1", false);
            }
            else if (procCurrPattern != null) {
                // While a pattern runs without bCross, the loop only waits for the next 2-second
                // check.
                if (!bCross) {
                    yield return null;
                }
            }
        }
    }
    #endregion

    #region 1번째 패턴
    /// <summary>
    /// 발록 1번째 패턴. 칼 끝에서 캐릭터 방향으로 부채꼴 탄막을 7회 쏜다.
    /// </summary>
    /// <param name="_during">보스 패턴 시간</param>
    /// <returns></returns>
    IEnumerator SwordAtt (float _during) {
        info.nState = (int)eState.eAttack;
        info.bHumming = false;
        GetComponent<Animator>().SetBool("att5", true);
        yield return new WaitForSeconds(0.12f);
        // Counting the 0.12 s above, the first volley fires 1.12 s after att5 is set.
        yield return new WaitForSeconds(0.75f + 0.25f);
        SoundManager.Instance.Play("sfx_boss_09_sword_tanmak_01");
        SBullets.AllFree();
        int timer = 0;
        while (timer < 7) {
            // The volley's base direction starts 90° off vDir and turns back 15° per volley (90°,
            // 75°, ..., 0°), so the seventh volley aims along vDir. vDir is read again for every
            // volley.
            Vector2 inv_dir = (Quaternion.Euler(0, 0, 90 - 15 * timer) * info.vDir).normalized;
            for (int i = 0; i < 10; ++i) {
                GameObject g = SBullets.Alloc();
                // Bullet i sits 0.25·i from SwordFirePos along base + (−30 + 5.5i)° and flies
                // along base + (−45 + 5.5i)°. For example, i = 0 sits at the tip and heads −45°,
                // while i = 9 sits 2.25 out and heads 4.5°. Seven volleys of 10 make 70 bullets,
                // the figure passed to SBullets.InitAsync.
                Vector2 temp = (Quaternion.Euler(0, 0, -30 + 5.5f * i) * inv_dir).normalized;
                Vector3 pos = new Vector3(temp.x * 0.25f * i, temp.y * 0.25f * i, 0.0f);
                if (g) {
                    g.GetComponent<BulletCtrl>().Owner = gameObject;
                    g.GetComponent<BulletCtrl>().Pool = SBullets;
                    g.transform.position = SwordFirePos.transform.position + pos;
                    g.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, -45 + 5.5f * i) * inv_dir) * 4.68f;
                }
            }
            yield return new WaitForSeconds(0.2f);
            ++timer;
        }
        GetComponent<Animator>().SetBool("att5", false);
        info.bHumming = true;
        info.nState = (int)eState.eIdle;
        // Clearing procCurrPattern lets NormalAttack fire its ring again.
        procCurrPattern = null;
    }   
    #endregion

    #region 2번째 패턴
    /// <summary>
    /// 발록 2번째 패턴. 양 날개에서 미사일을 부채꼴로 쏜다.
    /// </summary>
    /// <returns></returns>
    IEnumerator WingAtt (float _during) {
        info.nState = (int)eState.eAttack;
        GetComponent<Animator>().SetBool("att3", true);
        yield return new WaitForSeconds(0.5f);
        bCross = true;
        info.bHumming = false;
        WBullets.AllFree();
        SoundManager.Instance.Play("sfx_boss_09_wing_01");
        yield return new WaitForSeconds(0.32f);

        for (int i = 0; i < 5; ++i) {
            // slice is −90/5 = −18, so each left spiral shoots at 40°, 22°, 4°, −14° and −32° off
            // vDir, and the right wing mirrors this. A spiral lasts 0.75 s but a new one starts
            // every 0.24 s, so they overlap, and vDir is sampled at each launch. Ten spirals of 5
            // make 50 missiles, the WBullets figure.
            StartCoroutine(Spiral(5, 40.0f, -90.0f, info.vDir.normalized, LWingFirePos));
            yield return new WaitForSeconds(0.24f);
        }
        for (int i = 0; i < 5; ++i) {
            StartCoroutine(Spiral(5, -40.0f, 90.0f, info.vDir.normalized, RWingFirePos));
            yield return new WaitForSeconds(0.24f);
        }
        // The whole pattern lasts about 0.5 + 0.32 + 10 × 0.24 + 2.0 = 5.22 s.
        yield return new WaitForSeconds(1.75f + 0.25f);

        GetComponent<Animator>().SetBool("att3", false);
        bCross = false;
        info.bHumming = true;
        info.nState = (int)eState.eIdle;
        procCurrPattern = null;
    }
    #endregion

    #region 3번째 패턴
    /// <summary>
    /// 발록 3번째 패턴. 8방향 고리 + 폭발 탄막
    /// </summary>
    /// <param name="_during"></param>
    /// <returns></returns>
    IEnumerator FireAtt (float _during) {
        info.nState = (int)eState.eAttack;
        info.bHumming = false;
        float timer = 0.0f;
        float mtimer = 1.5f;
        
        Centers.AllFree();

        Vector3 start = transform.position;
        Vector3 end = Vector3.zero;
        Vector3[] fpos = {
            Vector3.zero,
            Vector3.zero,
            Vector3.zero,
            Vector3.zero,
            Vector3.zero,
            Vector3.zero,
            Vector3.zero,
            Vector3.zero,
        };
        // Centers sit at radius 8 around the world origin, 45° apart: (8, 0), (5.66, 5.66), (0,
        // 8), and so on. These are absolute positions, not offsets from the boss, which glides to
        // the origin below.
        for (int i = 0; i < 8; ++i) {
            float deg = 45 * i;
            fpos[i] = new Vector3(8 * Mathf.Cos(deg * Mathf.Deg2Rad), 8 * Mathf.Sin(deg * Mathf.Deg2Rad), 0.0f);
        }

        SoundManager.Instance.Play("sfx_boss_09_fireflower_01");
        // CreateFire8 places one center every 0.1875 s, the last at 1.3125 s, within the 1.5 s
        // glide.
        StartCoroutine(CreateFire8(fpos));

        while (timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            transform.position = Vector3.Lerp(start, end, timer / mtimer);
            Vector2 dir = (end - transform.position).normalized;
            // Vector2.Angle is unsigned (0°–180°), so a downward direction is mapped to 360 minus
            // the angle; for example, (0, −1) gives 270°. The boss thus faces the way it travels.
            float rot = (dir.y < 0) ? 360 - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
            transform.rotation = Quaternion.Euler(0, 0, rot);
        }

        GetComponent<Animator>().SetBool("att1", true);
        timer = 0.0f;
        mtimer = 1.0f;
        while (timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            for (int i = 0; i < 8; ++i) {
                // Get(i) is paired with fpos[i], its start point. Over 1 s each center collapses
                // to the origin while turning to face the boss.
                GameObject g = Centers.Get(i);
                if (g) {
                    Vector2 dir2 = (transform.position - g.transform.position).normalized;
                    float rot2 = (dir2.y < 0) ? 360 - Vector2.Angle(Vector2.right, dir2) : Vector2.Angle(Vector2.right, dir2);
                    g.transform.rotation = Quaternion.Euler(0, 0, rot2);
                    g.transform.position = Vector3.Lerp(fpos[i], Vector3.zero, timer / mtimer);
                }
            }
        }

        Fires.AllFree();
        Bounds.AllFree();

        float f_slice = 45;
        float f_sdeg = 0;
        for (int i = 0; i < 9; ++i) {
            for (int j = 0; j < 8; ++j) {
                // Nine rings of eight bullets, each ring turned 5° more than the last (starting at
                // 0°, 5°, ..., 40°) and fired 0.15 s apart, make 72 bullets, the Bounds figure.
                // Init on BalrogHBulletCtrl is called only after Pool, Owner, position and
                // velocity are set.
                float deg = f_sdeg + f_slice * j;
                Vector2 dir = Quaternion.Euler(0, 0, deg) * Vector2.right;
                GameObject g = Bounds.Alloc();
                if (g) {
                    g.GetComponent<BalrogHBulletCtrl>().Pool = Bounds;
                    g.GetComponent<BalrogHBulletCtrl>().Owner = gameObject;
                    g.transform.position = transform.position;
                    g.transform.rotation = Quaternion.Euler(0, 0, deg);
                    g.GetComponent<LinearMovable>().velocity = dir * 6.48f;
                    g.GetComponent<BalrogHBulletCtrl>().Init();
                }
            }
            f_sdeg += (5.0f);
            yield return new WaitForSeconds(0.15f);
        }
        Centers.AllFree();

        GetComponent<Animator>().SetBool("att1", false);
        info.bHumming = false;
        info.nState = (int)eState.eIdle;
        procCurrPattern = null;
    }
    #endregion

    #region 4번째 패턴
    /// <summary>
    /// 발록 4번째 패턴. 6개의 불꽃 구슬을 만든 후 6방향으로 발사
    /// </summary>
    /// <param name="_during"></param>
    /// <returns></returns>
    IEnumerator BubbleAtt (float _during) {
        info.nState = (int)eState.eAttack;
        info.bHumming = false;
        Fires.AllFree();

        Vector3[] fpos = {
            Vector3.zero,
            Vector3.zero,
            Vector3.zero,
            Vector3.zero,
            Vector3.zero,
            Vector3.zero,
        };
        for (int i = 0; i < 6; ++i) {
            float deg = 60 * i;
            // Six fires 60° apart at radius 3.5 around the world origin; for example, i = 1 sits
            // at (1.75, 3.03).
            fpos[i] = new Vector3(3.5f * Mathf.Cos(deg * Mathf.Deg2Rad), 3.5f * Mathf.Sin(deg * Mathf.Deg2Rad), 0.0f);          
        }

        GetComponent<Animator>().SetBool("att1", true);
        SoundManager.Instance.Play("sfx_boss_09_beads_01");
        StartCoroutine(CreateFire6(fpos));
        // CreateFire6 places one fire every 0.25 s, the last at 1.25 s, so all six exist when this
        // 1.5 s wait ends.
        yield return new WaitForSeconds(1.5f);

        for (int i = 0; i < 6; ++i) {
            // Get(i) is launched at 60i°, the angle of fpos[i], so each fire moves straight away
            // from the origin. cpool must be set before Init starts the fire's burst. Each burst
            // emits 36 bullets, and 6 × 36 = 216 is the Bullet3s figure.
            GameObject g = Fires.Get(i);
            if (g) {
                g.GetComponent<BalrogFBulletCtrl>().Pool = Fires;
                g.GetComponent<BalrogFBulletCtrl>().cpool = Bullet3s;
                g.GetComponent<BalrogFBulletCtrl>().Owner = gameObject;
                g.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, 60 * i) * Vector3.right) * 5.04f;
                g.GetComponent<BalrogFBulletCtrl>().Init();
            }
        }
        GetComponent<Animator>().SetBool("att1", false);


        info.bHumming = true;
        info.nState = (int)eState.eIdle;
        // The pattern ends right after launch, and the fires keep flying and bursting on their
        // own.
        procCurrPattern = null;
    }
    #endregion

    #region 5번째 패턴
    /// <summary>
    /// 발록 5번째 패턴. 공전검 생성 후 2.4초 공전
    /// </summary>
    /// <param name="_during"></param>
    /// <returns></returns>
    IEnumerator FireSwordRotAtt (float _during) {
        // The marker fades in over 1.5 s while the boss waits 1 s, then 0.5 s, then 0.12 s, so it
        // is fully shown before the sword appears.
        StartCoroutine(GroundOn());
        yield return new WaitForSeconds(1.0f);
        GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Balrog_Ment3"), 1.5f);
        info.nState = (int)eState.eAttack;
        info.bHumming = false;
        SoundManager.Instance.Play("sfx_boss_09_swordspin_startsign_01");
        yield return new WaitForSeconds(0.5f);
        GetComponent<Animator>().SetBool("att4", true);
        yield return new WaitForSeconds(0.12f);
        GetComponent<Animator>().SetBool("att4", false);
        Swords.AllFree();
        GameObject g = Swords.Alloc();
        g.GetComponent<BalrogFlameSwordCtrl>().Owner = gameObject;
        g.transform.position = SwordSommonPos.transform.position;
        // The marker fades out over 0.5 s while the sword is already orbiting.
        StartCoroutine(GroundOff(0.5f));
        for (int i = 0; i < 3; ++i) {
            float timer = 0.0f;
            float mtimer = 0.8f;
            // Each of the three turns restarts at vDir's current heading (0°–360°, as in FireAtt)
            // and advances 360 / 0.8 = 450° per second on a radius of 10 around the boss, so the
            // three turns take about 2.4 s.
            float curdeg = (info.vDir.y < 0) ? 360.0f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);
            SoundManager.Instance.Play("sfx_boss_09_swordspin_spin_01");
            SoundManager.Instance.Play("sfx_boss_02_ax_throw_01");
            while (timer < mtimer) {
                yield return null;
                timer += Time.deltaTime;
                curdeg += Time.deltaTime * (360.0f / mtimer);
                g.transform.position = transform.position + ((Quaternion.Euler(0, 0, curdeg) * Vector3.right).normalized * 10.0f);
                g.transform.rotation = Quaternion.Euler(0, 0, curdeg);
            }
        }
        g.transform.parent = null;
        Swords.Free(g);
        info.bHumming = true;
        info.nState = (int)eState.eIdle;
        procCurrPattern = null;
    }
    #endregion

    #region 6번째 패턴
    /// <summary>
    /// 발록 6번째 패턴. 4방향 나선 탄막을 양쪽으로 흩뿌린다.
    /// </summary>
    /// <param name="_during"></param>
    /// <returns></returns>
    IEnumerator BulletAtt (float _during) {
        info.nState = (int)eState.eAttack;
        info.bHumming = false;
        GetComponent<Animator>().SetBool("att1", true);
        yield return new WaitForSeconds(2.0f);
        GetComponent<Animator>().SetBool("att1", false);
        Bullets.AllFree();
        for (int i = 0; i < 4; ++i) {
            // Four spirals turning one way and four turning the other start at 0°, 90°, 180° and
            // 270°. Each fires 50 bullets 0.1 s apart, giving 400 bullets over 5 s, the Bullets
            // figure, while NormalAttack rings draw on the same pool.
            StartCoroutine(Spiral(90 * i));
        }
        for (int i = 0; i < 4; ++i) {
            StartCoroutine(Spiral_Back(90 * i));
        }
        // Only this pattern waits on _during. The spirals run on their own, so a _during under 5 s
        // ends the pattern before they finish.
        yield return new WaitForSeconds(_during);
        info.bHumming = true;
        info.nState = (int)eState.eIdle;
        procCurrPattern = null;
    }
    #endregion

    #region 코루틴들
    IEnumerator CreateFire6(Vector3[] _fpos) {
        float tslice = 0.25f;
        for (int i = 0; i<6; ++i) {
            GameObject pos = Fires.Alloc();
            if (pos) {
                pos.transform.position = _fpos[i];
            }
            yield return new WaitForSeconds(tslice);
        }
    }

    IEnumerator CreateFire8(Vector3[] _fpos) {
        float tslice = 0.1875f;
        float slice = 45f;
        for (int i = 0; i < 8; ++i) {
            GameObject g = Centers.Alloc();
            if (g) {
                g.transform.rotation = Quaternion.Euler(0, 0, slice * i);
                g.transform.position = _fpos[i];
            }
            yield return new WaitForSeconds(tslice);
        }
    }

    IEnumerator Spiral (int _count, float _startdeg, float _maxdeg, Vector2 _dir, GameObject _center) {
        float slice = _maxdeg / _count;
        // The fire point is read once, so every shot of one call leaves the same spot even if the
        // wing moves.
        Vector3 center = _center.transform.position;
        for (int i = 0; i < _count; ++i) {
            float deg = _startdeg + slice * i;
            Vector2 dir = Quaternion.Euler(0, 0, deg) * _dir;
            GameObject g = WBullets.Alloc();
            if (g) {
                g.GetComponent<BulletCtrl>().Owner = gameObject;
                g.GetComponent<BulletCtrl>().Pool = WBullets;
                g.transform.position = center;
                g.GetComponent<LinearMovable>().velocity = dir * 4.2f;
            }
            yield return new WaitForSeconds(0.15f);
        }
    }

    IEnumerator Spiral (float _create_deg) {
        float start_deg = 0;
        float create_deg = _create_deg;
        for (int i = 0; i < 50; ++i) {
            // This overload draws from Bullets. Each step turns 6° (4.5° plus 1.5°), and
            // create_deg jumps 15° after steps 0, 10, 20, 30 and 40. With _create_deg 0, shots go
            // 0°, 21°, 27°, ...
            float deg = create_deg + start_deg + 4.5f * i;
            Vector2 dir = Quaternion.Euler(0, 0, deg) * Vector2.right;
            GameObject g = Bullets.Alloc();
            if (g) {
                g.GetComponent<BulletCtrl>().Pool = Bullets;
                g.GetComponent<BulletCtrl>().Owner = gameObject;
                g.transform.position = transform.position;
                g.GetComponent<LinearMovable>().velocity = dir * 5.04f;
            }
            start_deg += (1.5f);
            if (i % 10 == 0)
                create_deg += (15f);
            yield return new WaitForSeconds(0.1f);
        }
    }

    IEnumerator Spiral_Back (float _create_deg) {
        float start_deg = 0;
        float create_deg = _create_deg;
        for (int i = 0; i < 50; ++i) {
            // Mirror of Spiral(float) with every term negated, so with _create_deg 0 shots go 0°,
            // −21°, −27°, ... and the spiral turns the other way.
            float deg = create_deg + start_deg - 4.5f * i;
            Vector2 dir = Quaternion.Euler(0, 0, deg) * Vector2.right;
            GameObject g = Bullets.Alloc();
            if (g) {
                g.GetComponent<BulletCtrl>().Pool = Bullets;
                g.GetComponent<BulletCtrl>().Owner = gameObject;
                g.transform.position = transform.position;
                g.GetComponent<LinearMovable>().velocity = dir * 5.04f;
            }
            start_deg -= (1.5f);
            if (i % 10 == 0)
                create_deg -= (15f);
            yield return new WaitForSeconds(0.1f);
        }
    }


    #endregion
}

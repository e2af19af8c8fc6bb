/*
 * Drives a computer-controlled PvP opponent that works through a PlayerCtrl on the same object.
 * Init builds its stats, weapon, cloth and skill objects, then starts three loops: CheckAIState
 * runs every frame to aim, dodge and die, MPCharge refills nMP, and CheckAIMachine calls
 * CheckStrategic every fAICheckRatio seconds. CheckStrategic turns the three step values into a
 * movement coroutine, held in procCurrPattern, and an attack coroutine, held in procAttackPattern
 * and started through StartAttackPattern. Movement coroutines move the transform directly, stop
 * short of Wall or Stone colliders found by GetHits, and set procCurrPattern back to null when
 * they finish.
 */
using AppDefine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Init reads a PlayerCtrl and a Rigidbody2D on this GameObject, a child path Hand/Weapon with a
/// SpriteRenderer, and a BoxCollider2D on the main camera, without null checks.
/// </summary>
public class PvPAICtrl : MonoBehaviour {
    /// <summary>
    /// The three step values are scaled as step/10 in every formula; the attribute limits them to
    /// 1-10 only in the Inspector, and CheckStrategic splits its behaviour between 1-5 and 6-10.
    /// </summary>
    [Range(1, 10)]
    public int nDeliberationStep = 1;               // 숙고 단계 (1객관 9주관)
    [Range(1, 10)]
    public int nPositivenessStep = 1;               // 긍정 단계 (1적극 9소극)
    [Range(1, 10)]
    public int nStrategicStep = 1;                  // 전략적 단계 (1행위 9결과)

    /// <summary>
    /// Seconds between CheckStrategic calls, and also the base length of the LinerMove and
    /// RndSpiralMove runs it starts.
    /// </summary>
    [Range(1, 10)]
    public float fAICheckRatio = 5.0f;              // AI 머신 체크 주기(초)

    /// <summary>
    /// Upgrade and status steps are read only by ApplyUpgradeContent and ApplyStatus during Init,
    /// so changing them later has no effect until those run again.
    /// </summary>
    public int nAttackPointStep;
    public int nCriticalStep;
    public int nHPStep;
    public int nMPRetetionStep;
    public int nRunSpeedStep;
    public int nBlinkCoolStep;
    public int nRangeStep;
    public int nReloadStep;
    /// <summary>
    /// This and fBlinkCoolTime are overwritten by ApplyUpgradeContent in Init, so the inline values
    /// only hold before it runs.
    /// </summary>
    public float fMPRatio = 2.5f;                   // MP 충전 주기(초)
    public float fBlinkCoolTime = 3.0f;             // 공간이동 스킬 재사용 시간

    public int nRankPoint;

    public int nCloth = (int)ItemData.nClothID;     // 의상
    /// <summary>
    /// Init resolves this through AppData.GetItemData; a null result gives the basicWeapon sprite
    /// and no weapon critical bonus.
    /// </summary>
    public int nWeapon = (int)ItemData.nWeaponID;   // 무기
    public int nPet = -1;                           // 펫

    /// <summary>
    /// Skill names without the Ctrl suffix; Init appends Ctrl and resolves a type. An empty string
    /// leaves the slot empty, and if all three first-slot names are empty CheckStrategic sets
    /// nTakeSkillCount to 0.
    /// </summary>
    public string strSkill1 = "";
    public string strSkill2 = "";
    public string strSkill3 = "";

    /// <summary>
    /// These three fill Skills_slot2 in the same way.
    /// </summary>
    public string strSkill4 = "";
    public string strSkill5 = "";
    public string strSkill6 = "";

    public PlayerCtrl playerctrl;                   // AI Player Ctrl
    public GameObject Target;                       // 추적 대상

    private Rigidbody2D body;

    /// <summary>
    /// Basic attack fired by NormalAttack; Init replaces it with the weapon's own attack when the
    /// weapon provides one.
    /// </summary>
    private SkillCtrl baseAttack = new BaseAttackCtrl();

    /// <summary>
    /// Cap for nMP in MPCharge.
    /// </summary>
    public int nMaxMP = 10;

    /// <summary>
    /// Set by CheckDeliberate and CheckPositiveness; NormalAttack keeps looping while this is false
    /// but only fires while it is true.
    /// </summary>
    [SerializeField]
    private bool bNormalAttack;                     // 공격 여부
    /// <summary>
    /// True only while nMP exceeded fMaxMPCharge at the last strategy check; it gates SkillUsing
    /// and SkillFire.
    /// </summary>
    [SerializeField]
    private bool bSkillUsing;                       // 스킬 사용 여부
    /// <summary>
    /// Rolled again on each strategy check and passed to the attack coroutine as its run length.
    /// </summary>
    [SerializeField]
    private float fAttackRatio = 2.0f;              // 공격 주기 (초)
    [SerializeField]
    private float fMinAttackRatio = 2.0f;           // 최소 공격 주기
    [SerializeField]
    private float fMinTrackingDistance = 3.0f;      // 최소 추적 범위
    /// <summary>
    /// Base of the MP threshold; the strategy checks add to it to produce fMaxMPCharge.
    /// </summary>
    [SerializeField]
    private float fMinMPCharge = 6.0f;              // 최대 마나
    [SerializeField]
    private float fMaxTrackingDistance = 3.0f;      // 최대 추적 범위
    [SerializeField]
    private float fMaxMPCharge = 6.0f;              // 마나 충전 사용 마나
    /// <summary>
    /// Chance that a SkillUsing turn fires the lowest-level skills first; recomputed in
    /// CheckStrategic.
    /// </summary>
    [SerializeField]
    private float fLowLevelSkillUsingRatio = 0.3f;    // 스킬 사용[하] 레벨 사용 비율
    [SerializeField]
    private float fHiwLevelSkillUsingRatio = 0.7f;    // 스킬 사용[상] 레벨 사용 비율
    /// <summary>
    /// How many skills one SkillUsing turn fires.
    /// </summary>
    [SerializeField]
    private int nTakeSkillCount = 1;                 // 스킬 사용 개수
    
    /// <summary>
    /// MP counter of this AI, copied into playerctrl.info.nMP by MPCharge and around each skill
    /// Fire in SkillUsing so the two stay equal.
    /// </summary>
    public int nMP;

    private WaitForSeconds AttackWait;
    /// <summary>
    /// Handle of the running movement coroutine, or null when none runs; movement coroutines clear
    /// it on exit, and the strategy code tests or replaces it.
    /// </summary>
    private Coroutine procCurrPattern;
    private Coroutine procAttackPattern;

    // Use this for initialization
    void Start () {
        Init();
    }

    /* 초기화 */
    public void Init() {
        playerctrl = GetComponent<PlayerCtrl>();

        // Order matters here: HP and fDetectRange are set first because ApplyStatus and
        // ApplyUpgradeContent add their steps to the current values, and fDefaultModeSpeed only
        // exists after ApplyUpgradeContent.
        playerctrl.info.fHP = playerctrl.info.fMaxHP = 25.0f;
        playerctrl.info.vDir = Quaternion.Euler(0, 0, Random.Range(0, 360.0f)) * Vector2.right;
        playerctrl.info.fDetectRange = 20.0f;

        ApplyUpgradeContent();
        ApplyStatus();

        // Slow speed is half the upgraded default; with nRunSpeedStep 4 the default is 2 +
        // 4*0.05*2 = 2.4, so slow is 1.2 and run is 2.4.
        playerctrl.info.fSlowModeSpeed = playerctrl.info.fDefaultModeSpeed*0.5f;
        playerctrl.info.fRunSpeed = playerctrl.info.fDefaultModeSpeed;

        playerctrl.weapon = AppData.GetItemData(nWeapon);

        var goWeapon = transform.Find("Hand").Find("Weapon").gameObject;

        // Critical stays in percentage points until the end: ApplyStatus's value plus the weapon's
        // fCritical, then divided by 100; from 0 with step 4 (2.0) and a weapon of 5, that gives
        // 0.07.
        float fCriticalRatio = playerctrl.info.fCritical;

        if (playerctrl.weapon != null) {
            // The weapon prefab supplies the sprite for the hand and, when present, the basic
            // attack skill.
            var weaponGo = ItemStates.Instance.GetWeaponFromDictionary(playerctrl.weapon.strName);
            goWeapon.GetComponent<SpriteRenderer>().sprite = weaponGo.GetComponent<SpriteRenderer>().sprite;
            var skillctrl = weaponGo.GetComponent<BasicAttackFromWeapon>().GetBasicAttackSkill();
            if (skillctrl != null) {
                baseAttack = skillctrl;
            }
            fCriticalRatio = playerctrl.info.fCritical + playerctrl.weapon.fCritical;
        } else {
            var weaponGo = ItemStates.Instance.GetWeaponFromDictionary("basicWeapon");
            goWeapon.GetComponent<SpriteRenderer>().sprite = weaponGo.GetComponent<SpriteRenderer>().sprite;
        }

        var cloth = AppData.GetItemData((int)AppData.nCloth);
        // Max HP gains the cloth's fMaxHP and HP is refilled to it; with nHPStep 3 and a cloth of
        // 5, that gives 25 + 3 + 5 = 33.
        float fMaxHP = playerctrl.info.fMaxHP;
        if (cloth != null) {
            fMaxHP = playerctrl.info.fMaxHP + cloth.fMaxHP;
        }
        playerctrl.info.fHP = playerctrl.info.fMaxHP = fMaxHP;
        playerctrl.info.fCritical = fCriticalRatio / 100.0f;

        playerctrl.bUseSkill = false;

        body = GetComponent<Rigidbody2D>();

        // 스킬 세트 적용
        var weaponSkills = new System.Type[] {
            strSkill1.Equals("")?null:System.Type.GetType(strSkill1 + "Ctrl"),
            strSkill2.Equals("")?null:System.Type.GetType(strSkill2 + "Ctrl"),
            strSkill3.Equals("")?null:System.Type.GetType(strSkill3 + "Ctrl"),
            strSkill4.Equals("")?null:System.Type.GetType(strSkill4 + "Ctrl"),
            strSkill5.Equals("")?null:System.Type.GetType(strSkill5 + "Ctrl"),
            strSkill6.Equals("")?null:System.Type.GetType(strSkill6 + "Ctrl")
        };

        // bMove starts false so the first strategy check may start an approach or flee move.
        playerctrl.info.bMove = false;

        // Slot 1, 2
        for (int j = 0; j < 3; j++) {
            // Type.GetType yields null for a name it cannot resolve, so such a slot is skipped
            // like an empty one; index j fills Skills[j] from the first three types and
            // Skills_slot2[j] from the last three.
            if (weaponSkills[j] != null) {
                playerctrl.Skills[j] = (SkillCtrl)System.Activator.CreateInstance(weaponSkills[j]);
            }
            if (weaponSkills[j + 3] != null) {
                playerctrl.Skills_slot2[j] = (SkillCtrl)System.Activator.CreateInstance(weaponSkills[j + 3]);
            }
        }

        // Slot 1,
        for (int j = 0; j < playerctrl.Skills.Length; j++) {
            if (playerctrl.Skills[j] != null) {
                // Every non-null entry of both arrays gets Player set before Init, not only the
                // entries created just above.
                playerctrl.Skills[j].Player = this.gameObject;
                playerctrl.Skills[j].Init();
            }
        }

        // Slot 2
        for (int j = 0; j < playerctrl.Skills_slot2.Length; j++) {
            if (playerctrl.Skills_slot2[j] != null) {
                playerctrl.Skills_slot2[j].Player = this.gameObject;
                playerctrl.Skills_slot2[j].Init();
            }
        }

        // 기본 공격 적용
        baseAttack.Player = this.gameObject;
        baseAttack.Init();

        // CheckAIState tests this collider with OverlapPoint to decide when the AI is on screen
        // and may take the Player-tagged object as its target.
        Camera.main.GetComponent<BoxCollider2D>().enabled = true;

        // Each call to Init starts another copy of these three loops.
        StartCoroutine(CheckAIState());
        StartCoroutine(MPCharge());
        StartCoroutine(CheckAIMachine());
    }

    /* 일정 주기로 AI 중추를 확인 */
    /* AI 중추 역할 : 적의 위치, 회피 방향 계산 등 */
    private IEnumerator CheckAIState() {
        // One pass per frame, apart from the half-second pause below.
        while (true) {
            if (Target) {
                Vector2 dir = (Target.transform.position - transform.position).normalized;
                // The heading error shrinks as nStrategicStep grows: at step 1, z = 0.1 and the
                // offset is Range(2.2, 15)*0.9, about 2 to 13.5 degrees; at step 10 the factor 1 -
                // z is 0, so the AI aims straight at the target.
                float z = (float)nStrategicStep / 10.0f;
                float rnd = Random.Range(1.5f+(7.0f*z), 15.0f)*(1.0f-z);
                // Half the time the offset is mirrored, and that branch also pauses this whole
                // loop for half a second before the new heading is applied, so the aim, dodge and
                // death checks wait as well.
                if (Random.value > 0.5f) {
                    rnd = -rnd;
                    yield return new WaitForSeconds(0.5f);
                }
                playerctrl.info.vDir = Quaternion.Euler(0, 0, rnd) * dir;
                playerctrl.info.vMoveDir = playerctrl.info.vDir;
            }
            /* 적이 없거나 죽으면 아무 방향으로 이동  */
            else if(Target == null) {
                var pos = (Vector2)transform.position;
                // Off screen the AI keeps wandering; once its position is inside the camera
                // collider it takes the Player-tagged object as its target.
                if (Camera.main.GetComponent<BoxCollider2D>().OverlapPoint(pos)) {
                    GameObject tar = GameObject.FindGameObjectWithTag("Player");
                    Target = tar;
                } else {
                    // Only one movement pattern runs at a time through procCurrPattern.
                    // A new wander starts only once the last pattern has cleared it.
                    if (System.Object.ReferenceEquals(procCurrPattern, null)) {
                        procCurrPattern = StartCoroutine(WariGari(1f));
                    }
                }
            }

            // Vector2.Angle only returns 0-180, so headings with negative y are mapped to 180-360;
            // for example, (0, -1) gives 90 and then 270.
            float deg = playerctrl.info.vDir.y < 0 ? 360.0f - Vector2.Angle(Vector2.right, playerctrl.info.vDir) : Vector2.Angle(Vector2.right, playerctrl.info.vDir);
            transform.rotation = Quaternion.Euler(0, 0, deg);

            // Dodging is considered only while the skill at index 3 is idle and the target has a
            // PlayerCtrl; the target counts as attacking when any of its Skills is in use or its
            // bUseSkill is set.
            if (!playerctrl.Skills[3].IsUsing() && Target != null && Target.GetComponent<PlayerCtrl>()) {
                var targetUsingSkill = Target.GetComponent<PlayerCtrl>().Skills.ToList().Find((SkillCtrl skill) => {
                    return skill != null && skill.IsUsing();
                });

                var blinking = Target.GetComponent<PlayerCtrl>().bUseSkill;

                if (targetUsingSkill != null || blinking) {
                    float z = (float)nStrategicStep / 10.0f;
                    float rnd = Random.value;
                    // The dodge fires when rnd reaches 0.05 + 0.5*(1 - z): at step 1 that is 0.5,
                    // about a 50% chance per frame, and at step 10 it is 0.05, about 95%.
                    bool probInvoke = ((0.05f+(0.5f*(1.0f-z))) <= rnd && rnd <= 1.0f);
                    int level = targetUsingSkill != null ? targetUsingSkill.level : 0;

                    if (probInvoke) {
                        int rnd1 = Random.Range(0, 2);
                        // Skills below level 5, and blinking with no skill in use (level 0), turn
                        // the move by 30 degrees; level 5 and higher turn it by 110.
                        if (0 <= level && level < 5) {
                            playerctrl.info.vMoveDir = Quaternion.Euler(0, 0, rnd1 == 0 ? 30.0f : -30.0f) * playerctrl.info.vMoveDir.normalized;
                        } else {
                            playerctrl.info.vMoveDir = Quaternion.Euler(0, 0, rnd1 == 0 ? 110.0f : -110.0f) * playerctrl.info.vMoveDir.normalized;
                        }
                        // SkillFire only fires while bSkillUsing is true, but the move direction
                        // above is changed either way.
                        SkillFire(3);
                    }
                }
            }

            if (playerctrl.info.fHP <= 0f) {
                // Deactivating the GameObject stops the coroutines running on it, which ends every
                // loop of this AI.
                playerctrl.info.nState = (int)AppData.STATE.DEAD;
                gameObject.SetActive(false);
            }

            yield return null;
        }
    }

    /* 일정 주기로 AI 메커니즘을 확인 */
    /* AI 메커니즘 역할 : 공격 전략 선택, 최적 경로 계산, 탈출 경로 계산, 스킬 사용 체크 등 */
    private IEnumerator CheckAIMachine() {
        while (true) {
            // The first check runs at once, before any wait.
            CheckStrategic();
            yield return new WaitForSeconds(fAICheckRatio);
        }
    }

    /* 일정 주기로 WariGari 전략 실시 */
    private IEnumerator WariGari(float _during) {
        float timer = 0f;
        float mtimer = _during;

        //타겟을 찾지못할때 무작위 회피
        float dist = playerctrl.info.fRunSpeed * _during;
        // The wander picks a fresh random heading and walks it for _during seconds at run speed.
        playerctrl.info.vDir = Quaternion.Euler(0, 0, Random.Range(0, 360.0f)) * Vector2.right;
        playerctrl.info.vMoveDir = playerctrl.info.vDir;
        
        float deg = playerctrl.info.vDir.y < 0 ? 360.0f - Vector2.Angle(Vector2.right, playerctrl.info.vDir) : Vector2.Angle(Vector2.right, playerctrl.info.vDir);

        var hits = GetHits(playerctrl.info.vDir.normalized, dist, new List<string> { "Wall", "Stone" });

        if (hits != null && hits.Count > 0) {
            // A Wall or Stone hit shortens the walk to 60% of that hit's distance; at speed 2 over
            // 1 s (distance 2), a wall at 1.5 gives distance 0.9 and 0.45 s.
            dist = hits[0].distance * 0.6f;
            mtimer = dist / playerctrl.info.fRunSpeed;
        }

        while (timer < mtimer) {
            transform.position = transform.position + (Vector3)playerctrl.info.vDir.normalized * playerctrl.info.fRunSpeed * Time.deltaTime;
            transform.rotation = Quaternion.Euler(0, 0, deg);
            yield return null;
            timer += Time.deltaTime;

            // As soon as a target exists, the wander hands over to CheckStrategic and stops, then
            // clears procCurrPattern below.
            if (Target != null) {
                CheckStrategic();
                break;
            }
        }

        procCurrPattern = null;
    }

    /* 일정 주기로 NormalAttack 전략 실시 (공격 시도) */
    private IEnumerator NormalAttack(float _during) {
        float timer = 0f;

        // The timer advances by fAttRatio, not by elapsed time, so the number of attempts is the
        // run length divided by fAttRatio, rounded up; 3 s at 1.0 gives attempts at 0, 1 and 2 s.
        while (timer < _during) {
            if (bNormalAttack) {
                baseAttack.Fire();
            }
            yield return new WaitForSeconds((float)playerctrl.info.fAttRatio);
            timer += playerctrl.info.fAttRatio;
        }
    }

    /* 일정 주기로 SkillUsing 전략 실시 (스킬 사용) */
    private IEnumerator SkillUsing(float _during) {
        float timer = 0f;

        // 1단계
        // - 스킬 사용
        while (timer < _during) {
            // bSkillUsing is read again on each turn and before each skill, because strategy
            // checks can change it during the waits.
            if (bSkillUsing) {
                float rnd = Random.value;
                var slice = _during;
                List<SkillCtrl> ret;

                // 낮은 레벨부터 사용
                if (0.0f <= rnd && rnd <= fLowLevelSkillUsingRatio) {
                    var skills = new List<SkillCtrl>(playerctrl.Skills);
                    // BlinkCtrl instances are left out, so the level ordering never picks them.
                    var query = skills.Where(skill => skill != null && !skill.GetType().Equals(System.Type.GetType("BlinkCtrl"))).OrderBy(skill=>skill.level);
                    ret = new List<SkillCtrl>(query);

                    for (int i = 0; i < nTakeSkillCount && i < ret.Count; i++) {
                        var skill = ret[i];
                        if (skill != null && bSkillUsing) {
                            // The MP copy in and out keeps nMP in step with whatever Fire does to
                            // info.nMP.
                            playerctrl.info.nMP = nMP;
                            skill.Fire();
                            nMP = playerctrl.info.nMP;
                        }
                        // After each skill the coroutine waits the whole run length, and this wait
                        // is not added to timer; 3 s with two skills adds 6 s before the fAttRatio
                        // wait.
                        yield return new WaitForSeconds(slice);
                    }
                } else if(fLowLevelSkillUsingRatio < rnd && rnd <= 1.0f) { // 높은 레벨부터 사용
                    var skills = new List<SkillCtrl>(playerctrl.Skills);
                    var query = skills.Where(skill => skill != null && !skill.GetType().Equals(System.Type.GetType("BlinkCtrl"))).OrderByDescending(skill => skill.level);
                    ret = new List<SkillCtrl>(query);

                    for (int i = 0; i < nTakeSkillCount && i < ret.Count; i++) {
                        var skill = ret[i];
                        if (skill != null && bSkillUsing) {
                            playerctrl.info.nMP = nMP;
                            skill.Fire();
                            nMP = playerctrl.info.nMP;
                        }
                        yield return new WaitForSeconds(slice);
                    }

                }
            }
            yield return new WaitForSeconds((float)playerctrl.info.fAttRatio);
            timer += playerctrl.info.fAttRatio;
        }
    }

    /* Only one attack pattern runs at a time: a new one stops the last */
    private void StartAttackPattern(IEnumerator _pattern) {
        if (procAttackPattern != null) {
            StopCoroutine(procAttackPattern);
        }
        procAttackPattern = StartCoroutine(_pattern);
    }

    private IEnumerator MPCharge()
    {
        while (true)
        {
            yield return new WaitForSeconds(fMPRatio);
            // One MP point is added per period, up to nMaxMP; with nMPRetetionStep 1 the period is
            // 3 - 0.45 = 2.55 s.
            nMP = Mathf.Min(nMaxMP, nMP+1);
            playerctrl.info.nMP = nMP;
        }
    }

    /* 숙고 단계에서 전략 체크 */
    private void CheckDeliberate() {
        float Iratio = (float)nDeliberationStep / 10f;
        // Higher deliberation widens the range of attack run lengths and tracking distance; at
        // step 5, fAttackRatio falls in 2-4.5 s, tracking is 3 + 3.75 = 6.75, and skills need nMP
        // above 7, so 8 or more.
        fAttackRatio = Random.Range(fMinAttackRatio, fMinAttackRatio + (5.0f* Iratio));
        AttackWait = new WaitForSeconds(fAttackRatio);

        fMaxTrackingDistance = fMinTrackingDistance + (7.5f * Iratio);
        fMaxMPCharge = fMinMPCharge + (2.0f * Iratio);
        // Skills are allowed only once MP has passed the charge threshold; at or below
        // fMaxMPCharge they are held while MP recharges.
        bSkillUsing = (nMP > fMaxMPCharge) ? true : false;

        if (Target) {
            // A target inside tracking range makes the AI flee. Because this branch needs bMove to
            // be false, the next check takes the else branch, which clears bMove and turns normal
            // attacks back on.
            if (!playerctrl.info.bMove && Vector2.Distance(Target.transform.position, transform.position) <= fMaxTrackingDistance) {
                playerctrl.info.bMove = true;
                bNormalAttack = false;
                if (procCurrPattern != null) {
                    StopCoroutine(procCurrPattern);
                }
                // This replaces the stopped movement pattern; the attack coroutine below runs
                // beside it through procAttackPattern.
                procCurrPattern = StartCoroutine(RndSpiralRunAway(Random.Range(3.0f, 7.0f)));
            }
            else {
                playerctrl.info.bMove = false;
                bNormalAttack = true;
            }

            // Here fN is the chance of NormalAttack: step 3 gives 0.4 for NormalAttack and 0.6 for
            // SkillUsing, and from step 9 on fN is at least 1, so NormalAttack is always chosen.
            float fN = 0.1f + (float)nStrategicStep / 10f;
            float fRnd = Random.value;
            if (0.0f <= fRnd && fRnd < fN) {
                StartAttackPattern(NormalAttack(fAttackRatio));
            } else {
                StartAttackPattern(SkillUsing(fAttackRatio));
            }
        }
    }

    /* 긍정 단계에서 전략 체크 */
    private void CheckPositiveness() {
        float Iratio = (float)nPositivenessStep / 10f;
        // Positiveness pulls attack run lengths and tracking distance down: at step 5,
        // fAttackRatio is in 0.25-2 and tracking is 3 - 3.75 = -0.75. From step 6 the lower bound
        // of fAttackRatio is below zero, and an attack coroutine given a value at or below zero
        // ends without a turn.
        fAttackRatio = Random.Range(fMinAttackRatio - 3.5f* Iratio, fMinAttackRatio);
        AttackWait = new WaitForSeconds(fAttackRatio);

        fMaxTrackingDistance = fMinTrackingDistance - (7.5f * Iratio);
        fMaxMPCharge = fMinMPCharge + (1.0f * Iratio);
        bSkillUsing = (nMP > fMaxMPCharge) ? true : false;

        if (Target) {
            // A target beyond tracking range makes the AI approach; once tracking goes negative
            // (step 5 and above), any idle check with a target starts LinerMove.
            if (!playerctrl.info.bMove && Vector2.Distance(Target.transform.position, transform.position) > fMaxTrackingDistance) {
                playerctrl.info.bMove = true;
                bNormalAttack = false;
                if (procCurrPattern != null) {
                    StopCoroutine(procCurrPattern);
                }
                procCurrPattern = StartCoroutine(LinerMove(Random.Range(3.0f,7.0f)));
            } else {
                playerctrl.info.bMove = false;
                bNormalAttack = true;
            }
            // The mapping here is the reverse of CheckDeliberate: fN is the chance of SkillUsing.
            float fN = 0.1f + (float)nStrategicStep / 10f;
            float fRnd = Random.value;
            if (0.0f <= fRnd && fRnd < fN) {
                StartAttackPattern(SkillUsing(fAttackRatio));
            } else {
                StartAttackPattern(NormalAttack(fAttackRatio));
            }
        }
    }

    /* 전략 단계에 맞는 전략 선택 */
    private void CheckStrategic() {
        float Iratio = (float)nStrategicStep / 10f;

        if (strSkill1 != "" || strSkill2 != "" || strSkill3 != "") {
            // Skills per turn grow with the step: steps 1-6 give 1, steps 7-9 give 2 (for example,
            // int(2.1) at step 7), and step 10 gives 3.
            nTakeSkillCount = Mathf.Max(1, (int)(3.0f * Iratio));
        } else {
            nTakeSkillCount = 0;
        }

        // Up to step 4 this stays at 0.3; step 5 gives 0.35 and step 10 gives 0.7, so higher steps
        // favour low-level skills first.
        fLowLevelSkillUsingRatio = Mathf.Max(0.3f, 0.7f * Iratio);
        fHiwLevelSkillUsingRatio = 1.0f - fLowLevelSkillUsingRatio;

        // The order of the two checks decides which of them gets the final say on fAttackRatio,
        // tracking, bSkillUsing and the attack pattern: the later call overwrites them. Steps
        // outside 1-10 change nothing here.
        if (1 <= nStrategicStep && nStrategicStep <= 5) {
            if (Target != null) {
                // An approach run lasts fAICheckRatio times the positiveness share, at least 0.1;
                // with 5 s and step 3 that is 1.5 s, and it starts only when no movement coroutine
                // is running.
                float div = Mathf.Max(0.1f, (float)nPositivenessStep / 10f);
                if (System.Object.ReferenceEquals(procCurrPattern, null)) {
                    procCurrPattern = StartCoroutine(LinerMove(fAICheckRatio * div));
                }
            }

            CheckPositiveness();
            CheckDeliberate();
        }
        else if (6 <= nStrategicStep && nStrategicStep <= 10) {
            if (Target != null) {
                float div = Mathf.Max(0.1f, (float)nDeliberationStep / 10f);
                if (System.Object.ReferenceEquals(procCurrPattern, null)) {
                    procCurrPattern = StartCoroutine(RndSpiralMove(fAICheckRatio * div));
                }
            }

            CheckDeliberate();
            CheckPositiveness();
        }

    }

    /* 타겟에게 다가가는 움직임 */
    private IEnumerator LinerMove(float _during) {
        // The distance is planned from the heading at start, but the heading is read again every
        // frame, so the path follows CheckAIState's aim while the length stays fixed.
        float timer = 0f;
        float mtimer = _during;
        float dist = playerctrl.info.fRunSpeed * _during;

        var hits = GetHits(playerctrl.info.vDir.normalized, dist, new List<string> { "Wall","Stone"});

        if (hits != null && hits.Count > 0) {
            dist = hits[0].distance * 0.6f;
            mtimer = dist / playerctrl.info.fRunSpeed;
        }
        
        while (timer < mtimer) {
            transform.position = transform.position + (Vector3)playerctrl.info.vDir.normalized * playerctrl.info.fRunSpeed * Time.deltaTime;
            yield return null;
            timer += Time.deltaTime;
        }

        procCurrPattern = null;
    }

    /* start 와 target 사이 임의 지점을 거쳐 움직임 ( Bazier 곡선, 방향 부드럽지 않음 )*/
    private IEnumerator RndSpiralMove(float _during) {
        float timer = 0f;

        // Target must not be null here; CheckStrategic starts this only after checking that.
        float dist = Vector2.Distance(transform.position, Target.transform.position);

        Vector3 start = transform.position;

        // The end point lies along the heading at 60% of the target distance, or at 60% of the
        // first Wall or Stone hit within 1.5 times that distance.
        var hits = GetHits(playerctrl.info.vDir.normalized, dist * 1.5f, new List<string> { "Wall", "Stone" });
        Vector3 end = start;

        if (hits != null && hits.Count > 0) {
            end += (Vector3)playerctrl.info.vDir.normalized * hits[0].distance * 0.6f;
        } else {
            end += (Vector3)playerctrl.info.vDir.normalized * dist * 0.6f;
        }

        // The middle point uses the heading turned by up to 30 degrees either way and is limited
        // by walls in the same way.
        float rnd = Random.Range(-30f, 30f);
        Vector2 newDir = Quaternion.Euler(0, 0, rnd) * playerctrl.info.vDir.normalized;
        hits = GetHits(newDir, dist, new List<string> { "Wall", "Stone" });
        Vector3 mid = start;
        
        if (hits != null && hits.Count > 0) {
            mid += (Vector3)newDir * hits[0].distance * 0.6f;
        } else {
            mid += (Vector3)newDir * dist * 0.6f;
        }

        // The run time is the length of the start-mid-end polyline divided by run speed; for a
        // target 10 away with no hits and a 30-degree turn, that is 6 + 3.1, giving about 4.55 s
        // at speed 2.
        dist = Vector2.Distance(start, mid) + Vector2.Distance( mid,end);

        float mtimer = dist / playerctrl.info.fRunSpeed;

        while (timer < mtimer) {
            // Position is set from AppData.Bazier_3 with t going from 0 toward 1, so the move
            // ignores the Rigidbody2D.
            transform.position = AppData.Bazier_3(timer / mtimer, start, mid, end);
            yield return null;
            timer += Time.deltaTime;
        }

        procCurrPattern = null;
    }
    
    /// <summary>
    /// Mirror of RndSpiralMove with the heading reversed, so both points lie behind the AI, away
    /// from the target; Target must not be null, and CheckDeliberate calls it only inside its
    /// Target check.
    /// </summary>
    private IEnumerator RndSpiralRunAway(float _during)
    {
        float timer = 0f;

        float dist = Vector2.Distance(transform.position, Target.transform.position);

        Vector3 start = transform.position;

        // The raycast points backwards, and the end point is then placed backwards, away from the
        // target.
        var hits = GetHits(-playerctrl.info.vDir.normalized, dist * 1.5f, new List<string> { "Wall", "Stone" });
        Vector3 end = start;

        if (hits != null && hits.Count > 0) {
            end += (Vector3)(-playerctrl.info.vDir.normalized) * hits[0].distance * 0.6f;
        } else {
            end += (Vector3)(-playerctrl.info.vDir.normalized) * dist * 0.6f;
        }

        float rnd = Random.Range(-30f, 30f);
        Vector2 Dir = Quaternion.Euler(0, 0, rnd) * (-playerctrl.info.vDir.normalized);
        Vector2 newDir = Dir;
        hits = GetHits(newDir, dist, new List<string> { "Wall", "Stone" });
        Vector3 mid = start;

        if (hits != null && hits.Count > 0) {
            mid += (Vector3)newDir * hits[0].distance * 0.6f;
        } else {
            mid += (Vector3)newDir * dist * 0.6f;
        }

        dist = Vector2.Distance(start, mid) + Vector2.Distance(mid, end);

        float mtimer = dist / playerctrl.info.fRunSpeed;

        while (timer < mtimer) {
            transform.position = AppData.Bazier_3(timer / mtimer, start, mid, end);
            yield return null;
            timer += Time.deltaTime;
        }

        procCurrPattern = null;
    }

    /* 스킬 발동 */
    public void SkillFire(int _idx) {
        // _idx must be a valid index into Skills; an empty slot, or bSkillUsing being false, means
        // nothing fires.
        if (playerctrl.Skills[_idx] != null && bSkillUsing) {
            playerctrl.Skills[_idx].Fire();
        }
    }

    /* 업그레이드 적용 */
    public void ApplyUpgradeContent() {

        // Each value comes from fixed bases, so repeated calls give the same result. Examples:
        // nMPRetetionStep 6 gives 3 - 2.7 = 0.3 s, and any step of 7 or more is held at 0.1;
        // nBlinkCoolStep 10 gives 3 - 1.2 = 1.8 s.
        float fCurrMP = 3.0f;
        float fCurrSpeed = 2.0f;
        float fCurrBlinkCool = 3.0f;
        float fCurrRange = (float)playerctrl.info.fDetectRange;

        fMPRatio = Mathf.Max(fCurrMP - (nMPRetetionStep * 0.15f * fCurrMP), 0.1f);
        playerctrl.info.fDefaultModeSpeed = fCurrSpeed + (nRunSpeedStep * 0.05f * fCurrSpeed);
        fBlinkCoolTime = Mathf.Max(fCurrBlinkCool - (nBlinkCoolStep * 0.04f * fCurrBlinkCool), 0.1f);
        // This one adds to the current range, so every extra call adds nRangeStep*0.1 again.
        playerctrl.info.fDetectRange = fCurrRange + (nRangeStep * 0.1f);
    }

    /* 상태 적용 */
    public void ApplyStatus() {
        // Each step is added to the current value, so a second call adds it again; Init resets max
        // HP to 25 first, so nHPStep 3 lands on 28.
        float fCurrAtt = playerctrl.info.fAtt;
        float fCurrCrit = playerctrl.info.fCritical;
        float fCurrHP = playerctrl.info.fMaxHP;

        playerctrl.info.fAtt = fCurrAtt + (nAttackPointStep * 0.1f);
        playerctrl.info.fCritical = fCurrCrit + (nCriticalStep * 0.5f);
        playerctrl.info.fMaxHP = fCurrHP + (nHPStep * 1f);
    }

    private List<RaycastHit2D> GetHits(Vector2 _dir, float _dist, List<string> _tags) {
        // Casts from the AI's position along _dir up to _dist and keeps only hits whose collider
        // tag is in _tags; with no such hits the result is an empty list.
        return new List<RaycastHit2D>(Physics2D.RaycastAll(transform.position, _dir, _dist)).FindAll(c => {
            return _tags.FindAll(s => {
                return s.Equals(c.collider.transform.tag);
            }).Count > 0;
        });
    }
}

using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

/// <summary>
/// 플레이어 : 가상 패드나 자동 모드로 움직이고, 무기의 기본 공격과 슬롯의 스킬을 쓴다.
/// MP 는 fMPRatio 초마다 1 씩 차고, 기본 공격 탄은 다 쓰면 한 번에 재장전한다.
/// </summary>
public class PlayerCtrl : MonoBehaviour
{
    /// <summary>
    /// 플레이어 상태 (info.nState). 한 상태를 여러 이름으로 부른다: EState 가 값을 갖고
    /// Status, eState, PlayerInfo.State 는 같은 값의 다른 이름이다. 32 는 피격 무시 상태.
    /// </summary>
    public enum EState { Idle = 0, Run = 1, Attack = 2, STATE_GETTING = 3, Invincibility = 32 }
    public enum Status { Run = (int)EState.Run, Freeze_ActionFight = (int)EState.Invincibility }
    public enum eState { STATE_GETTING = (int)EState.STATE_GETTING }

    [System.Serializable]
    public class PlayerInfo : ObjectInfo
    {
        public static class State
        {
            public const int Respawn = (int)EState.Invincibility;   // 피격 무시
        }

        public Vector2 vMoveDir = Vector2.right;    // 입력 방향
        public ObscuredInt nMP = 0;
        public ObscuredInt nMaxMP = 10;
        public ObscuredFloat fMPRatio = 3.0f;       // MP 충전 주기(초)
        public ObscuredBool bAtt = false;
        public ObscuredBool bMove = false;
        public ObscuredBool bRev = false;           // 방향 반전 함정
        public ObscuredBool bSkillLock = false;     // 스킬 잠금 함정
        public ObscuredBool bSlow = false;
        public ObscuredInt nCurrentElement = 4;     // 0 불, 1 얼음, 2 전기, 3 바람, 4 공통(무기)
        public ObscuredInt nCurrentKillCount = 0;
        public ObscuredFloat fGoldRatio = 1.0f;
        public ObscuredFloat fBlinkCooltime = 3.0f;
        public ObscuredFloat fAttRatio = 0.5f;      // 기본 공격 주기(초)
        public ObscuredFloat fCritical = 0.0f;
    }

    public PlayerInfo info = new PlayerInfo();

    // Skills[3] 은 공간이동(Blink), 프리셋과 상관없이 쓴다.
    public SkillCtrl[] Skills = new SkillCtrl[] { null, null, null, new BlinkCtrl() };
    public SkillCtrl[] Skills_slot2 = new SkillCtrl[3];
    public SkillCtrl baseAttack = new BaseAttackCtrl();
    public ItemData weapon;

    public GameObject[] MagicCircles;               // 원소별 마법진 (0 불, 1 얼음, 2 전기, 3 바람)

    public bool bAuto = false;
    public bool bUseSkill = false;
    public bool bUseAllReload = false;              // 탄을 다 써서 재장전한 적이 있는지
    public int nFallRiverCount = 0;

    bool bFreeze = false;
    float fPrevAttTime = -999.0f;
    Coroutine procAuto;

    /* 초기화 : 능력치, 업그레이드, 무기의 기본 공격, 슬롯의 스킬 */
    public void Init()
    {
        AppData.bClearProc = false;
        AppData.nCurrentBasicAttackCount = 0;

        // 공격, 치명(%), 체력
        object[] status = AppData.GetPlayerStatus();
        info.fAtt = (float)System.Convert.ToDouble(status[0]);
        info.fCritical = (float)System.Convert.ToDouble(status[1]) / 100.0f;
        info.fHP = info.fMaxHP = (float)System.Convert.ToDouble(status[2]);
        info.nMP = 0;

        // 업그레이드 적용 (PvPAICtrl.ApplyUpgradeContent 와 같은 식)
        info.fMPRatio = Mathf.Max(3.0f - (AppData.nUpgradeMpRetentionStep * 0.15f * 3.0f), 0.1f);
        info.fDefaultModeSpeed = 2.0f + (AppData.nUpgradeRunSpeedStep * 0.05f * 2.0f);
        info.fBlinkCooltime = Mathf.Max(3.0f - (AppData.nUpgradeBlinkCoolStep * 0.04f * 3.0f), 0.1f);
        info.fDetectRange = info.fDetectRange + (AppData.nUpgradeRangeStep * 0.1f);
        info.fGoldRatio = 1.0f + (AppData.nUpgradeGoldStep * 0.1f);
        info.fSlowModeSpeed = info.fDefaultModeSpeed * 0.5f;
        info.fRunSpeed = info.fDefaultModeSpeed;
        info.bMove = false;
        bUseSkill = false;

        // 무기 : 모양과 기본 공격
        weapon = AppData.GetItemData(AppData.nWeapon);
        GameObject goWeapon = transform.Find("Hand").Find("Weapon").gameObject;
        GameObject weaponGo = ItemStates.Instance.GetWeaponFromDictionary(weapon != null ? (string)weapon.strName : "basicWeapon");
        goWeapon.GetComponent<SpriteRenderer>().sprite = weaponGo.GetComponent<SpriteRenderer>().sprite;
        baseAttack = new BaseAttackCtrl();
        if (weapon != null)
        {
            SkillCtrl skillctrl = weaponGo.GetComponent<BasicAttackFromWeapon>().GetBasicAttackSkill();
            if (skillctrl != null)
                baseAttack = skillctrl;
        }

        // 스킬 세트 적용 : 슬롯 1~3 은 Skills, 4~6 은 Skills_slot2
        string[] strSlots = { AppData.strSkillSlot1, AppData.strSkillSlot2, AppData.strSkillSlot3,
                              AppData.strSkillSlot4, AppData.strSkillSlot5, AppData.strSkillSlot6 };
        Skills = new SkillCtrl[] { null, null, null, new BlinkCtrl() };
        Skills_slot2 = new SkillCtrl[3];
        for (int j = 0; j < 6; j++)
        {
            System.Type type = string.IsNullOrEmpty(strSlots[j]) ? null : System.Type.GetType(strSlots[j] + "Ctrl");
            if (type == null) continue;
            if (j < 3) Skills[j] = (SkillCtrl)System.Activator.CreateInstance(type);
            else Skills_slot2[j - 3] = (SkillCtrl)System.Activator.CreateInstance(type);
        }

        foreach (SkillCtrl skill in new SkillCtrl[] { Skills[0], Skills[1], Skills[2], Skills[3], Skills_slot2[0], Skills_slot2[1], Skills_slot2[2], baseAttack })
        {
            if (skill != null)
            {
                skill.Player = gameObject;
                skill.Init();
            }
        }

        StartCoroutine(MPCharge());
    }

    void Update()
    {
        if (bFreeze || info.fHP <= 0)
            return;

        if (info.bMove && info.vMoveDir != Vector2.zero)
        {
            transform.position += (Vector3)(info.vMoveDir.normalized * info.fRunSpeed * Time.deltaTime);
            CalcRotationFromVector(info.vMoveDir);
        }
    }

    IEnumerator MPCharge()
    {
        while (true)
        {
            yield return new WaitForSeconds(info.fMPRatio);
            // MP 는 fMPRatio 초마다 1 씩, nMaxMP 까지
            info.nMP = Mathf.Min((int)info.nMaxMP, (int)info.nMP + 1);
        }
    }

    /* 기본 공격 : 탄이 남았고 공격 주기가 지났을 때. 겨눌 적이 없어 취소된 공격은 탄을 쓰지 않는다 */
    public void Attack()
    {
        if (bFreeze || info.fHP <= 0 || IsReload_AllBullet() || Time.time - fPrevAttTime < info.fAttRatio)
            return;

        bUseSkill = false;
        baseAttack.Fire();
        if (bUseSkill)
        {
            fPrevAttTime = Time.time;
            AppData.nCurrentBasicAttackCount += 1;
            if (IsReload_AllBullet())
                StartCoroutine(Reload());
        }
    }

    /* 탄을 다 쓰면 재장전 시간 뒤에 다시 채운다 */
    IEnumerator Reload()
    {
        bUseAllReload = true;
        yield return new WaitForSeconds(Mathf.Max(2.0f - (AppData.nUpgradeReloadStep * 0.1f), 0.1f));
        AppData.nCurrentBasicAttackCount = 0;
    }

    public bool IsReload_AllBullet()
    {
        return AppData.nCurrentBasicAttackCount >= AppData.nMaxBasicAttackCount;
    }

    SkillCtrl GetSkill(int _idx, int _preset)
    {
        // 공간이동(3)은 프리셋과 상관없이 Skills[3]
        if (_preset == 0 || _idx == 3)
            return Skills[_idx];
        return Skills_slot2[_idx];
    }

    public bool IsLackMp(int _idx, int _preset)
    {
        SkillCtrl skill = GetSkill(_idx, _preset);
        return skill != null && (int)info.nMP < skill.cost;
    }

    public bool IsFirable(int _idx, int _preset)
    {
        SkillCtrl skill = GetSkill(_idx, _preset);
        return skill != null && !bFreeze && !info.bSkillLock && info.fHP > 0 && (int)info.nMP - skill.cost >= 0;
    }

    /* 스킬 발동 */
    public void SkillFire(int _idx, int _preset)
    {
        SkillCtrl skill = GetSkill(_idx, _preset);
        if (skill == null || info.bSkillLock)
            return;

        skill.Fire();

        // 스킬을 한 번이라도 쓰면 "스킬 없이 클리어" 는 실패 (스테이지와 요일 던전)
        if (_idx < 3)
        {
            if (GetMainScene() != null)
                GetMainScene().bDontSkill = false;
            DayDungeonSceneCtrl dungeon = FindObjectOfType<DayDungeonSceneCtrl>();
            if (dungeon != null)
                dungeon.bDontSkill = false;
        }
    }

    /* 자동 모드 : 가장 가까운 적에게 다가가며 기본 공격 */
    public void StartAutoStage()
    {
        bAuto = true;
        if (procAuto != null)
            StopCoroutine(procAuto);
        procAuto = StartCoroutine(AutoStage());
    }

    public void StopAutoStage()
    {
        bAuto = false;
        if (procAuto != null)
            StopCoroutine(procAuto);
        procAuto = null;
        info.bMove = false;
    }

    IEnumerator AutoStage()
    {
        while (true)
        {
            GameObject tar = FindTarget(float.MaxValue);
            if (tar != null && !bFreeze && info.fHP > 0)
            {
                Vector2 dir = tar.transform.position - transform.position;
                info.vMoveDir = dir.normalized;
                // 사거리의 80% 안까지 다가간다
                info.bMove = dir.magnitude > info.fDetectRange * 0.8f;
                Attack();
            }
            else
            {
                info.bMove = false;
            }
            yield return null;
        }
    }

    /* 사거리 안의 가장 가까운 적 (플레이어는 Enemy/RobyMob, PvP 의 AI 는 Player 를 노린다) */
    GameObject FindTarget(float _range)
    {
        string[] tags = CompareTag("Enemy") ? new[] { "Player" } : new[] { "Enemy", "RobyMob" };
        GameObject ret = null;
        float fMin = _range;
        foreach (string tag in tags)
        {
            foreach (GameObject go in GameObject.FindGameObjectsWithTag(tag))
            {
                if (go == gameObject)
                    continue;
                if (go.GetComponent<MonsterBase>() != null && go.GetComponent<MonsterBase>().info.fHP <= 0)
                    continue;
                float fDist = Vector2.Distance(go.transform.position, transform.position);
                if (fDist <= fMin)
                {
                    fMin = fDist;
                    ret = go;
                }
            }
        }
        return ret;
    }

    /* 스킬 방향 : 사거리 안에 적이 있으면 그 쪽, 없으면 주어진 방향 */
    public Vector2 GetSkillDir(Vector2 _dir)
    {
        GameObject tar = FindTarget(info.fDetectRange);
        if (tar == null)
            return _dir.normalized;
        return ((Vector2)(tar.transform.position - transform.position)).normalized;
    }

    /* 기본 공격 방향 : 사거리 안에 적이 없으면 zero (공격 취소) */
    public Vector2 GetSkillDir_2(Vector2 _dir)
    {
        GameObject tar = FindTarget(info.fDetectRange);
        if (tar == null)
            return Vector2.zero;
        return ((Vector2)(tar.transform.position - transform.position)).normalized;
    }

    /* 사거리 : 그 방향의 첫 벽까지, 벽이 없으면 fDetectRange */
    public float GetMaxAttackDistance(Vector2 _dir)
    {
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(transform.position, _dir.normalized, info.fDetectRange))
        {
            if (hit && hit.collider.CompareTag("Wall"))
                return hit.distance;
        }
        return info.fDetectRange;
    }

    public void CalcRotationFromVector(Vector2 _dir)
    {
        float deg = _dir.y < 0 ? 360.0f - Vector2.Angle(Vector2.right, _dir) : Vector2.Angle(Vector2.right, _dir);
        transform.rotation = Quaternion.Euler(0, 0, deg);
    }

    /* 이동, 공격 정지 (공간이동, 연출) */
    public void Freeze(bool _freeze)
    {
        bFreeze = _freeze;
    }

    public void OnOffPlayerSprite(bool _on)
    {
        foreach (SpriteRenderer spr in GetComponentsInChildren<SpriteRenderer>(true))
            spr.enabled = _on;
    }

    /* 피격 : 지금 씬의 피격 화면 효과 */
    public void HitAnim()
    {
        foreach (string strScene in new[] { "MainScene", "DayDungeonScene", "WorldBossScene", "TutorialScene" })
        {
            GameObject scene = GameObject.Find(strScene);
            if (scene != null)
                scene.SendMessage("OnHitUIAnim", SendMessageOptions.DontRequireReceiver);
        }
    }

    public MainSceneCtrl GetMainScene()
    {
        GameObject main = GameObject.Find("MainScene");
        return main != null ? main.GetComponent<MainSceneCtrl>() : null;
    }

    /* 용암 : 들어 있는 동안 1초마다 HP 1 감소 (MonsterBase.InLava 와 같음) */
    IEnumerator InLava()
    {
        WaitForSeconds wait = new WaitForSeconds(1.0f);
        do
        {
            info.fHP = Mathf.Max(info.fHP - 1.0f, 0);
            HitAnim();
            yield return wait;
        } while (info.bInLava);
    }
}

/*
 * Tracks five ailments on one monster, each in its own SAInfo. Take sets an ailment's timer and,
 * only when it is not already active, shows its effect child and starts one Proc coroutine. Proc
 * counts the timer down, deals burn ticks, then clears the state and hides the effect. Update
 * reads the states every frame and sets the monster's run speed from them. Init must run first,
 * because until then mob is null and Update does nothing.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

/// <summary>
/// 몬스터의 상태 이상 ("Prefabs/StatusAilments", 몬스터의 자식 "StatusAilments").
/// 화상은 1초마다 피해, 빙결/감전/기절은 멈춤, 둔화는 느려짐. 다시 걸리면 시간만 새로 잰다.
/// 효과 오브젝트는 같은 이름의 자식 (Burnning, Freezing, ElectricShock, Fainting, Slow) 이 있으면 켠다.
/// </summary>
public class StatusAilments : MonoBehaviour
{
    public enum StatusAilmentsType
    {
        StatusAilments_None,
        StatusAilments_Burnning,
        StatusAilments_Freezing,
        StatusAilments_ElectricShock,
        StatusAilments_Fainting,
        StatusAilments_Slow,
    }

    [System.Serializable]
    public class SAInfo
    {
        public ObscuredInt nState = 0;      // 0 : 없음, 1 : 걸림
        public float fTimer = 0f;           // 남은 시간
        public string strEffect = "";       // 효과 자식 이름
    }

    public SAInfo infoBurn = new SAInfo { strEffect = "Burnning" };
    public SAInfo infoFreeze = new SAInfo { strEffect = "Freezing" };
    public SAInfo infoElectricShock = new SAInfo { strEffect = "ElectricShock" };
    public SAInfo infoFaint = new SAInfo { strEffect = "Fainting" };
    public SAInfo infoSlow = new SAInfo { strEffect = "Slow" };

    public float fBurnTime = 3.0f;          // 화상 : 1초마다 플레이어 피해의 fBurnRatio
    public float fBurnRatio = 0.2f;
    public float fFreezeTime = 1.0f;        // 빙결, 감전 : 단계마다 10% 길어진다
    public float fShockTime = 0.5f;
    public float fFaintTime = 1.5f;
    public float fSlowTime = 3.0f;          // 둔화 : 단계마다 10% 더 느려진다 (최소 20%)
    public float fSlowRatio = 0.6f;

    private MonsterBase mob;
    private ObjectPool Fonts;
    private bool bHold = false;
    private float fSlow = 1.0f;

    /// <summary>
    /// The damage-font pool is built only on the first Init and kept when the monster is inited
    /// again; each Init clears every ailment and hides all effects.
    /// </summary>
    public void Init(GameObject _owner)
    {
        mob = _owner.GetComponent<MonsterBase>();
        if (Fonts == null)
        {
            Fonts = new ObjectPool();
            Fonts.Init(3, Resources.Load<GameObject>("Prefabs/DamageFont"), gameObject);
        }
        AllReleaseSA();
        AllEffectOff();
    }

    public void Burnning() { Take(infoBurn, fBurnTime); }
    /// <summary>
    /// Each level above 1 adds 10% to the duration: a level 3 freeze lasts 1.0 * 1.2 = 1.2 s.
    /// </summary>
    public void Freezing(int _level) { Take(infoFreeze, fFreezeTime * (1.0f + 0.1f * (_level - 1))); }
    public void ElectricShocking(int _level) { Take(infoElectricShock, fShockTime * (1.0f + 0.1f * (_level - 1))); }
    public void Fainting() { Take(infoFaint, fFaintTime); }
    public void Slowing(int _level)
    {
        // Level 1 gives 0.6 of default speed and level 3 gives 0.4; level 5 and above stop at 0.2.
        // The ratio is set even while already slowed, so the latest level applies.
        fSlow = Mathf.Max(0.2f, fSlowRatio - 0.1f * (_level - 1));
        Take(infoSlow, fSlowTime);
    }

    void Take(SAInfo _sa, float _during)
    {
        // Taking an active ailment again only resets its timer to the new duration; the running
        // Proc reads it, so no second coroutine or damage stream starts.
        _sa.fTimer = _during;
        if (_sa.nState == 0)
        {
            _sa.nState = 1;
            Effect(_sa, true);
            StartCoroutine(Proc(_sa));
        }
    }

    IEnumerator Proc(SAInfo _sa)
    {
        float fTick = 0f;
        while (_sa.fTimer > 0f)
        {
            // fTick starts at 0, so the first burn lands on the first frame and the next ones
            // follow a second apart, about three for a 3 s burn.
            if (_sa == infoBurn && (fTick -= Time.deltaTime) <= 0f)
            {
                fTick = 1.0f;
                Burn();
            }
            yield return null;
            _sa.fTimer -= Time.deltaTime;
        }
        // Clearing the state here lets the next Take start a fresh Proc.
        _sa.nState = 0;
        Effect(_sa, false);
    }

    void Burn()
    {
        GameObject player = AppData.FindPlayer();
        if (player == null || mob.info.fHP <= 0)
            return;

        // With player damage 50, each tick deals 50 * 0.2 = 10, and HP is floored at 0.
        float dm = AppData.GetPlayerDm(player) * fBurnRatio;
        mob.info.fHP = Mathf.Max(mob.info.fHP - dm, 0);
        GameObject font = Fonts.Alloc();
        if (font)
            font.GetComponent<DamageFont>().SAFire(dm, Fonts);
    }

    void Update()
    {
        if (mob == null)
            return;

        // 걸려 있는 동안 이동 속도를 매 프레임 붙잡고, 풀리면 기본 속도로 되돌린다
        float fRatio = 1.0f;
        // Freeze, shock and faint outrank slow, so a monster that is both frozen and slowed stops.
        if (infoFreeze.nState != 0 || infoElectricShock.nState != 0 || infoFaint.nState != 0)
            fRatio = 0.0f;
        else if (infoSlow.nState != 0)
            fRatio = fSlow;

        // bHold makes the default speed come back only once, on the frame the last ailment ends,
        // instead of being forced every frame.
        if (fRatio < 1.0f)
        {
            mob.info.fRunSpeed = mob.info.fDefaultModeSpeed * fRatio;
            bHold = true;
        }
        else if (bHold)
        {
            mob.info.fRunSpeed = mob.info.fDefaultModeSpeed;
            bHold = false;
        }
    }

    void Effect(SAInfo _sa, bool _on)
    {
        Transform fx = transform.Find(_sa.strEffect);
        if (fx != null)
            fx.gameObject.SetActive(_on);
    }

    public void AllEffectOff()
    {
        foreach (SAInfo sa in new[] { infoBurn, infoFreeze, infoElectricShock, infoFaint, infoSlow })
            Effect(sa, false);
    }

    public void AllReleaseSA()
    {
        // This stops every Proc on this component but leaves the effect children as they are, so
        // Init calls AllEffectOff afterwards.
        StopAllCoroutines();
        foreach (SAInfo sa in new[] { infoBurn, infoFreeze, infoElectricShock, infoFaint, infoSlow })
        {
            sa.nState = 0;
            sa.fTimer = 0f;
        }
    }
}

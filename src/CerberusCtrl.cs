/*
 * Runs a stationary three-headed boss. Init pins it in place and starts a loop that keeps each
 * head's aim vector current, plus a timed fan attack fired from all three heads. ApplyData maps
 * pattern names from loaded data to six attack coroutines, and MakeMonstersSequence turns each
 * loaded sequence line into a list of those patterns with float values. Each attack coroutine sets
 * the state to Attack, drives an animator flag and spawns pooled projectiles. It then returns to
 * Idle and clears procCurrPattern, which the fan attack checks before firing. bCross is set only
 * during the bone rain and lets the fan attack run over that one pattern.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class CerberusCtrl : MonsterBase
{
    /// <summary>
    /// Pools for fan shots, hand strike areas, hand sprites, falling bones, the three orbs and
    /// their burst shots; the inherited Bullets pool carries the wave and spiral shots.
    /// </summary>
    ObjectPool NBullets = new ObjectPool();
    ObjectPool Foots = new ObjectPool();
    ObjectPool Hand = new ObjectPool();
    ObjectPool Bones = new ObjectPool();
    ObjectPool Centers = new ObjectPool();
    ObjectPool Fires = new ObjectPool();
    public Vector2 vCerberusDir = Vector2.down;
    /// <summary>
    /// These are unit vectors from each head to its fire point, rewritten every frame by
    /// CheckCerberusState, so inspector values only count before its first pass.
    /// CerberusHandAreaCtrl also reads vCenterHeadDir to rotate each hand strike.
    /// </summary>
    public Vector2 vRightHeadDir = Vector2.right;
    public Vector2 vLeftHeadDir = Vector2.left;
    public Vector2 vCenterHeadDir = Vector2.down;
    //발사구
    public GameObject RightFirePos;
    public GameObject LeftFirePos;
    public GameObject CenterFirePos;

    //머리 방향
    public GameObject RightHead;
    public GameObject LeftHead;
    public GameObject CenterHead;

    //교차 방향 만들기(눈빔 소환돌진 + 일반)
    bool bCross = false;

    /// <summary>
    /// Fills each pool from its prefab in MyOriBullets: the inherited Bullets pool takes index 0,
    /// then indices 1 to 6 in declaration order. MyOriBullets therefore needs at least seven
    /// entries. Every Alloc below is null-checked, so a shot is skipped when its pool yields
    /// nothing.
    /// </summary>
    private void Awake()
    {
        StartCoroutine(Bullets.InitAsync(300, 30, MyOriBullets[0]));
        StartCoroutine(NBullets.InitAsync(72, 36, MyOriBullets[1]));
        StartCoroutine(Foots.InitAsync(50, 25, MyOriBullets[2]));
        StartCoroutine(Hand.InitAsync(50, 25, MyOriBullets[3]));
        StartCoroutine(Bones.InitAsync(80, 20, MyOriBullets[4]));
        StartCoroutine(Centers.InitAsync(3, 3, MyOriBullets[5]));
        StartCoroutine(Fires.InitAsync(60, 30, MyOriBullets[6]));
    }

    private void Start()
    {
        info.bHumming = false;
        transform.rotation = Quaternion.Euler(0, 0, 0);
    }

    /// <summary>
    /// Sets the boss stats before base.Init. It then starts the transform lock and hands ComeAnim
    /// three looping coroutines: the pattern state machine, the head aim tracker and the timed fan
    /// attack.
    /// </summary>
    public override void Init()
    {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;      //변경
        info.fHP = info.fMaxHP = 1000;
        info.fDetectRange = 4;
        info.bHumming = false;
        transform.rotation = Quaternion.Euler(0, 0, 0);
        base.Init();

        StartCoroutine(FreezeTransform());
        ComeAnim(new System.Func<IEnumerator>[]{
            StateMachine,
            CheckCerberusState,NormalAttack
        });
        SoundManager.Instance.Play("sfx_boss_08_voice_01");
    }


    /// <summary>
    /// Stops the current pattern and each coroutine recorded in liUsedCoroutines, then empties the
    /// list so a later cancel does not stop them again.
    /// </summary>
    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (var coroutine in liUsedCoroutines)
            StopCoroutine(coroutine);
        liUsedCoroutines.Clear();
    }

    /// <summary>
    /// Returns the live projectiles of these six pools before death.
    /// </summary>
    public override void ActionBeforeDie()
    {
        Bullets.AllFree();
        Foots.AllFree();
        Hand.AllFree();
        Bones.AllFree();
        Centers.AllFree();
        Fires.AllFree();
    }

    //패턴을 리스트 파일로 변환
    protected override void MakeMonstersSequence()
    {
        // Each LoadData.liSeq entry becomes one pattern list in info.liSeq, in the same order.
        int nCount = LoadData.liSeq.Count;
        for (int i = 0; i < nCount; i++)
        {
            // Tokens are split on commas; empty ones, as from a trailing comma, are skipped at the
            // Length check.
            List<string> liSeq = new List<string>(LoadData.liSeq[i].Split(','));
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> liPattern = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
            for (int j = 0; j < liSeq.Count; j++)
            {
                if (liSeq[j].Length > 0)
                {
                    string[] pattern = liSeq[j].Split(':');
                    // A token has the form "(name:value)". Substring(1, ...) drops the opening
                    // parenthesis, and the value is read up to the closing one. Example:
                    // "(뼈다귀:2.5)" gives name "뼈다귀" and 2.5. The invariant culture makes the dot
                    // parse under any locale, and a token without ':' or ')' throws.
                    string strTitle = pattern[0].Substring(1, pattern[0].Length - 1);
                    float slice = float.Parse(pattern[1].Substring(0, pattern[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);
                    // Names not registered in ApplyData still take a slot, bound to NonePattern,
                    // so the list keeps its length and values.
                    if (dicKorPatterns.ContainsKey(strTitle))
                    {
                        liPattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[strTitle], slice));
                    }
                    else
                    {
                        liPattern.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), slice));
                    }
                }

            }

            info.liSeq.Add(liPattern);
        }
    }

    /// <summary>
    /// Registers the six pattern names that sequence data may use, then builds the sequences. The
    /// dictionary must be filled first because MakeMonstersSequence looks names up in it.
    /// Dictionary.Add throws if a name is already present.
    /// </summary>
    protected override void ApplyData()
    {
        if (LoadData.liPattern_Kor.Count >= 0)
        {
            dicKorPatterns.Add("뼈다귀", new MonsterPattern(BoneAtt));
            dicKorPatterns.Add("브레스공격", new MonsterPattern(BreathAtt));
            dicKorPatterns.Add("이중공격", new MonsterPattern(BoomAtt));
            dicKorPatterns.Add("옆면공격", new MonsterPattern(SideAtt));
            dicKorPatterns.Add("발도장", new MonsterPattern(HandAtt));
            dicKorPatterns.Add("파형공격", new MonsterPattern(BigWave));

            MakeMonstersSequence();
        }
    }
    /// <summary>
    /// Each frame, recomputes the unit vector from each head to its fire point, so shots aimed with
    /// these follow the heads as the animation moves them.
    /// </summary>
    IEnumerator CheckCerberusState()
    {
        while (true)
        {
            //왼 오른 머리는 중앙으로(중앙 머리는 아래쪽으로)
            vRightHeadDir = (RightFirePos.transform.position - RightHead.transform.position).normalized;
            vLeftHeadDir = (LeftFirePos.transform.position - LeftHead.transform.position).normalized;
            vCenterHeadDir = (CenterFirePos.transform.position - CenterHead.transform.position).normalized;
            yield return null;
        }
    }


    /// <summary>
    /// Re-finds the object tagged Player as Target and restores the default speed. It then clears
    /// animator bools att1 through attN, where N is the animator's total parameter count; with
    /// three parameters it clears att1, att2 and att3.
    /// </summary>
    void IdleMode()
    {
        int nAttNo = this.GetComponent<Animator>().parameterCount;
        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = 0;
        info.fRunSpeed = info.fDefaultModeSpeed;
        info.bHumming = false;
        for (int i = 0; i < nAttNo; i++)
        {
            this.GetComponent<Animator>().SetBool("att" + (i + 1), false);
        }

    }
    /// <summary>
    /// Every frame, snaps the boss back to vInitPos with zero rotation and clears bHumming, so the
    /// boss stays where it started.
    /// </summary>
    IEnumerator FreezeTransform()
    {
        while (true)
        {
            info.bHumming = false;
            transform.position = vInitPos;
            transform.rotation = Quaternion.Euler(0, 0, 0);
            yield return null;
        }
    }

    /// <summary>
    /// Every 4 seconds, fires a fan of 8 shots from each head, 24 in all, unless a pattern other
    /// than the bone rain is running.
    /// </summary>
    IEnumerator NormalAttack()
    {
        while (true)
        {
            yield return new WaitForSeconds(4f);
            //보스 돌진 패턴이 실행되고 있으면 일반 공격을 일시정지 
            if (procCurrPattern == null || (procCurrPattern != null && bCross))
            {
                // Angles run from -90 to 67.5 in 22.5 degree steps (-90, -67.5, ... 67.5), a 157.5
                // degree spread turned off each head's aim vector, at speed 6.1.
                float nMax = 22.5f;
                for (int i = 0; i < 8; i++)
                {
                    float rot = -90.0f + (nMax) * i;
                    //오른쪽머리
                    GameObject bullet = NBullets.Alloc();
                    if (bullet)
                    {
                        bullet.GetComponent<BulletCtrl>().Pool = NBullets;
                        bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                        bullet.transform.position = RightFirePos.transform.position;
                        bullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, rot) * vRightHeadDir) * 6.1f;
                    }
                    //왼쪽 머리
                    bullet = NBullets.Alloc();
                    if (bullet)
                    {
                        bullet.GetComponent<BulletCtrl>().Pool = NBullets;
                        bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                        bullet.transform.position = LeftFirePos.transform.position;
                        bullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, rot) * vLeftHeadDir) * 6.1f;
                    }
                    //중앙머리
                    bullet = NBullets.Alloc();
                    if (bullet)
                    {
                        bullet.GetComponent<BulletCtrl>().Pool = NBullets;
                        bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                        bullet.transform.position = CenterFirePos.transform.position;
                        bullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, rot) * vCenterHeadDir) * 6.1f;
                    }
                }
            }
            else
            {
                // While a blocking pattern runs, this waits one frame, then the loop waits another
                // 4 seconds before checking again.
                yield return null;
            }
        }
    }

    /// <summary>
    /// Plays a 1.15 s wind-up, then rains bones: one Alloc per pool Count, 0.1 s apart. Each bone
    /// is placed at random x in -16..16 and y in 7..7.5, falls at 7.92 and spins 360 degrees per
    /// second.
    /// </summary>
    IEnumerator BoneAtt(float _during)
    {
        info.nState = (int)States.Attack;
        GetComponent<Animator>().SetBool("att2", true);
        yield return new WaitForSeconds(1.15f);
        GetComponent<Animator>().SetBool("att2", false);
        bCross = true;
        // Freeing first returns bones left from an earlier run before the loop draws Count of
        // them.
        Bones.AllFree();
        SoundManager.Instance.Play("sfx_boss_08_foot_startsign_01");
        for (int a = 0; a < Bones.Count; a++)
        {
            GameObject bullet = Bones.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = Bones;
                bullet.transform.position = new Vector3(UnityEngine.Random.Range(-16f, 16f), UnityEngine.Random.Range(7f, 7.5f), 0);
                bullet.GetComponent<LinearMovable>().velocity = Vector2.down * 7.92f;
                bullet.GetComponent<LinearRotatable>().angularVelocity = 360.0f;
            }
            yield return new WaitForSeconds(0.1f);
        }

        bCross = false;
        info.nState = (int)States.Idle;
        procCurrPattern = null;
    }

    /// <summary>
    /// Shows breathArea after 1.3 s, blinks it three times (0.07 s on, 0.07 s off), then leaves it
    /// on. It lights all three heads' flames, starts their particles 1.05 s later, and holds 3.55 s
    /// before turning everything off. Damage comes from CerberusFlameCtrl.
    /// </summary>
    IEnumerator BreathAtt(float _during)
    {
        GameObject area = transform.Find("breathArea").gameObject;
        yield return new WaitForSeconds(1.3f);
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForSeconds(0.07f);
            area.SetActive(true);
            yield return new WaitForSeconds(0.07f);
            area.SetActive(false);
        }
        area.SetActive(true);


        // The Attack state is set only after the warning, 1.3 + 6 × 0.07 = 1.72 s in.
        info.nState = (int)States.Attack;
        GetComponent<Animator>().SetBool("att2", true);
        SoundManager.Instance.Play("sfx_boss_08_breath_01");
        GameObject fire1 = CenterHead.transform.Find("Cerberus_Flame").gameObject;
        GameObject fire2 = LeftHead.transform.Find("Cerberus_Flame").gameObject;
        GameObject fire3 = RightHead.transform.Find("Cerberus_Flame").gameObject;
        fire1.SetActive(true);
        
        fire2.SetActive(true);
        
        fire3.SetActive(true);


        yield return new WaitForSeconds(1.05f);

        fire1.GetComponentInChildren<ParticleSystem>().Play();
        fire2.GetComponentInChildren<ParticleSystem>().Play();
        fire3.GetComponentInChildren<ParticleSystem>().Play();

        yield return new WaitForSeconds(3.55f);

        GetComponent<Animator>().SetBool("att2", false);

        fire1.SetActive(false);
        fire2.SetActive(false);
        fire3.SetActive(false);
        area.SetActive(false);
        info.nState = (int)States.Idle;
        procCurrPattern = null;
        
    }

    //이중공격(Behavior1(double att) - c)
    IEnumerator BoomAtt(float _during)
    {

        // Launches one orb from each fire point, falling at 3 units per second. Each orb's Boom
        // bursts 1.5 s later, and the pattern returns to Idle after that same 1.5 s.
        info.nState = (int)States.Attack;
        GetComponent<Animator>().SetBool("att2", true);
        yield return new WaitForSeconds(1.05f);
        GetComponent<Animator>().SetBool("att2", false);

        // Centers is filled with 3 orbs and Fires with 60 shots, which is three bursts of 20. Both
        // are freed first so leftovers from an earlier run are returned before drawing.
        Centers.AllFree();
        Fires.AllFree();

        SoundManager.Instance.Play("sfx_boss_08_beads_01");

        GameObject center = Centers.Alloc();
        if (center)
        {
            center.GetComponent<BulletCtrl>().Owner = this.gameObject;
            center.GetComponent<BulletCtrl>().Pool = Centers;
            center.transform.position = LeftFirePos.transform.position;
            center.GetComponent<LinearMovable>().velocity = Vector2.down * 3f;
            StartCoroutine(Boom(center));
        }

        center = Centers.Alloc();
        if (center)
        {
            center.GetComponent<BulletCtrl>().Owner = this.gameObject;
            center.GetComponent<BulletCtrl>().Pool = Centers;
            center.transform.position = RightFirePos.transform.position;
            center.GetComponent<LinearMovable>().velocity = Vector2.down * 3f;
            StartCoroutine(Boom(center));
        }

        center = Centers.Alloc();
        if (center)
        {
            center.GetComponent<BulletCtrl>().Owner = this.gameObject;
            center.GetComponent<BulletCtrl>().Pool = Centers;
            center.transform.position = CenterFirePos.transform.position;
            center.GetComponent<LinearMovable>().velocity = Vector2.down * 3f;
            StartCoroutine(Boom(center));
        }

        yield return new WaitForSeconds(1.5f);
        info.nState = (int)States.Idle;
        procCurrPattern = null;
    }

    //side att->옆면(왼 오른면에서 탄알 뿌리기)
    IEnumerator SideAtt(float _during)
    {
        // Fires five pairs of spirals 0.15 s apart from the edges at x = 16 and x = -16. Each
        // Spiral runs 30 shots over 3 s on its own, so the pattern returns to Idle about 0.75 s in
        // while the spirals keep firing.
        info.nState = (int)States.Attack;
        GetComponent<Animator>().SetBool("att3", true);
        yield return new WaitForSeconds(1.1f);
        Bullets.AllFree();

        SoundManager.Instance.Play("sfx_boss_08_wave&side_01");

        for (int i = 0; i < 5; i++)
        {
            // On the right side, slice is -180 / 30 = -6, so angles go -90, -96, ... -264 around
            // Vector2.right. The left side mirrors this with +6 steps from 90 around Vector2.left.
            StartCoroutine(Spiral(30, -90, -180, Vector2.right, new Vector3(16, 0, 0)));
            StartCoroutine(Spiral(30, 90, 180, Vector2.left, new Vector3(-16, 0, 0)));
            yield return new WaitForSeconds(0.15f);
        }

        GetComponent<Animator>().SetBool("att3", false);

        info.nState = (int)States.Idle;
        procCurrPattern = null;
    }

    /// <summary>
    /// Drops 50 hand strikes, 0.1 s apart, each placed at Target's current position offset by up to
    /// 8 in x and 7 in y. Each strike pairs a Foots area with a Hand sprite and runs its own timing
    /// in CerberusHandAreaCtrl. Target must already be set.
    /// </summary>
    IEnumerator HandAtt(float _during)
    {
        SoundManager.Instance.Play("sfx_boss_08_bone_01");
        info.nState = (int)States.Attack;

        Hand.AllFree();
        Foots.AllFree();

        for (int i = 0; i < 50; i++)
        {
            GameObject handoffire = Hand.Alloc();
            GameObject fire = Foots.Alloc();
            if (fire)
            {
                fire.GetComponent<CerberusHandAreaCtrl>().Pool = Foots;
                fire.GetComponent<CerberusHandAreaCtrl>().Owner = this.gameObject;
                fire.GetComponent<CerberusHandAreaCtrl>().hand = handoffire;
                fire.transform.position = Target.transform.position + new Vector3(UnityEngine.Random.Range(-8f, 8f), UnityEngine.Random.Range(-7f, 7f), 0f);
                fire.GetComponent<CerberusHandAreaCtrl>().Init();
            }
            yield return new WaitForSeconds(0.1f);
        }

        info.nState = (int)States.Idle;
        procCurrPattern = null;
    }


    /// <summary>
    /// After a 1.05 s wind-up, fires 8 rings 0.25 s apart at speed 4.54, 160 shots in all. Every
    /// ring starts from where CenterFirePos stood when the rings began.
    /// </summary>
    IEnumerator BigWave(float _during)
    {
        info.nState = (int)States.Attack;
        GetComponent<Animator>().SetBool("att2", true);
        yield return new WaitForSeconds(1.05f);
        Bullets.AllFree();

        int count = 20;
        float fMax = 180.0f;
        // slice is 180 / 20 = 9, so angles go -90, -81, ... 81 around Vector2.down: a fan opening
        // downward whose last step stops short of +90.
        float slice = fMax / count;
        Vector3 center = CenterFirePos.transform.position;
        SoundManager.Instance.Play("sfx_boss_08_wave&side_01");
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < count; j++)
            {
                float rot = (-(fMax / 2) + (slice) * j);
                Vector2 dir = Quaternion.Euler(0, 0, rot) * Vector2.down;
                GameObject bullet = Bullets.Alloc();
                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet.transform.position = center;
                    bullet.GetComponent<LinearMovable>().velocity = dir * 4.54f;
                }
            }
            yield return new WaitForSeconds(0.25f);
        }
        GetComponent<Animator>().SetBool("att2", false);
        info.nState = (int)States.Idle;
        procCurrPattern = null;
    }


    /// <summary>
    /// Line1 to Line3 fire fans of 1, 2 or 3 shots through Line.
    /// </summary>
    void Line1(GameObject _fpos, Vector2 _dir, float _slice, float _speed)
    {
        Line(1, _fpos, _dir, _slice, _speed);
    }
    void Line2(GameObject _fpos, Vector2 _dir, float _slice, float _speed)
    {
        Line(2, _fpos, _dir, _slice, _speed);
    }
    void Line3(GameObject _fpos, Vector2 _dir, float _slice, float _speed)
    {
        Line(3, _fpos, _dir, _slice, _speed);
    }
    void Line(int _line, GameObject _fpos, Vector2 _dir, float _slice, float _speed)
    {
        // Angles start one slice below _dir. With _slice 15, three lines give -15, 0 and 15, two
        // give -15 and 0, and one gives only -15.
        for (int i = 0; i < _line; ++i)
        {
            float rot = -_slice + _slice * i;
            Vector2 tmpdir = Quaternion.Euler(0, 0, rot) * _dir;
            GameObject bullet = Bullets.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                bullet.transform.position = _fpos.transform.position;
                bullet.GetComponent<LinearMovable>().velocity = tmpdir * _speed;
            }
        }
    }
    /// <summary>
    /// Fires _count shots from _center, one every 0.1 s, at speed 7.3. The angle starts at
    /// _startdeg and steps by _maxdeg / _count around _dir.
    /// </summary>
    IEnumerator Spiral(int _count, float _startdeg, float _maxdeg, Vector2 _dir, Vector3 _center)
    {
        float slice = _maxdeg / _count;
        for (int i = 0; i < _count; i++)
        {
            float rot = _startdeg + slice * i;
            Vector2 dir = Quaternion.Euler(0, 0, rot) * _dir;
            GameObject bullet = Bullets.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Owner = this.gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                bullet.transform.position = _center;
                bullet.GetComponent<LinearMovable>().velocity = dir * 7.3f;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// After 1.5 s, bursts 20 fire shots from the orb's position at that moment. They are 18
    /// degrees apart, covering the full 360 degrees, at speed 5.04.
    /// </summary>
    IEnumerator Boom(GameObject _center)
    {
        yield return new WaitForSeconds(1.5f);
        float range = 18.0f;
        for (int i = 0; i < 20; i++)
        {
            float rot = range * i;
            Vector2 dir = Quaternion.Euler(0, 0, rot) * Vector2.right;
            GameObject handoffire = Fires.Alloc();
            if (handoffire)
            {
                handoffire.GetComponent<BulletCtrl>().Owner = this.gameObject;
                handoffire.GetComponent<BulletCtrl>().Pool = Fires;
                handoffire.transform.position = _center.transform.position;
                handoffire.GetComponent<LinearMovable>().velocity = dir * 5.04f;
            }
        }

    }
}

/*
 * Shared base for enemy behaviour. Init reads stats, taken from editor data when LoadData.bDirty
 * is set, then wires up child objects, pools and scene registration; in dungeon and tutorial modes
 * it also starts CheckMonsterBaseState, which turns the monster toward the player each frame and
 * watches its HP. Subclasses fill info.liSeq in MakeMonstersSequence, and StateMachine can play
 * those timed patterns, with procCurrPattern holding the one running now, which
 * CancelCurrentState, ProcStop and NonePattern cancel or let go of. When HP reaches zero the
 * watcher runs EnumeratorActionBeforeDie and then Death, which releases effects and, depending on
 * game mode, continues to ProcDeath, a coin drop or ImDie, where kills and gold are counted and
 * the object is deactivated. Hit, the SA_ calls and SetColor drive hit flashes, status ailments
 * and tinting through the list of body sprite renderers gathered once in Init.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public abstract class MonsterBase : MonoBehaviour
{
    /// <summary>
    /// Per-monster runtime data on top of ObjectInfo; values are held in ObscuredTypes and cast
    /// back to plain types where they are compared.
    /// </summary>
    public class MonsterInfo : ObjectInfo
    {
        public ObscuredBool bBoss = false;
        /// <summary>
        /// Cleared by StateMachine whenever it cuts off a running pattern.
        /// </summary>
        public ObscuredBool bRunAway = false;
        /// <summary>
        /// While true, CheckMonsterBaseState rotates the monster toward the player; it is set false
        /// while the player is dead and during ProcStop.
        /// </summary>
        public ObscuredBool bHumming = true;
        public ObscuredBool bCharged = false;
        /// <summary>
        /// When false, ImDie neither counts the kill nor adds gold.
        /// </summary>
        public ObscuredBool bHasScore = true;

        /// <summary>
        /// Gold granted by ImDie in the dungeon, scaled by the player's gold ratio.
        /// </summary>
        public ObscuredInt nHaveCoin = 0;
        /// <summary>
        /// Copied into the AttRange child's collider radius by Init.
        /// </summary>
        public ObscuredFloat fAttRange = 1.0f;
        public ObscuredFloat fAttSpeed = 3.0f;
        public ObscuredFloat fUnCritical = 0.0f;

        public ObscuredString strTypeName = "Monster";

        /// <summary>
        /// Outer list holds sequences and each inner list holds (pattern, duration in seconds)
        /// pairs; StateMachine runs the pairs of each sequence in turn and then loops back to the
        /// first sequence.
        /// </summary>
        public List<List<KeyValuePair<MonsterPattern, ObscuredFloat>>> liSeq = new List<List<KeyValuePair<MonsterPattern, ObscuredFloat>>>();

        // HitPoint compares these with nState as ints; CyclopsCtrl casts them.
        public class State
        {
            public const int None = (int)MonsterState.NONE, Idle = (int)MonsterState.Idle, Attack = (int)MonsterState.ATTACK;
            public const int DIE = (int)MonsterState.DIE, STUN = (int)MonsterState.STUN;
        }
    }

    /// <summary>
    /// Values that Init copies into info only when bDirty is true.
    /// </summary>
    [Serializable]
    public class InfoFromEditor
    {
        public bool     bDirty;
        public int      nHaveCoin;

        /// <summary>
        /// Multiplied by 10 in Init, so the default 10 gives 100 HP.
        /// </summary>
        public float    fMaxHP = 10.0f;
        public float    fMoveSpeed = 2.5f;
        /// <summary>
        /// Init does not read this value; the detect range it sets is 2.0.
        /// </summary>
        public float    fDetectRng = 1.0f;
        public float    fAtt = 1.0f;
		public string	strUUID = "";

        public List<string> liPattern_Kor = new List<string>();//editor에서 읽어들이는 곳
        public List<string> liSeq = new List<string>();//editor에서 읽어들이는 곳
    }

    public string strNameDisc = "";
    /// <summary>
    /// Reset to 9999 at the start of each CheckMonsterBaseState frame and then overwritten with the
    /// distance to the player while a player exists and the monster is alive, so 9999 means no
    /// measurement this frame.
    /// </summary>
    public float fDistance = 9999.0f;
    /// <summary>
    /// Updated only while a Pet-tagged object exists; otherwise it keeps its last value.
    /// </summary>
    public float fDistance_From_Pet = 9999.0f;

    public GameObject   HitAnimation;
    public GameObject   DieAnimation;
    public GameObject[] MyOriBullets;
    /// <summary>
    /// Index 0 is the normal material and index 1 the hit-flash material; both are used only when
    /// at least two are supplied.
    /// </summary>
    public Material[]   matState;
    /// <summary>
    /// Passed to the clear animation in ProcDeath as its range.
    /// </summary>
    public Vector2      BoomRange = new Vector2(1.25f, 1.25f);

    public GameObject Target;
    protected GameObject main;
    protected GameObject attRng;
    protected GameObject dttRng;
    /// <summary>
    /// Handle of the one pattern coroutine currently running; a null value is what lets
    /// CheckMonsterBaseState reset speed and facing.
    /// </summary>
    protected Coroutine procCurrPattern;
    protected CircleCollider2D HitArea;
    /// <summary>
    /// Coin taken from the scene's pool in Init, hidden until death, then placed at the monster and
    /// initialised.
    /// </summary>
    private GameObject coin;
    private Camera camMain;

    public Vector3 vInitPos = Vector3.zero;
    public Vector3 vInitRot = Vector3.zero;

    /// <summary>
    /// Body-layer sprite renderers, collected once by SetBodySpriteRenderers and shared by
    /// SetColor, the hit flash and the material reset in Init.
    /// </summary>
    private List<SpriteRenderer> liSprRenderes;

    /// <summary>
    /// Handles of the coroutines started by ImComming or ResumeAllState; ResumeAllState restarts
    /// the stored functions only while this list is empty.
    /// </summary>
    protected List<Coroutine> liUsedCoroutines = new List<Coroutine>();
    /// <summary>
    /// Functions given to ComeAnim, kept so that ResumeAllState can start them again.
    /// </summary>
    protected List<Func<IEnumerator>> liCoroutinesFuncs = new List<Func<IEnumerator>>();

    public MonsterInfo info = new MonsterInfo();

    public InfoFromEditor LoadData = new InfoFromEditor();

    //Korean pattern infomation
    public string strKorName = "";
    public List<string> strKorCanPatternNames = new List<string>();
    public Dictionary<string, MonsterPattern> dicKorPatterns = new Dictionary<string, MonsterPattern>();

    //outside controll
    public ObjectPool Bullets = new ObjectPool();
    /// <summary>
    /// Damage-number pool with room for 5, created in Init only when a scene root was found;
    /// PrintDamage relies on it.
    /// </summary>
    private ObjectPool DFonts;

    /// <summary>
    /// A pattern is a coroutine that receives the duration StateMachine gives it from liSeq.
    /// </summary>
    public delegate IEnumerator MonsterPattern(float during);

    // The monster's state (info.nState): 0 idle, 1 moving, 2 attacking (ObjectInfo; MonsterAttackPoint/MonsterWeapon hit
    // only in 2). -1 is set before Init (StageBuilder, DayDungeonSceneCtrl) and during GoblinRoad's warp: out of play, hits skip it.
    // The other names the monster files use are this one set of values; RockSpiritCtrl reads 4 as "hit".
    public enum MonsterState { DIE = -1, Idle = 0, RUN = 1, ATTACK = 2, STUN = 3, Hit = 4, FREEZE = 5, NONE = Idle }
    public enum eMONN_STATE { IDLE = (int)MonsterState.Idle, RUN = (int)MonsterState.RUN, ATTACK = (int)MonsterState.ATTACK }
    public enum eMONSTER_STATE { IDLE = (int)MonsterState.Idle, NORMAL = (int)MonsterState.RUN, ATTACK = (int)MonsterState.ATTACK }
    public enum eState { eIdle = (int)MonsterState.Idle, eAttack = (int)MonsterState.ATTACK }
    public enum States { Idle = (int)MonsterState.Idle, Attack = (int)MonsterState.ATTACK }
    public enum State { Idle = (int)MonsterState.Idle, Move = (int)MonsterState.RUN, Attackable = (int)MonsterState.ATTACK }
    // Boss cinematics: frozen while the lines play, then back in play.
    public enum Status { Freeze = (int)MonsterState.FREEZE, Still = (int)MonsterState.Idle }
    public enum EState { Stop = (int)MonsterState.FREEZE, Run = (int)MonsterState.Idle }
    // Assigned to nState without a cast, so plain ints.
    public class STATE { public const int IDLE = (int)MonsterState.Idle, RUN = (int)MonsterState.RUN, ATTACK = (int)MonsterState.ATTACK; }
    /// <summary>
    /// BUSY shares the value 2 with ATTACK, so reading nState cannot tell the two apart.
    /// </summary>
    public class CurrState { public const int IDLE = (int)MonsterState.Idle, MOVE = (int)MonsterState.RUN, ATTACK = (int)MonsterState.ATTACK, BUSY = ATTACK; }
    public class millti_MonsterState { public class _State { public const int Idle = (int)MonsterState.Idle, Moving = (int)MonsterState.RUN, Attack = (int)MonsterState.ATTACK; } }
    protected const int MOVINGSTATE = (int)MonsterState.RUN, ATTACKABLESTATE = (int)MonsterState.ATTACK;
    // The speed most monster bullets fly at.
    protected const float BULLET_SPEED = 5.04f;

    /// <summary>
    /// Called from Init to fill info.liSeq: always when editor data is absent, and for non-bosses
    /// when it is present.
    /// </summary>
    protected abstract void MakeMonstersSequence();
    /// <summary>
    /// Called by ProcDeath and by the tutorial branch of ImDie to stop the subclass's own activity
    /// before the monster is removed.
    /// </summary>
    public abstract void CancelAllState();
    /// <summary>
    /// Called from Init only when editor data is applied, after any sequence has been built.
    /// </summary>
    protected abstract void ApplyData();

    /// <summary>
    /// Deactivating the GameObject stops its coroutines, so the stored handle would point at a
    /// stopped pattern; clearing it lets the next check see that no pattern is running.
    /// </summary>
    void OnDisable()
    {
        procCurrPattern = null;
    }

    /// <summary>
    /// Sets stats, resets state and builds or reuses child objects; the lookups by name below keep
    /// repeated calls from creating duplicate ailment, explosion or hit-effect children.
    /// </summary>
    public virtual void Init()
    {
        if(LoadData.bDirty)
        {
            info.nHaveCoin = LoadData.nHaveCoin;
            // Current HP starts full at the scaled maximum, so for example an editor value of 3
            // gives 30 of 30.
            info.fMaxHP = info.fHP = LoadData.fMaxHP * 10.0f;
            info.fDefaultModeSpeed = LoadData.fMoveSpeed;
            info.fDetectRange = 2.0f;
            info.fAtt = LoadData.fAtt;

            if(info.bBoss == false)
            {
                MakeMonstersSequence();
            }
            ApplyData();
        }
        else
        {
            MakeMonstersSequence();
        }

        if (GetComponent<Animator>())
        {
            GetComponent<Animator>().cullingMode = AnimatorCullingMode.CullCompletely;
        }

        // Random unit heading; a random angle of 90 degrees, for example, gives (0, 1).
        info.vDir = Quaternion.Euler(0.0f, 0.0f, UnityEngine.Random.Range(0.0f, 360.0f)) * Vector2.right;

        info.nState = (int)MonsterState.Idle;

        // Slow speed is half the default, so 2.5 gives 1.25.
        info.fSlowModeSpeed = info.fDefaultModeSpeed / 2;
        info.fRunSpeed = info.fDefaultModeSpeed;

        // The attack point child starts hidden whenever it exists.
        Transform t = transform.Find("attpoint");
        if (t)
        {
            t.gameObject.SetActive(false);
        }

        // Picks the scene root by game mode; main stays null in other modes, which skips coin,
        // ailment, damage-font and registration setup below.
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_Dungeon)
        {
            main = GameObject.Find("MainScene");
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
        {
            main = GameObject.Find("DayDungeonScene");
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial)
        {
            main = GameObject.Find("TutorialScene");
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_WorldBoss)
        {
            main = GameObject.Find("WorldBossScene");   // for the damage fonts and ailments below
        }

        Target = GameObject.FindGameObjectWithTag("Player");

        if (transform.Find("AttRange"))
        {
            attRng = transform.Find("AttRange").gameObject;
            attRng.GetComponent<CircleCollider2D>().radius = info.fAttRange;
        }

        if (transform.Find("DetectRange"))
        {
            dttRng = transform.Find("DetectRange").gameObject;
            dttRng.GetComponent<CircleCollider2D>().radius = info.fDetectRange;
        }

        HitArea = gameObject.GetComponent<CircleCollider2D>();

        if (liSprRenderes == null)
        {
            liSprRenderes = new List<SpriteRenderer>();
            // Fills the list only on the first Init, so later calls keep the renderers already
            // found.
            SetBodySpriteRenderers(this.gameObject);
        }

        if (matState != null && matState.Length >= 2)
        {
            for (int i = 0; i < liSprRenderes.Count; i++)
            {
                if (liSprRenderes[i])
                {
                    liSprRenderes[i].material = matState[0];
                }
            }
        }

        #region 몬스터 색상 랜덤화
        // Body and Head children must exist, since their gameObject is read without a null check;
        // the body, the head and any weapon are reset to white.
        var m_Body = transform.Find("Body").gameObject;
        var m_Head = transform.Find("Head").gameObject;
        var m_Weapon = transform.Find("Weapon") != null ? transform.Find("Weapon").gameObject : null;
        var m_Color_Body = m_Body.GetComponent<SpriteRenderer>().color;
        var m_Color_Head = m_Head.GetComponent<SpriteRenderer>().color;
        var m_Color_Weapon = m_Weapon != null ? m_Weapon.GetComponent<SpriteRenderer>().color : Color.white;

        m_Color_Body = Color.white;
        m_Color_Head = Color.white;
        m_Color_Weapon = Color.white;

        m_Body.GetComponent<SpriteRenderer>().color = m_Color_Body;
        m_Head.GetComponent<SpriteRenderer>().color = m_Color_Head;
        if(m_Weapon != null)
        m_Weapon.GetComponent<SpriteRenderer>().color = m_Color_Weapon;
        #endregion

        // The coin pool is read from the scene controller of the current mode, and each coin is
        // told which pool it came from so it can go back to it.
        if (main != null)
        {
            if (AppData.eMainMode == AppData.MAIN_MODE.Main_Dungeon)
            {
                coin = main.GetComponent<MainSceneCtrl>().Coins.Alloc();
                if (coin && main)
                    coin.GetComponent<CoinCtrl>().pool = main.GetComponent<MainSceneCtrl>().Coins;
            }
            else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
            {
                coin = main.GetComponent<DayDungeonSceneCtrl>().Coins.Alloc();
                if (coin && main)
                    coin.GetComponent<CoinCtrl>().pool = main.GetComponent<DayDungeonSceneCtrl>().Coins;
            }
            else if (AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial)
            {
                coin = main.GetComponent<TutorialSceneCtrl>().Coins.Alloc();
                if (coin && main)
                    coin.GetComponent<CoinCtrl>().pool = main.GetComponent<TutorialSceneCtrl>().Coins;
            }

            // The ailments prefab is instantiated once and named so that GetStatusAilments and
            // later Init calls can find it.
            if (transform.Find("StatusAilments") == null)
            {
                GameObject StatusAilment = Instantiate(Resources.Load<GameObject>("Prefabs/StatusAilments"), transform);
                StatusAilment.name = "StatusAilments";
            }


            if (DFonts == null)
            {
                DFonts = new ObjectPool();
                DFonts.Init(5, Resources.Load<GameObject>("Prefabs/DamageFont"), this.gameObject);
            }
        }


        // Runs whether the ailments object was just made or already existed.
        if (transform.Find("StatusAilments") != null)
        {
            transform.Find("StatusAilments").gameObject.GetComponent<StatusAilments>().Init(this.gameObject);
        }

        if (coin)
            coin.SetActive(false);

        // Registration with the scene and the per-frame watcher happen only in the dungeon and the
        // tutorial, so in other modes death has to be started from elsewhere.
        if (main)
        {
            if (AppData.eMainMode == AppData.MAIN_MODE.Main_Dungeon)
            {
                if (info.bBoss == false)
                {
                    main.GetComponent<MainSceneCtrl>().AddMiniMob(this.gameObject);
                }
                else
                {
                    main.GetComponent<MainSceneCtrl>().AddMiniBoss(this.gameObject);
                }
                
                StartCoroutine(CheckMonsterBaseState());
            }
            else if (AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial)
            {
                if (info.bBoss == false)
                {
                    main.GetComponent<TutorialSceneCtrl>().AddMiniMob(this.gameObject);
                }
                else
                {
                    main.GetComponent<TutorialSceneCtrl>().AddMiniBoss(this.gameObject);
                }
                StartCoroutine(CheckMonsterBaseState());
            }
        }

        // The death explosion is made once, parented to the monster and hidden until Boom detaches
        // and fires it.
        if (transform.Find("After_MonsterDieExplosion") == null && DieAnimation != null)
        {
            GameObject Boom = Instantiate(DieAnimation, gameObject.transform);
            Boom.name = "After_MonsterDieExplosion";
            Boom.transform.localPosition = Vector3.zero;
            Boom.GetComponent<MonsterBoom>().Owner = gameObject;
            Boom.SetActive(false);
        }

        if (transform.Find("HitEffects") == null && HitAnimation != null)
        {
            GameObject HitEffects = Instantiate(HitAnimation, gameObject.transform);
            HitEffects.name = "HitEffects";
            HitEffects.transform.localPosition = Vector3.zero;
            HitEffects.GetComponent<MonsterHitEffects>().Init();
        }

        if (transform.Find("HitEffects") != null)
        {
            GameObject HitEffects = transform.Find("HitEffects").gameObject;
            HitEffects.transform.localPosition = Vector3.zero;
            HitEffects.GetComponent<MonsterHitEffects>().Init();
        }

        if (camMain == null)
            camMain = Camera.main;
    }

    /// <summary>
    /// Walks the hierarchy under _parent and adds each renderer on the "Body" sorting layer whose
    /// object is not named "shadow", then recurses into that renderer's object.
    /// GetComponentsInChildren returns the same renderers again on deeper calls, and the Contains
    /// check keeps the list free of duplicates.
    /// </summary>
    public void SetBodySpriteRenderers(GameObject _parent)
    {
        List<SpriteRenderer> li = new List<SpriteRenderer>(_parent.GetComponentsInChildren<SpriteRenderer>());
        for (int i = 0; i < li.Count; i++)
        {
            if (li[i] && liSprRenderes.Contains(li[i]) == false && li[i].sortingLayerName.Equals("Body") && li[i].gameObject.name.Equals("shadow") == false)
            {
                liSprRenderes.Add(li[i]);
                SetBodySpriteRenderers(li[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Stops only the pattern stored in procCurrPattern; coroutines started by ComeAnim keep
    /// running.
    /// </summary>
    public void CancelCurrentState()
    {
        if (procCurrPattern != null)
        {
            StopCoroutine(procCurrPattern);
            procCurrPattern = null;
        }
    }

    /// <summary>
    /// When Alloc gives null, no damage number is shown.
    /// </summary>
    public void PrintDamage(float _damage, bool _critical)
    {
        GameObject go = DFonts.Alloc();
        if (go != null)
        {
            go.GetComponent<DamageFont>().Fire(_damage, _critical, DFonts);
        }
    }

    /// <summary>
    /// Returns null when the ailments child is missing; every SA_ call and IsStatusAilments check
    /// for that.
    /// </summary>
    public StatusAilments GetStatusAilments()
    {
        if (transform.Find("StatusAilments") == null)
            return null;

        return transform.Find("StatusAilments").gameObject.GetComponent<StatusAilments>();
    }

    /// <summary>
    /// Bosses ignore every status ailment applied through these SA_ methods.
    /// </summary>
    public void SA_Burn()
    {
        if (info.bBoss) return;

        StatusAilments SA = GetStatusAilments();
        if (SA)
        {
            SA.Burnning();
        }
    }

    public void SA_Freeze(int _level)
    {
        if (info.bBoss) return;

        StatusAilments SA = GetStatusAilments();
        if (SA)
        {
            SA.Freezing(_level);
        }
    }

    public void SA_ElectricShock(int _level)
    {
        if (info.bBoss) return;

        StatusAilments SA = GetStatusAilments();
        if (SA)
        {
            SA.ElectricShocking(_level);
        }
    }

    public void SA_Faint()
    {
        if (info.bBoss) return;

        StatusAilments SA = GetStatusAilments();
        if (SA)
        {
            SA.Fainting();
        }
    }

    public void SA_Slow(int _level)
    {
        if (info.bBoss) return;

        StatusAilments SA = GetStatusAilments();
        if (SA)
        {
            SA.Slowing(_level);
        }
    }

    /// <summary>
    /// Starts each given coroutine at once and remembers the functions for ResumeAllState.
    /// </summary>
    public void ComeAnim(params Func<IEnumerator>[] _procs)
    {
        StartCoroutine(ImComming(_procs));
    }

    /// <summary>
    /// Pins position and rotation to the stored initial values every frame for _during seconds,
    /// overriding any movement made during that time.
    /// </summary>
    private IEnumerator FreezeInit(float _during)
    {
        float timer = 0.0f;
        float mtimer = _during;

        while (timer < mtimer)
        {
            transform.position = vInitPos;
            transform.rotation = Quaternion.Euler(vInitRot.x, vInitRot.y, vInitRot.z);
            yield return null;
            timer += Time.deltaTime;
        }
    }

    private IEnumerator ImComming(Func<IEnumerator>[] _procs)
    {
        info.nState = (int)MonsterState.Idle;

        // The list is replaced rather than added to, so only the latest set of functions can be
        // resumed.
        liCoroutinesFuncs = new List<Func<IEnumerator>>(_procs);
        for(int i=0;i<_procs.Length;++i)
        {
            Coroutine usedCoroutine = StartCoroutine(_procs[i]());
            liUsedCoroutines.Add(usedCoroutine);
        }

        yield return null;

    }

    /// <summary>
    /// True when the monster lies inside an 18 by 10 box centred on the player; with the player at
    /// (0, 0), a monster at (8, 4) counts and one at (10, 0) does not.
    /// </summary>
    public bool IsAttackableState()
    {
        if (Target == null)
            return false;

        var pos = Vector2.zero + (Vector2)Target.transform.position;
        var rect = new Rect(new Vector2(pos.x - 9.0f, pos.y - 5.0f), new Vector2(18.0f, 10.0f));

        return rect.Contains(transform.position);
    }


    /// <summary>
    /// Per-frame watcher: it keeps Target and Pet looked up, resets speed and facing while no
    /// pattern runs, and on zero HP runs the pre-death step, calls Death and ends.
    /// </summary>
    protected virtual IEnumerator CheckMonsterBaseState()
    {
        var Pet = GameObject.FindGameObjectWithTag("Pet");

        while (true)
        {
            fDistance = 9999.0f;

            if (Target == null)
            {
                Target = AppData.FindPlayer();
            }

            if (Pet == null)
            {
                Pet = GameObject.FindGameObjectWithTag("Pet");
            }

            if (Target && (float)(info.fHP) > 0.0f)
            {
                if (procCurrPattern == null)
                {
                    // A dead player makes the monster stand still and stop turning; a living one
                    // restores the default run speed.
                    if ((float)(Target.GetComponent<PlayerCtrl>().info.fHP) <= 0.0f)
                    {
                        info.bHumming = false;
                        info.fRunSpeed = 0.0f;
                    }
                    else
                    {
                        info.bHumming = true;
                        info.fRunSpeed = info.fDefaultModeSpeed;
                    }
                }

                info.vDir = (Vector2)(Target.transform.position - transform.position).normalized;
                fDistance = Vector2.Distance((Vector2)Target.transform.position, (Vector2)transform.position);

                if (Pet != null) fDistance_From_Pet = Vector2.Distance((Vector2)Pet.transform.position, (Vector2)transform.position);
                // Converts the heading into a 0 to 360 degree rotation: (0, 1) gives 90, while (0,
                // -1) gives 360 - 90 = 270.
                float fValue = 0.0f;
                if (info.vDir.y > 0.0f) fValue = Vector2.Angle(Vector2.right, info.vDir);
                else fValue = 360.0f - Vector2.Angle(Vector2.right, info.vDir);

                // Turning is skipped while the freeze ailment is active.
                if (info.bHumming && GetStatusAilments().infoFreeze.nState == 0)
                    transform.rotation = Quaternion.Euler(0f, 0f, fValue);
            }

            if ((float)(info.fHP) <= 0.0f)
            {
                // The subclass's pre-death coroutine finishes before Death is called, and the
                // break ends the watcher so death runs once.
                yield return StartCoroutine(EnumeratorActionBeforeDie());

                Death();

                break;
            }
            else
                yield return null;
        }
    }

    /// <summary>
    /// Default does nothing for one frame; subclasses override it to act before Death.
    /// </summary>
    public virtual IEnumerator EnumeratorActionBeforeDie()
    {
        yield return null;
    }

    /// <summary>
    /// Frees damage numbers and clears ailments, starts the explosion, then continues by mode: the
    /// dungeon goes through ProcDeath, the gold day dungeon only drops the coin, and the tutorial
    /// goes straight to ImDie.
    /// </summary>
    public void Death()
    {
        if (DFonts != null) DFonts.AllFree();
        StatusAilments SA = GetStatusAilments();
        if (SA)
        {
            SA.AllEffectOff();
            SA.AllReleaseSA();
        }

        StartCoroutine(Boom());

        if (AppData.eMainMode == AppData.MAIN_MODE.Main_Dungeon)
        {
            StartCoroutine(ProcDeath());
        }
        else if(AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold)
        {
            if (coin)
            {
                coin.SetActive(true);
                coin.transform.position = transform.position;
                coin.GetComponent<CoinCtrl>().Init();
            }
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial)
            ImDie();
    }

    /// <summary>
    /// The explosion is unparented before it fires, so it stays visible after the monster is
    /// deactivated.
    /// </summary>
    IEnumerator Boom()
    {
        if (transform.Find("After_MonsterDieExplosion"))
        {
            GameObject go = transform.Find("After_MonsterDieExplosion").gameObject;
            if (go)
            {
                go.SetActive(true);
                go.transform.SetParent(null);
                go.transform.position = this.gameObject.transform.position;
                go.GetComponent<MonsterBoom>().Fire();

                // In the lobby the death sound plays only before the ShouldForMoveIn_StageBell
                // lobby state.
                if (AppData.eMainMode != AppData.MAIN_MODE.Main_Lobby)
                {
                    SoundManager.Instance.Play("sfx_mon_die_01");
                }
                else
                {
                    if (AppData.eLobbyState < AppData.LOBBY_STATE.ShouldForMoveIn_StageBell)
                    {
                        SoundManager.Instance.Play("sfx_mon_die_01");
                    }
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Dungeon death: stops the monster, drops the coin, then either plays the stage-clear
    /// animation or calls ImDie.
    /// </summary>
    public IEnumerator ProcDeath()
    {

        info.fRunSpeed = 0.0f;

        ActionBeforeDie();
        CancelAllState();

        if (Target == null)
        {
            Target = AppData.FindPlayer();
        }

        if (coin != null)
        {
            coin.SetActive(true);
            coin.transform.position = transform.position;
            coin.GetComponent<CoinCtrl>().Init();
        }

        // The + 1 counts this kill before ImDie increments it; with a wanted count of 30 and 29
        // kills so far, 29 + 1 >= 30 starts the clear animation, which calls ImDie and then the
        // scene's Clear.
        if (Target.GetComponent<PlayerCtrl>().info.nCurrentKillCount + 1 >= main.GetComponent<MainSceneCtrl>().nWantKillCount)
        {
            LastManAnimation_Normal lmam = GameObject.Find("ClearAnimation_Normal").GetComponent<LastManAnimation_Normal>();
            lmam.Init(transform.position, BoomRange, 10, info.bBoss);
            lmam.Fire(ImDie, main.GetComponent<MainSceneCtrl>().Clear);
        }
        else if (info.bBoss)
        {
            // Every Enemy-tagged object is expected to carry a MonsterBase, since the queries
            // below read it without a check.
            List<GameObject> goEnemies = new List<GameObject>(GameObject.FindGameObjectsWithTag("Enemy"));

            List<GameObject> goBosses = (from e in goEnemies
                                         where (bool)(e.GetComponent<MonsterBase>().info.bBoss)
                                         select e).ToList();

            List<GameObject> goLeftBosses = (from e in goBosses
                                             where (float)(e.GetComponent<MonsterBase>().info.fHP) <= 0.0f
                                             select e).ToList();

            // True when every boss has zero or less HP; this monster's HP is already at zero at
            // this point, so it counts among them.
            if (goBosses.Count <= goLeftBosses.Count)
            {
               int cnt = 0;
                for (int i = 0; i < goEnemies.Count; ++i)
                {
                    GameObject go = goEnemies[i];
                    if (go && go.activeInHierarchy && go.GetComponent<MonsterBase>())
                    {
                        MonsterBase mb = go.GetComponent<MonsterBase>();
                        if ((float)(mb.info.fHP) > 0.0f)
                        {
                            if(mb.info.bBoss == false)
                            {
                                // Remaining living non-bosses are zeroed and sent through Death so
                                // that none outlive the last boss.
                                mb.info.fHP = 0.0f;
                                mb.Death();
                                cnt++;
                            }
                        }
                    }
                }

                // Waits before the clear animation so the extra deaths can start playing first.
                yield return new WaitForSeconds(1.5f);

                LastManAnimation_Normal lmam = GameObject.Find("ClearAnimation_Normal").GetComponent<LastManAnimation_Normal>();
                lmam.Init(transform.position, BoomRange, 10, true);
                lmam.Fire(ImDie, main.GetComponent<MainSceneCtrl>().Clear);
            }
            else
            {
                ImDie();
            }
        }
        else
        {
            ImDie();
        }
    }

    /// <summary>
    /// Counts the kill and removes the monster; it does nothing outside the dungeon and tutorial
    /// modes.
    /// </summary>
    public void ImDie()
    {
        if (AppData.eMainMode == AppData.MAIN_MODE.Main_Dungeon)
        {
            if (info.bHasScore)
            {
                Target.GetComponent<PlayerCtrl>().info.nCurrentKillCount++;

                // Gold is the coin value times the player's gold ratio, truncated: 7 coins at 1.5
                // gives 10.5, which becomes 10.
                AppData.nGoldInStage += (int)((int)info.nHaveCoin * (float)Target.GetComponent<PlayerCtrl>().info.fGoldRatio);

                // Each hidden kill counter grows by one only while it is below its cap of 200, 700
                // or 1500.
                if (HiddenStatus.Instance.GetValue("kill_200") < 200.0f) HiddenStatus.Instance.AddValue("kill_200", 1.0f);
                if (HiddenStatus.Instance.GetValue("kill_700") < 700.0f) HiddenStatus.Instance.AddValue("kill_700", 1.0f);
                if (HiddenStatus.Instance.GetValue("kill_1500") < 1500.0f) HiddenStatus.Instance.AddValue("kill_1500", 1.0f);
            }

            gameObject.SetActive(false);
        }
        else if (AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial)
        {
            // The tutorial has no ProcDeath step, so the same stop, cleanup and coin drop are done
            // here.
            info.fRunSpeed = 0.0f;

            ActionBeforeDie();
            CancelAllState();

            if (Target == null)
            {
                Target = AppData.FindPlayer();
            }

            if (coin != null)
            {
                coin.SetActive(true);
                coin.transform.position = transform.position;
                coin.GetComponent<CoinCtrl>().Init();
            }

            if (info.bHasScore)
            {
                Target.GetComponent<PlayerCtrl>().info.nCurrentKillCount++;
            }
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns all of this monster's bullets to their pool; overrides should keep that step.
    /// </summary>
    public virtual void ActionBeforeDie()
    {
        if (Bullets != null)
            Bullets.AllFree();
    }

    /// <summary>
    /// Has an effect only while AppData.bBossStopAction is set.
    /// </summary>
    public void Stop(Func<bool> _prop)
    {
        if (AppData.bBossStopAction)
            StartCoroutine(ProcStop(_prop));
    }

    /// <summary>
    /// Cancels the current pattern and holds the monster still until _prop returns true, then
    /// restores turning and default speed.
    /// </summary>
    private IEnumerator ProcStop(Func<bool> _prop)
    {
        CancelCurrentState();

        info.bHumming = false;
        info.fRunSpeed = 0.0f;

        yield return new WaitUntil(_prop);

        info.bHumming = true;
        info.fRunSpeed = info.fDefaultModeSpeed;
    }
    /// <summary>
    /// Does nothing while any handle is recorded in liUsedCoroutines, so the stored functions are
    /// not started twice.
    /// </summary>
    public void ResumeAllState()
    {
        if (liUsedCoroutines.Count == 0)
        {
            liCoroutinesFuncs.ForEach(func =>
            {
                if (func != null)
                {
                    Coroutine usedCoroutine = StartCoroutine(func());
                    liUsedCoroutines.Add(usedCoroutine);
                }
            });

        }
    }

    /// <summary>
    /// Runs the sequences in info.liSeq forever: with [[(A, 2), (B, 1)], [(C, 3)]] it starts A and
    /// waits 2 s, B and 1 s, then C and 3 s, and repeats from A.
    /// </summary>
    protected virtual IEnumerator StateMachine()
    {
        // Works on a copy, so removing empty sequences does not change info.liSeq.
        var procSeqList = new List<List<KeyValuePair<MonsterPattern, ObscuredFloat>>>(info.liSeq);
        var emptySeq = procSeqList.FindAll(seq => seq.Count < 1);
        if (emptySeq.Count > 0)
        {
            for (int i = 0; i < emptySeq.Count; ++i)
            {
                procSeqList.Remove(emptySeq[i]);
            }
        }
        while (true)
        {
            if (procSeqList.Count > 0)
            {
                for (int i = 0; i < procSeqList.Count; ++i)
                {
                    var curSeq = procSeqList[i];
                    var cursor = 0;
                    float time1 = 0.0f;
                    while (cursor < curSeq.Count)
                    {
                        // Any pattern still running is stopped before the next one starts, so only
                        // one pattern coroutine is stored in procCurrPattern at a time. A flee cut
                        // off here would leave bRunAway set, so it is cleared too.
                        if (procCurrPattern != null)
                        {
                            StopCoroutine(procCurrPattern);
                            info.bRunAway = false;
                        }

                        var elem = curSeq[cursor];

                        time1 = elem.Value;
                        procCurrPattern = StartCoroutine(elem.Key(elem.Value));

                        yield return new WaitForSeconds(time1);

                        cursor++;
                    }
                }
            }
            else yield return null;
        }
    }

    /// <summary>
    /// Idle pattern: waits its duration, then clears procCurrPattern so the watcher resumes normal
    /// speed and facing.
    /// </summary>
    public IEnumerator NonePattern(float _during)
    {
        yield return new WaitForSeconds(_during);

        procCurrPattern = null;
    }

    /// <summary>
    /// Tints every tracked body renderer; a child named "shadow" is set to white at 0.2 alpha
    /// instead.
    /// </summary>
    public void SetColor(Color _col)
    {
        for (int i = 0; i < liSprRenderes.Count; i++)
        {
            if (liSprRenderes[i])
            {
                liSprRenderes[i].color = _col;
            }
        }
        if (transform.Find("shadow") != null)
        {
            transform.Find("shadow").gameObject.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
        }
    }
    /// <summary>
    /// Marks the monster as hit (4) for 0.1 s, places and plays the hit effect for the player's
    /// current element, updates the scene's combo display, and starts a yellow flash for the
    /// lightning element or the white material flash otherwise.
    /// </summary>
    public void Hit(Vector2 _hit)
    {
        int nPrevState = (int)info.nState;
        info.nState = (int)MonsterState.Hit;

        int nCurrentPlayerWeapon = (int)ElementType.None;
        if (Target && Target.GetComponent<PlayerCtrl>())
        {
            nCurrentPlayerWeapon = (int)Target.GetComponent<PlayerCtrl>().info.nCurrentElement;
        }

        if (transform.Find("HitEffects") != null)
        {
            GameObject go = transform.Find("HitEffects").gameObject;
            go.transform.position = _hit;
            go.GetComponent<MonsterHitEffects>().Effect(nCurrentPlayerWeapon);
        }

        if (main != null)
        {
            if (AppData.eMainMode == AppData.MAIN_MODE.Main_Dungeon)
            {
                main.GetComponent<MainSceneCtrl>().PrintComboView();
            }
            else if (AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_gold || AppData.eMainMode == AppData.MAIN_MODE.Main_DayDungeon_loon)
            {
                main.GetComponent<DayDungeonSceneCtrl>().PrintComboView();
            }
            else if (AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial)
            {
                main.GetComponent<TutorialSceneCtrl>().PrintComboView();
            }
        }

        // A second hit within the 0.1 s window starts no new restore, so the state goes back to
        // the value from before the first hit instead of staying at 4.
        if (nPrevState != (int)MonsterState.Hit)
            StartCoroutine(SwitchCurrToPrev(nPrevState));

        if (nCurrentPlayerWeapon == (int)ElementType.Lgn)
        {
            StartCoroutine(ProcElectHitAnim());
        }
        else
        {
            StartCoroutine(ProcWhiteHit());
        }

    }

    IEnumerator SwitchCurrToPrev(int _prev)
    {
        yield return new WaitForSeconds(0.1f);
        info.nState = _prev;
    }

    /// <summary>
    /// Swaps every tracked renderer to the flash material for 0.1 s and then back to the normal
    /// one; without at least two materials it ends at once.
    /// </summary>
    private IEnumerator ProcWhiteHit()
    {
        if (matState != null && matState.Length >= 2)
        {
            float fDelay = 0.1f;
            for (int i = 0; i < liSprRenderes.Count; i++)
            {
                if (liSprRenderes[i] && liSprRenderes[i].gameObject.name.Equals("shadow") == false)
                {
                    liSprRenderes[i].sharedMaterial = matState[1];
                }
            }
            yield return new WaitForSeconds(fDelay);
            for (int i = 0; i < liSprRenderes.Count; i++)
            {
                if (liSprRenderes[i])
                {
                    liSprRenderes[i].sharedMaterial = matState[0];
                }
            }
        }
        yield break;
    }

    public void DelSprRenderer(SpriteRenderer _spr)
    {
        liSprRenderes.Remove(_spr);
    }

    /// <summary>
    /// fTimer climbs 720 per second up to 180, so the tint lasts about 0.25 s, with red rising
    /// along sin from 0 to 1 and back while green and blue stay 0; the parts are reset to white
    /// afterwards.
    /// </summary>
    private IEnumerator ProcHitAnim()
    {
        float fTimer = 0.0f;
        float fMaxTimer = 180.0f;

        GameObject Body = transform.Find("Body").gameObject;
        GameObject Head = transform.Find("Head").gameObject;
        GameObject Weapon = transform.Find("Weapon") != null ? transform.Find("Weapon").gameObject : null;
        GameObject Weapon1 = transform.Find("Weapon (1)") != null ? transform.Find("Weapon (1)").gameObject : null;
        Color Color_Body = Body.GetComponent<SpriteRenderer>().color;
        Color Color_Head = Head.GetComponent<SpriteRenderer>().color;
        Color Color_Weapon = Weapon != null ? Weapon.GetComponent<SpriteRenderer>().color : Color.white;
        Color Color_Weapon1 = Weapon1 != null ? Weapon1.GetComponent<SpriteRenderer>().color : Color.white;

        while (fTimer < fMaxTimer)
        {
            yield return null;

            float fXValue = Mathf.Sin(Mathf.Deg2Rad * fTimer);
            Color_Body.r = fXValue;
            Color_Head.r = fXValue;
            Color_Weapon.r = fXValue;
            Color_Weapon1.r = fXValue;

            Color_Body.g = 0.0f;
            Color_Head.g = 0.0f;
            Color_Weapon.g = 0.0f;
            Color_Weapon1.g = 0.0f;

            Color_Body.b = 0.0f;
            Color_Head.b = 0.0f;
            Color_Weapon.b = 0.0f;
            Color_Weapon1.b = 0.0f;

            Body.GetComponent<SpriteRenderer>().color = Color_Body;
            Head.GetComponent<SpriteRenderer>().color = Color_Head;
            if (Weapon) Weapon.GetComponent<SpriteRenderer>().color = Color_Weapon;
            if (Weapon1) Weapon1.GetComponent<SpriteRenderer>().color = Color_Weapon1;

            fTimer += Time.deltaTime * 720;
        }

        Color_Body = Color.white;
        Color_Head = Color.white;
        Color_Weapon = Color.white;
        Color_Weapon1 = Color.white;

        Body.GetComponent<SpriteRenderer>().color = Color_Body;
        Head.GetComponent<SpriteRenderer>().color = Color_Head;
        if (Weapon) Weapon.GetComponent<SpriteRenderer>().color = Color_Weapon;
        if (Weapon1) Weapon1.GetComponent<SpriteRenderer>().color = Color_Weapon1;

        yield break;
    }

    /// <summary>
    /// Same timing as ProcHitAnim, but red and green both follow the sine, which gives a yellow
    /// pulse, with no second weapon.
    /// </summary>
    private IEnumerator ProcElectHitAnim()
    {
        float fTimer = 0.0f;
        float fMaxTimer = 180.0f;

        GameObject Body = transform.Find("Body").gameObject;
        GameObject Head = transform.Find("Head").gameObject;
        GameObject Weapon = transform.Find("Weapon") != null ? transform.Find("Weapon").gameObject : null;
        Color Color_Body = Body.GetComponent<SpriteRenderer>().color;
        Color Color_Head = Head.GetComponent<SpriteRenderer>().color;
        Color Color_Weapon = Weapon != null ? Weapon.GetComponent<SpriteRenderer>().color : Color.white;

        while (fTimer < fMaxTimer)
        {
            yield return null;

            float fXValue = Mathf.Sin(Mathf.Deg2Rad * fTimer);
            Color_Body.r = fXValue;
            Color_Head.r = fXValue;
            Color_Weapon.r = fXValue;

            Color_Body.g = fXValue;
            Color_Head.g = fXValue;
            Color_Weapon.g = fXValue;

            Color_Body.b = 0.0f;
            Color_Head.b = 0.0f;
            Color_Weapon.b = 0.0f;

            Body.GetComponent<SpriteRenderer>().color = Color_Body;
            Head.GetComponent<SpriteRenderer>().color = Color_Head;
            if (Weapon) Weapon.GetComponent<SpriteRenderer>().color = Color_Weapon;

            fTimer += Time.deltaTime * 720;
        }

        Color_Body = Color.white;
        Color_Head = Color.white;
        Color_Weapon = Color.white;

        Body.GetComponent<SpriteRenderer>().color = Color_Body;
        Head.GetComponent<SpriteRenderer>().color = Color_Head;
        if (Weapon) Weapon.GetComponent<SpriteRenderer>().color = Color_Weapon;

        yield break;
    }

    /// <summary>
    /// False when there is no ailments child or the chosen ailment's nState is 0; any other nState
    /// gives true, and a type outside these five cases also gives true.
    /// </summary>
    public bool IsStatusAilments(StatusAilments.StatusAilmentsType _type)
    {
        StatusAilments SA = GetStatusAilments();
        bool bResult = true;
        if (SA == null)
        {
            bResult = false;
            return bResult;
        }
        switch (_type)
        {
            case StatusAilments.StatusAilmentsType.StatusAilments_Burnning:
                if (SA.infoBurn.nState == 0) bResult = false;
                break;
            case StatusAilments.StatusAilmentsType.StatusAilments_Freezing:
                if (SA.infoFreeze.nState == 0) bResult = false;
                break;
            case StatusAilments.StatusAilmentsType.StatusAilments_ElectricShock:
                if (SA.infoElectricShock.nState == 0) bResult = false;
                break;
            case StatusAilments.StatusAilmentsType.StatusAilments_Fainting:
                if (SA.infoFaint.nState == 0) bResult = false;
                break;
            case StatusAilments.StatusAilmentsType.StatusAilments_Slow:
                if (SA.infoSlow.nState == 0) bResult = false;
                break;
        }

        return bResult;
    }

    /// <summary>
    /// Takes 1 HP per second; being a do-while, it deals at least one tick even if bInLava is
    /// already false, and stops after the first tick that finds it false.
    /// </summary>
    IEnumerator InLava()
    {
        WaitForSeconds wait = new WaitForSeconds(1.0f);
        do
        {
            info.fHP = info.fHP - 1.0f;
            yield return wait;
        } while (info.bInLava);

    }
}

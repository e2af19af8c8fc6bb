/*
 * Runs a boss monster built on MonsterBase. Awake fills eight object pools from the MyOriBullets
 * prefabs, and Init sets boss stats and hands four endless coroutines to ComeAnim: movement, chain
 * spin, a periodic mace shot and the base StateMachine. ApplyData maps pattern names to the
 * pattern coroutines, and MakeMonstersSequence parses the text sequences into (pattern, cooltime)
 * lists stored in info.liSeq. Each pattern coroutine sets nState to Attack and usually clears
 * bHumming to stop movement, fires from the pools, then restores Idle and bHumming and sets
 * procCurrPattern to null. The idle loops act only while procCurrPattern is null, so they pause
 * during a pattern.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CyclopsCtrl : MonsterBase
{
    /// <summary>
    /// Each pool is filled in Awake from one MyOriBullets slot, and every bullet taken from a pool
    /// gets that same pool set as its BulletCtrl.Pool.
    /// </summary>
    ObjectPool Maces      = new ObjectPool();
    ObjectPool Rasor      = new ObjectPool();
    ObjectPool Gasis      = new ObjectPool();
    ObjectPool Eyes       = new ObjectPool();
    ObjectPool Beem       = new ObjectPool();
    ObjectPool Gasi2s     = new ObjectPool();
    ObjectPool Bullet2s   = new ObjectPool();

    private void Awake()
    {
        // The MyOriBullets index order must match these eight pools, or patterns fire the wrong
        // prefab. Some first arguments equal a pattern's total shots, e.g. Gasis 80 = Twice_Spin's
        // 10 rings of 8, and Gasi2s 120 = Twice_Circle's 5 rings of 24.
        StartCoroutine(Bullets.InitAsync(200, 20, MyOriBullets[0]));
        StartCoroutine(Maces.InitAsync(9, 9, MyOriBullets[1]));
        StartCoroutine(Rasor.InitAsync(10, 10, MyOriBullets[2]));
        StartCoroutine(Gasis.InitAsync(80, 10, MyOriBullets[3]));
        StartCoroutine(Eyes.InitAsync(8, 8, MyOriBullets[4]));
        StartCoroutine(Beem.InitAsync(1, 1, MyOriBullets[5]));
        StartCoroutine(Gasi2s.InitAsync(120, 20, MyOriBullets[6]));
        StartCoroutine(Bullet2s.InitAsync(30, 30, MyOriBullets[7]));
    }

    public override void Init()
    {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 1000;
        info.fDetectRange = 4;

        base.Init();

        // Four factories are passed rather than started coroutines, so each lambda builds a fresh
        // enumerator whenever ComeAnim invokes it.
        ComeAnim(() => { return StateMachine(); },
                 () => { return CheckCyclopsState(); },
                 () => { return WeaponRotate(); },
                 () => { return Attack(); }
        );

        SoundManager.Instance.Play("sfx_boss_05_voice_01");
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        // Only coroutines recorded in liUsedCoroutines are stopped here, and the list is cleared
        // so stopped handles are not stopped again.
        foreach (Coroutine co in liUsedCoroutines)
        {
            StopCoroutine(co);
        }

        liUsedCoroutines.Clear();
    }

    /// <summary>
    /// Calls AllFree on every pool, including the inherited Bullets pool, so that pooled shots are
    /// released when the boss dies.
    /// </summary>
    public override void ActionBeforeDie()
    {
        Bullets.AllFree();
        Maces.AllFree();
        Rasor.AllFree();
        Gasis.AllFree();
        Eyes.AllFree();
        Beem.AllFree();
        Gasi2s.AllFree();
        Bullet2s.AllFree();
    }

    //몬스터 시퀀스 생성
    protected override void MakeMonstersSequence()
    {
        // Each liSeq line is a comma-separated list of tokens like "(name:2.5)". Splitting on ':'
        // gives "(name" and "2.5)". The name loses its first character and the cooltime is read up
        // to ')'. Example: "(A:2.5)" gives name "A" and cooltime 2.5.
        for (int i = 0; i < LoadData.liSeq.Count; i++)
        {
            List<string> liTempSeq = new List<string>(LoadData.liSeq[i].Split(','));
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> PatternSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

            for (int j = 0; j < liTempSeq.Count; j++)
            {
                // Empty tokens, such as the one after a trailing comma, are skipped.
                if (liTempSeq[j].Length > 0)
                {
                    string[] data = liTempSeq[j].Split(':');

                    string pattern_name = data[0].Substring(1, data[0].Length - 1);
                    // InvariantCulture makes "2.5" parse the same under any device locale. A token
                    // without ':' throws on data[1]. One without ')' makes IndexOf return -1, and
                    // Substring then throws.
                    float pattern_cooltime = float.Parse(data[1].Substring(0, data[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);

                    if (dicKorPatterns.ContainsKey(pattern_name))
                    {
                        PatternSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[pattern_name], pattern_cooltime));


                    }
                    else
                    {
                        // Unknown names still get a slot, running NonePattern with the parsed
                        // cooltime, so the sequence keeps its length and timing.
                        PatternSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), pattern_cooltime));

                    }

                }
            }

            // One pattern list is added per data line, in file order.
            info.liSeq.Add(PatternSeq);
        }
    }

    protected override void ApplyData()
    {

        if (LoadData.liPattern_Kor.Count >= 0)
        {
            // The keys must match the pattern names in the sequence data exactly, or
            // MakeMonstersSequence falls back to NonePattern.
            dicKorPatterns.Add("직선공격",      new MonsterPattern(RasorAtt));
            dicKorPatterns.Add("철퇴뿜뿜",      new MonsterPattern(MaceAtt));
            dicKorPatterns.Add("복합탄막",      new MonsterPattern(TripleWaveAtt));
            dicKorPatterns.Add("눈알공격",      new MonsterPattern(EyesAtt));
            dicKorPatterns.Add("난사",          new MonsterPattern(MadAtt));

            // The sequence is built only after the dictionary is filled, since parsing looks names
            // up in it.
            MakeMonstersSequence();
        }        
    }

    /// <summary>
    /// Moves the boss each frame by vDir × fRunSpeed × deltaTime while a Target exists and bHumming
    /// is set. With a unit-length vDir and fRunSpeed 1.65, that is 1.65 units per second. Patterns
    /// clear bHumming to hold the boss still.
    /// </summary>
    IEnumerator CheckCyclopsState()
    {
        while (true)
        {
            {
                if (Target && info.bHumming)
                {
                    transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);

                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Re-finds the Player-tagged object as Target, resets run speed to fDefaultModeSpeed and sets
    /// att1…attN false, where N is the Animator's parameter count. With three parameters it clears
    /// att1, att2 and att3.
    /// </summary>
    void IdleMode()
    {
        int cnt = GetComponent<Animator>().parameterCount;

        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = (int)MonsterInfo.State.None;
        info.fRunSpeed = info.fDefaultModeSpeed;

        for (int i = 0; i < cnt; i++)
        {
            GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
        }
    }

    /// <summary>
    /// Every 1.5 s with no active pattern, fires one mace along vDir at speed 3.84. State passes
    /// through Attack and back to Idle within the same frame.
    /// </summary>
    IEnumerator Attack()
    {
        while (true)
        {
            if (procCurrPattern == null)
            {
                IdleMode();
                info.nState = (int)MonsterInfo.State.Attack;

                // The Maces pool holds 9. Once all are out, every one is recalled so Alloc can
                // succeed again.
                if (Maces.IsAllUsed()) Maces.AllFree();


                SoundManager.Instance.Play("sfx_boss_05_morningstar_01");

                info.nState = (int)(int)MonsterInfo.State.Attack;
                Vector2 v = info.vDir.normalized;

                GameObject obj = Maces.Alloc();

                if (obj)
                {
                    obj.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    obj.GetComponent<BulletCtrl>().Pool = Maces;
                    // The mace spawns at the Weapon child under Chains, so its start point follows
                    // the chain that WeaponRotate spins.
                    obj.transform.position = transform.Find("Chains").Find("weapon_pos").Find("Weapon").position;
                    obj.GetComponent<LinearMovable>().velocity = v * 3.84f;
                }

                info.nState = (int)MonsterInfo.State.Idle;
            }

            yield return new WaitForSeconds(1.5f);
        }
    }

    /// <summary>
    /// Spins Chains about z at 180°/s. dt keeps growing even during a pattern, when the rotation is
    /// not applied. After a pattern the chain jumps to the accumulated angle; after 2 s that is
    /// 360°.
    /// </summary>
    IEnumerator WeaponRotate()
    {
        GameObject chains = transform.Find("Chains").gameObject;
        float dt = 0;
        while (true)
        {
            if(procCurrPattern == null)
            {
                chains.transform.rotation = Quaternion.Euler(0, 0, dt);    
            }
                

            yield return null;

            dt += Time.deltaTime * 180.0f;
        }
    }

    /// <summary>
    /// Turns the head -90°, then places the beam at Head/rasor. After 1 s it sweeps head and beam
    /// together for 2.69 s at 180/2.69 degrees per second, about a half turn in all.
    /// </summary>
    IEnumerator RasorAtt(float _during)
    {
        info.nState = (int)MonsterInfo.State.Attack;
        info.bHumming = false;
        GetComponent<Animator>().SetBool("att1", true);

        float timer = 0;
        float mtimer = 1.5f;
        float deg = 0;

        GameObject rasor = Beem.Alloc();

        if (rasor)
        {
            transform.Find("Head").rotation *= Quaternion.Euler(0, 0, -90);
            rasor.transform.position = transform.Find("Head").Find("rasor").position;
            rasor.transform.rotation = transform.Find("Head").Find("rasor").rotation;
            rasor.GetComponent<Cyclops_RasorCtrl>().Init();
        }
         

        yield return new WaitForSeconds(1.0f);

        timer = 0;

        mtimer = 2.69f;

        // Loop is switched on before Play, and off again before Stop at the end, so the laser
        // sound repeats only during the sweep.
        SoundManager.Instance.Loop("sfx_mon_laser_loop_02", true);
        SoundManager.Instance.Play("sfx_mon_laser_loop_02");

        while (timer < mtimer)
        {
            Quaternion qua = Quaternion.Euler(0, 0, deg);

            if (rasor) rasor.transform.rotation *= qua;
            transform.Find("Head").transform.rotation *= qua;

            if (rasor) rasor.transform.position = transform.Find("Head").Find("rasor").position;


            yield return null;

            timer += Time.deltaTime;
            // deg is computed from this frame's deltaTime and applied on the next pass. The first
            // pass rotates by 0. At 60 fps each step is about 0.0167 × 66.9 ≈ 1.1°.
            deg = Time.deltaTime * (180.0f / mtimer);
        }

        SoundManager.Instance.Loop("sfx_mon_laser_loop_02", false);
        SoundManager.Instance.Stop("sfx_mon_laser_loop_02");

        // Setting localRotation to identity undoes both the initial -90° and the sweep.
        transform.Find("Head").localRotation = Quaternion.Euler(0, 0, 0);

        // rasor may be null if the pool was empty, so each use of it is checked.
        if (rasor) Beem.Free(rasor);

        GetComponent<Animator>().SetBool("att1", false);
        info.bHumming = true;
        info.nState = (int)MonsterInfo.State.Idle;
        procCurrPattern = null;
    }

    //원형으로 퍼지는 패턴을 수행함  .
    IEnumerator MaceAtt(float _during)
    {
        info.nState = (int)MonsterInfo.State.Attack;
        info.bHumming = false;


        GetComponent<Animator>().SetBool("att2", true);

        yield return new WaitForSeconds(0.3f);

        GetComponent<Animator>().SetBool("att2", false);

        // The spawn point is read once, after the 0.3 s wind-up, so all four maces share it.
        Vector3 rasorPos = transform.Find("Chains").Find("weapon_pos").Find("Weapon").position;

        Maces.AllFree();
        Gasi2s.AllFree();
        SoundManager.Instance.Play("sfx_boss_05_morningstar_01");

      

        // Vector2.Angle returns only 0–180, so for negative y it is mirrored to 360 − angle.
        // Example: vDir (0,-1) gives 90, then 270.
        float dg = info.vDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);

        // Four maces leave at dg, dg+90, dg+180 and dg+270 at speed 5.04. Each starts
        // FireFromMace, which keeps running after this pattern has already returned control.
        for (int i = 0; i < 4; i++)
        {
            float deg = dg + 90 * i;

            Quaternion qua = Quaternion.Euler(0, 0, deg);
            Vector2 v = qua * Vector2.right;

            GameObject obj = Maces.Alloc();
            if (obj)
            {
                obj.GetComponent<BulletCtrl>().Owner = this.gameObject;
                obj.GetComponent<BulletCtrl>().Pool = Maces;
                obj.transform.position = rasorPos;
                obj.transform.rotation = qua;
                obj.GetComponent<LinearMovable>().velocity = v * 5.04f;

                StartCoroutine(FireFromMace(obj));
            }
        }

        info.bHumming = true;
        info.nState = (int)MonsterInfo.State.Idle;
        procCurrPattern = null;
    }

    //삼중으로 나가는 돌림탄막
    IEnumerator TripleWaveAtt(float _during)
    {
        info.nState = (int)MonsterInfo.State.Attack;
        info.bHumming = false;

        Gasis.AllFree();
        Gasi2s.AllFree();

        GetComponent<Animator>().SetBool("att1", true);

        // The centre is captured once, so both waves stay where the boss stood when the pattern
        // began.
        Vector3 center = transform.position;

        StartCoroutine(Twice_Spin(center));
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(Twice_Circle(center));

        GetComponent<Animator>().SetBool("att1", false);

        // Example: _during 3 waits 1 s. Twice_Spin runs 10 × 0.25 = 2.5 s and Twice_Circle runs
        // 2.5 s, so the waves can outlast the pattern.
        yield return new WaitForSeconds(_during / 3);

        info.bHumming = true;
        info.nState = (int)MonsterInfo.State.Idle;
        procCurrPattern = null;
    }

    //눈공격
    IEnumerator EyesAtt(float _during)
    {
        // Unlike the other patterns, bHumming is left unchanged here, so the boss keeps moving.
        gameObject.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Cyclops_Ment2"), 1.5f);

        info.nState = (int)MonsterInfo.State.Attack;

        // Eight fixed spawn points, mirrored across both axes at x ±6.5/±13 and y ±6.5, one for
        // each of the 8 objects in the Eyes pool.
        Vector3[] arrPoss = { new Vector3(-13, 6.5f, 0), new Vector3(-6.5f, 6.5f, 0), new Vector3(6.5f, 6.5f, 0), new Vector3(13, 6.5f, 0), new Vector3(-13, -6.5f, 0), new Vector3(-6.5f, -6.5f, 0), new Vector3(6.5f, -6.5f, 0), new Vector3(13, -6.5f, 0) };
        List<GameObject> liEyes = new List<GameObject>();

        Eyes.AllFree();
        Rasor.AllFree();

        for (int i = 0; i < arrPoss.Length; i++)
        {
            GameObject obj = Eyes.Alloc();
            obj.transform.position = arrPoss[i];
            obj.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));

            SoundManager.Instance.Play("sfx_boss_01_cocoball_01");

            liEyes.Add(obj);
        }

        // The shuffle randomizes which eye is paired with each laser as Rasor objects are taken in
        // order.
        AppData.RandomShuffle.ShuffleList(ref liEyes);

        for (int i = 0; i < liEyes.Count; i++)
        {
            GameObject obj = liEyes[i];

            GameObject rasor = Rasor.Alloc();

            obj.GetComponent<Cyclops_EyeCtrl>().pool = Eyes;
            // Each eye gets its own laser, both pools for returning them, and a random point in x
            // −20..20, y −10..10.
            obj.GetComponent<Cyclops_EyeCtrl>().Init(rasor, Rasor, new Vector3(Random.Range(-20.0f, 20.0f), Random.Range(-10.0f, 10.0f), 0));
        }

        // The pattern ends after one frame; eye behaviour continues in Cyclops_EyeCtrl.
        yield return null;

        info.nState = (int)MonsterInfo.State.Idle;
        procCurrPattern = null;
    }

    IEnumerator MadAtt(float _during)
    {
        info.nState = (int)MonsterInfo.State.Attack;
        Bullet2s.AllFree();
        info.bHumming = false;
        transform.Find("area").gameObject.SetActive(true);

        GetComponent<Animator>().SetBool("att1", true);

        // The aim is taken once, so shots stay centred on the starting direction even if vDir
        // changes during the burst.
        Vector2 ori_dir = info.vDir.normalized;

      
        // One shot every 0.1 s, Bullet2s.Count times. With 30 shots that is about 3 s, each spread
        // randomly within ±20° and moving at speed 6.
        for (int i = 0; i < Bullet2s.Count; i++)
        {
            float deg = Random.Range(-20.0f, 20.0f);
            Vector2 v = Quaternion.Euler(0, 0, deg) * ori_dir.normalized;

            // Same 0–360 conversion as in MaceAtt, used to turn each sprite along its own
            // velocity.
            float dt_deg = v.y < 0 ? 360 - Vector2.Angle(Vector2.right, v) : Vector2.Angle(Vector2.right, v);

            GameObject obj = Bullet2s.Alloc();

            if (obj)
            {
                SoundManager.Instance.Play("sfx_skill_electric_shower_01");

                obj.GetComponent<BulletCtrl>().Owner = this.gameObject;
                obj.GetComponent<BulletCtrl>().Pool = Bullet2s;
                obj.transform.position = transform.Find("Head").Find("rasor").position;
                obj.transform.rotation = Quaternion.Euler(0, 0, dt_deg);
                obj.GetComponent<LinearMovable>().velocity = v * 6f;
            }

            yield return new WaitForSeconds(0.1f);
        }

        GetComponent<Animator>().SetBool("att1", false);
        transform.Find("area").gameObject.SetActive(false);

        info.bHumming = true;
        info.nState = (int)(int)MonsterInfo.State.Idle;
        procCurrPattern = null;
    }

    /// <summary>
    /// After 1 s, fires two rings of 6 shots 60° apart from the mace's current position, the second
    /// ring turned 15°. With four maces that is 48 Gasi2s shots.
    /// </summary>
    IEnumerator FireFromMace(GameObject _mace)
    {
        float sdeg = 0;
        yield return new WaitForSeconds(1);

        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                float deg = sdeg + 60 * j;

                Quaternion qua = Quaternion.Euler(0, 0, deg);
                Vector2 v = qua * Vector2.right;

            
                GameObject obj = Gasi2s.Alloc();
                if (obj)
                {
                    obj.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    obj.GetComponent<BulletCtrl>().Pool = Gasi2s;
                    obj.transform.position = _mace.transform.position;
                    obj.transform.rotation = qua;
                    obj.GetComponent<LinearMovable>().velocity = v * 6.5f;
                }
            }

            yield return new WaitForSeconds(0.15f);
            sdeg += 15;
        }
    }

    /// <summary>
    /// Fires 3 waves of 4 shots 90° apart, 0.5 s between waves. Each starts 1.5 units out from the
    /// mace and moves outward at 3.5, and every wave is turned 15° more.
    /// </summary>
    IEnumerator NormalAtt_Mace(GameObject _mace)
    {
        float slice = 90;   //관통샷 사이 간격
        float sdeg = 0;

        if (Bullets.IsAllUsed()) Bullets.AllFree();

        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                float deg = slice * j;

                Vector3 v3 = Quaternion.Euler(0, 0, sdeg + deg) * Vector2.right;
                Vector3 pos = _mace.transform.position + v3 * 1.5f;

                GameObject obj = Bullets.Alloc();

                if (obj)
                {

                    obj.GetComponent<BulletCtrl>().Pool = Bullets;
                    obj.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    obj.transform.position = pos;
                    obj.transform.rotation = Quaternion.Euler(0, 0, sdeg + deg);
                    obj.GetComponent<LinearMovable>().velocity = v3 * 3.5f;
                }

            }

            yield return new WaitForSeconds(0.5f);
            sdeg += 15;
        }


    }
    IEnumerator Twice_Spin(Vector3 center)
    {
        //원형으로 퍼지되, 한방향이 아닌 추가적으로 방향을 돌리는 형식
        float slice = 45;   //관통샷 사이 간격
        float sdeg = 0;

        // Ten rings of 8 shots 45° apart. Each ring is offset 5° further, giving the spiral, and
        // 0.25 s separates rings.
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                float deg = sdeg + slice * j;

                Quaternion qua = Quaternion.Euler(0, 0, deg);
                Vector2 v = qua * Vector2.right;

                GameObject obj = Gasis.Alloc();
                if (obj)
                {
                    obj.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    obj.GetComponent<BulletCtrl>().Pool = Gasis;
                    obj.transform.position = center;
                    obj.transform.rotation = qua;
                    obj.GetComponent<LinearMovable>().velocity = v * 4.62f;
                }
            }

            sdeg += 5;
            yield return new WaitForSeconds(0.25f);
        }
    }

    IEnumerator Twice_Circle(Vector3 center)
    {
        float slice = 15;   //관통샷 사이 간격

        // Five rings of 24 shots 15° apart with no offset, so each ring repeats the same
        // directions every 0.5 s.
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 24; j++)
            {
                float deg = slice * j;

                Quaternion qua = Quaternion.Euler(0, 0, deg);
                Vector2 v = qua * Vector2.right;

                GameObject obj = Gasi2s.Alloc();
                if (obj)
                {
                    obj.GetComponent<BulletCtrl>().Pool = Gasi2s;
                    obj.GetComponent<BulletCtrl>().Owner = this.gameObject;
                    obj.transform.position = center;
                    obj.transform.rotation = qua;
                    obj.GetComponent<LinearMovable>().velocity = v * 4.62f;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
}

/*
 * Drives a boss that moves along info.vDir and runs attack patterns chosen from data. Awake fills
 * seven object pools from the MyOriBullets prefabs. ApplyData maps five pattern names to
 * coroutines, and MakeMonstersSequence turns each sequence string into (pattern, time) pairs in
 * info.liSeq. Init sets boss stats and passes StateMachine, the movement loop and the ghost
 * spawner to ComeAnim. Each pattern coroutine calls IdleMode, sets nState to 2, fires from its
 * pools, then sets nState to 1 and clears procCurrPattern. The shared flags bHumming and bCreate
 * gate movement and ghost spawning across coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GrimReaperCtrl : MonsterBase
{
    /// <summary>
    /// Pools for each projectile kind. Bullets, used for the roaming ghosts, is not declared here
    /// and comes from the base class. Sickle holds the single blade that SickleAtt swings.
    /// </summary>
    ObjectPool Sickle = new ObjectPool();
    ObjectPool Backs = new ObjectPool();
    ObjectPool Rings = new ObjectPool();
    ObjectPool Centers = new ObjectPool();
    ObjectPool Bullet2s = new ObjectPool();
    ObjectPool Ghost = new ObjectPool();

    /// <summary>
    /// Child "GroundArea" sprite that GroundOn and GroundOff fade as the sickle warning. It is
    /// looked up only once, in Init.
    /// </summary>
    GameObject SickleArea;

    /// <summary>
    /// Eighteen ghost spawn points on the arena edges: eight along y = 8 and eight along y = -8,
    /// skipping x = 0, plus one on each side at y = 0. CreateGhost picks one at random for every
    /// ghost.
    /// </summary>
    Vector3[] CreatePoss = new Vector3[]
   {
        new Vector3(-16f, 8f, 0f),
        new Vector3(-12f, 8f, 0f),
        new Vector3(-8f, 8f, 0f),
        new Vector3(-4f, 8f, 0f),

        new Vector3(4f, 8f, 0f),
        new Vector3(8f, 8f, 0f),
        new Vector3(12f, 8f, 0f),
        new Vector3(16f, 8f, 0f),

        new Vector3(-16f, -8f, 0f),
        new Vector3(-12f, -8f, 0f),
        new Vector3(-8f, -8f, 0f),
        new Vector3(-4f, -8f, 0f),

        new Vector3(4f, -8f, 0f),
        new Vector3(8f, -8f, 0f),
        new Vector3(12f, -8f, 0f),
        new Vector3(16f, -8f, 0f),

        new Vector3(16f, 0f, 0f),
        new Vector3(-16f, 0f, 0f),
   };

    /// <summary>
    /// DoubleRotation clears this for its whole run, so CreateGhost stops spawning while the spiral
    /// fires.
    /// </summary>
    bool bCreate = true;
    private void Awake()
    {
        // The first count matches what each pattern allocates. Backs 20 * 20 = 400 covers
        // DoubleRotation's two passes of 10 rings of 20. Rings 36 * 3 = 108 covers RingAtt's three
        // rings of 36. Bullet2s 18 * 9 = 162 covers BulletAtt's nine centers, each firing three
        // rings of six.
        StartCoroutine(Bullets.InitAsync(18, 18, MyOriBullets[0]));
        StartCoroutine(Sickle.InitAsync(1, 1, MyOriBullets[1]));
        StartCoroutine(Backs.InitAsync(20 * 20, 20, MyOriBullets[2]));
        StartCoroutine(Rings.InitAsync(36 * 3, 27, MyOriBullets[3]));
        StartCoroutine(Centers.InitAsync(9, 9, MyOriBullets[4]));
        StartCoroutine(Bullet2s.InitAsync(18 * 9, 16, MyOriBullets[5]));
        StartCoroutine(Ghost.InitAsync(6, 6, MyOriBullets[6]));
    }
    public override void Init()
    {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 1000f;
        info.fDetectRange = 4f;
        base.Init();

        // Found before ComeAnim: a sequence that starts with SickleAtt reaches GroundOn at once.
        if (SickleArea == null)
        {
            SickleArea = transform.Find("GroundArea").gameObject;
        }

        // Passes the state machine, the per-frame movement loop and the endless ghost spawner as
        // delegates rather than as started coroutines.
        ComeAnim(
           new System.Func<IEnumerator>(StateMachine),
           new System.Func<IEnumerator>(CheckGrimReaperState),
           new System.Func<IEnumerator>(CreateGhost)
           );

        SoundManager.Instance.Play("sfx_boss_06_voice_01");
    }

    public override void CancelAllState()
    {
        // Stops the current pattern, then every extra coroutine recorded in liUsedCoroutines.
        // Clearing the list keeps a later call from stopping stale handles.
        CancelCurrentState();
        foreach (Coroutine coroutine in liUsedCoroutines)
        {
            StopCoroutine(coroutine);
        }
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        // Frees every object in all seven pools before death, so no projectile or ghost is left in
        // play by the boss.
        Bullets.AllFree();
        Sickle.AllFree();
        Backs.AllFree();
        Rings.AllFree();
        Centers.AllFree();
        Bullet2s.AllFree();
        Ghost.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        // Parses each LoadData.liSeq string into one list of (pattern, time) pairs and appends it
        // to info.liSeq. A string like "(Name:2.5),(Other:1)," splits on commas. Each non-empty
        // piece then splits on ':'; the name drops its first character and the time runs up to
        // ')'. This gives Name with 2.5 and Other with 1.
        for (int i = 0; i < LoadData.liSeq.Count; i++)
        {
            List<string> liRaw = new List<string>(LoadData.liSeq[i].Split(','));

            List<KeyValuePair<MonsterPattern, ObscuredFloat>> liTmp = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
            for (int j = 0; j < liRaw.Count; j++)
            {
                // Empty pieces, such as the one after a trailing comma, are skipped. A piece with
                // no ':' or no ')' throws instead.
                if (liRaw[j].Length > 0)
                {
                    string[] strTmp = liRaw[j].Split(':');
                    string strName = strTmp[0].Substring(1, strTmp[0].Length - 1);
                    // Invariant culture keeps '.' as the decimal mark whatever the device locale
                    // is.
                    float fTime = float.Parse(strTmp[1].Substring(0, strTmp[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);

                    if (dicKorPatterns.ContainsKey(strName))
                    {
                        liTmp.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[strName], fTime));
                    }
                    else
                    {
                        // An unknown name still takes its slot and its time, but runs NonePattern
                        // instead.
                        liTmp.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), fTime));
                    }
                }

            }
            info.liSeq.Add(liTmp);
        }
    }

    protected override void ApplyData()
    {
        // Registers the five patterns under their data names before MakeMonstersSequence looks
        // them up. Built the other way round, every entry would fall back to NonePattern.
        // Dictionary.Add throws if a name is already present.
        if (LoadData.liPattern_Kor.Count >= 0)
        {
            dicKorPatterns.Add("낫공격", new MonsterPattern(SickleAtt));
            dicKorPatterns.Add("유령방출", new MonsterPattern(GhostAtt));
            dicKorPatterns.Add("이중회전", new MonsterPattern(DoubleRotation));
            dicKorPatterns.Add("링", new MonsterPattern(RingAtt));
            dicKorPatterns.Add("탄막공격", new MonsterPattern(BulletAtt));
            MakeMonstersSequence();
        }
    }

    IEnumerator CheckGrimReaperState()
    {
        // Runs every frame for the boss's life. While a target exists and bHumming is true, it
        // moves along info.vDir at fRunSpeed units per second. For example, speed 1.65 at 60 fps
        // moves about 0.0275 units a frame.
        while (true)
        {
            if (Target && info.bHumming)
            {
                transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
            }
            yield return null;
        }
    }

    void IdleMode()
    {
        // Resets the boss to roaming before a pattern: it re-finds the player, restores the
        // default speed, enables movement, returns the sickle and clears the bools att1 through
        // attN. N is the Animator's parameter count, so 3 parameters clears att1, att2 and att3.
        int nCount = GetComponent<Animator>().parameterCount;

        Target = GameObject.FindGameObjectWithTag("Player");

        info.nState = 0;
        info.fRunSpeed = info.fDefaultModeSpeed;
        info.bHumming = true;

        Sickle.AllFree();

        for (int i = 0; i < nCount; i++)
        {
            GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
        }
    }

    IEnumerator GroundOn()
    {
        // Fades the warning area in from alpha 0 to 0.2 over 1.5 seconds; 0.75 seconds in, alpha
        // is 0.1. The final assignment pins the exact end colour.
        float fTimer = 0f;
        float fMaxTimer = 1.5f;
        Color colStart = new Color(1f, 1f, 1f, 0f);
        Color colEnd = new Color(1f, 1f, 1f, 0.2f);
        SpriteRenderer spr = SickleArea.GetComponent<SpriteRenderer>();
        SickleArea.SetActive(true);
        spr.color = colStart;

        while (fTimer < fMaxTimer)
        {
            yield return null;
            fTimer += Time.deltaTime;
            spr.color = Color.Lerp(colStart, colEnd, fTimer / fMaxTimer);
        }
        spr.color = colEnd;
    }

    IEnumerator GroundOff(float _during)
    {
        // Fades the area back out over _during seconds and then deactivates it. With _during of
        // zero or less the loop is skipped and the area hides at once.
        float fTimer = 0f;
        float fMaxTimer = _during;
        Color colStart = new Color(1f, 1f, 1f, 0.2f);
        Color colEnd = new Color(1f, 1f, 1f, 0f);
        SpriteRenderer spr = SickleArea.GetComponent<SpriteRenderer>();
        spr.color = colStart;

        while (fTimer < fMaxTimer)
        {
            yield return null;
            fTimer += Time.deltaTime;
            spr.color = Color.Lerp(colStart, colEnd, fTimer / fMaxTimer);
        }
        spr.color = colEnd;
        SickleArea.SetActive(false);
    }

    IEnumerator CreateGhost()
    {
        // Endless spawner that checks every frame. While bCreate is true it loops Bullets.Count
        // times, skipping allocations that return nothing. Each ghost is placed at a random spawn
        // point with a random rotation, and Pool and Owner are set on its GrimGhostCtrl before
        // Init.
        while (true)
        {
            yield return null;
            if (bCreate)
            {
                for (int i = 0; i < Bullets.Count; i++)
                {
                    GameObject g = Bullets.Alloc();

                    if (g)
                    {
                        int n = Random.Range(0, Bullets.Count);
                        Vector2 vDir = (Target.transform.position - CreatePoss[n]).normalized;

                        g.GetComponent<GrimGhostCtrl>().Pool = Bullets;
                        g.GetComponent<GrimGhostCtrl>().Owner = gameObject;
                        g.transform.position = CreatePoss[n];
                        g.transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
                        g.GetComponent<GrimGhostCtrl>().Init();
                    }
                }
            }
        }
    }

    IEnumerator SickleAtt(float _during)
    {
        // Timeline: the warning fades in, and after 1 s the boss resets to idle. After another 0.5
        // s it stops moving and starts att2. 0.35 s later the sickle appears, and the blade and
        // the boss make one full clockwise turn over 1.5 s while the warning fades out over 0.5 s.
        gameObject.GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_GrimReaper_Ment2"), 1.5f);

        StartCoroutine(GroundOn());
        yield return new WaitForSeconds(1f);
        // IdleMode runs after the warning has started, and it frees the sickle pool before the new
        // blade is taken.
        IdleMode();

        SoundManager.Instance.Play("sfx_boss_06_scythe_01");

        yield return new WaitForSeconds(0.5f);

        info.nState = 2;
        info.bHumming = false;
        GetComponent<Animator>().SetBool("att2", true);
        yield return new WaitForSeconds(0.35f);

        GameObject sik = Sickle.Alloc();
        sik.transform.position = transform.position;
        sik.transform.rotation = transform.rotation;

        // Turns the heading into 0–360 degrees. Vector2.Angle is unsigned (0–180), so a downward
        // heading is mirrored: vDir (0, -1) gives 360 - 90 = 270.
        float ori = (info.vDir.y < 0) ? 360f - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);
        float deg = 0;
        float n = 0;
        float m = 1.5f;

        StartCoroutine(GroundOff(0.5f));
        while (n < m)
        {
            yield return null;
            n += Time.deltaTime;
            // Subtracting 360 / 1.5 = 240 degrees per second turns clockwise. The last frame can
            // overshoot, so the rotation is snapped back to ori after the loop.
            deg += (Time.deltaTime * (360f / m));
            transform.rotation = Quaternion.Euler(0f, 0f, ori - deg);
            sik.transform.rotation = Quaternion.Euler(0f, 0f, ori - deg);
        }
        transform.rotation = Quaternion.Euler(0f, 0f, ori);
        sik.transform.rotation = Quaternion.Euler(0f, 0f, ori);

        GetComponent<Animator>().SetBool("att2", false);
        Sickle.Free(sik);

        info.nState = 1;
        info.bHumming = true;

        procCurrPattern = null;
    }

    IEnumerator GhostAtt(float _during)
    {
        IdleMode();

        info.nState = 2;
        GetComponent<Animator>().SetBool("att1", true);
        yield return new WaitForSeconds(1f);
        GetComponent<Animator>().SetBool("att1", false);

        // Movement stops only after the 1-second att1 animation; the 2-second wind-up below
        // follows.
        info.bHumming = false;

        yield return new WaitForSeconds(2f);

        SoundManager.Instance.Play("sfx_boss_06_ghost_release_01");

        for (int i = 0; i < 6; i++)
        {
            GameObject g = Ghost.Alloc();

            if (g)
            {
                // Six ghosts circle the boss at radius 3, 60 degrees apart; for i = 1 that is
                // about (1.5, 2.6) from the boss. Their volleys come from Bullet2s, not from the
                // ghost pool.
                g.transform.position = transform.position + new Vector3(3f * Mathf.Cos(60f * i * Mathf.Deg2Rad), 3f * Mathf.Sin(60f * i * Mathf.Deg2Rad), 0f);
                StartCoroutine(FireFromGhost(g));
            }
        }
        // Each ghost's last ring fires 0.5 + 2 * 0.15 = 0.8 s after launch, so all volleys finish
        // before the ghosts are freed.
        yield return new WaitForSeconds(3f);
        Ghost.AllFree();

        info.bHumming = true;

        info.nState = 1;

        procCurrPattern = null;
    }

    IEnumerator DoubleRotation(float _during)
    {
        // Two spiral passes fired from where the boss stood when the pattern began. Each pass
        // fires 10 rings of 20 bullets, 18 degrees apart, one ring every 0.15 s. Each ring's start
        // angle moves 3.5 degrees: counter-clockwise in the first pass, clockwise in the second.
        IdleMode();

        info.nState = 2;

        info.bHumming = false;

        GetComponent<Animator>().SetBool("att3", true);
        yield return new WaitForSeconds(1f);
        // Clears leftover spiral bullets and roaming ghosts. Setting bCreate false keeps
        // CreateGhost from refilling them until the pattern ends.
        Backs.AllFree();
        Bullets.AllFree();
        bCreate = false;

        int slicecount = 20;

        float slice = 360f / slicecount;

        float _turn = 1f;
        Vector3 center = transform.position;

        int count = 0;
        int maxcount = 20;

        SoundManager.Instance.Play("sfx_boss_06_spin_tanmak_01");
        float sdeg = 0;
        for (int j = 0; j < 10; j++)
        {
            for (int i = 0; i < slicecount; i++)
            {
                float deg = sdeg + (slice * i);

                Vector2 vDir = (Quaternion.Euler(0, 0, deg) * Vector2.right);

                GameObject g = Backs.Alloc();

                if (g)
                {
                    g.GetComponent<Bullet2Ctrl>().Owner = gameObject;
                    g.GetComponent<Bullet2Ctrl>().Pool = Backs;
                    g.transform.position = center;
                    g.transform.rotation = Quaternion.Euler(0f, 0f, deg);
                    g.GetComponent<LinearMovable>().velocity = vDir * 3.63f;
                    // count runs across both passes from 0 to 19, so the colour shifts from white
                    // toward yellow. Ring 10 is halfway, and the last ring reaches 19 / 20 = 0.95.
                    g.GetComponentInChildren<SpriteRenderer>().color = Color.Lerp(Color.white, Color.yellow, (float)count / (float)maxcount);
                }
            }
            count++;
            yield return new WaitForSeconds(0.15f);
            sdeg += _turn * 3.5f;

        }

        yield return new WaitForSeconds(0.1f);

        SoundManager.Instance.Play("sfx_boss_06_spin_tanmak_01");

        _turn = -1f;
        sdeg = 0;
        for (int j = 0; j < 10; j++)
        {
            for (int i = 0; i < slicecount; i++)
            {
                // Subtracting the slice angle here, and stepping sdeg by -3.5 below, mirrors the
                // first spiral.
                float deg = sdeg - (slice * i);

                Vector2 vDir = (Quaternion.Euler(0, 0, deg) * Vector2.right);
                GameObject g = Backs.Alloc();

                if (g)
                {
                    g.GetComponent<Bullet2Ctrl>().Owner = gameObject;
                    g.GetComponent<Bullet2Ctrl>().Pool = Backs;
                    g.transform.position = center;
                    g.transform.rotation = Quaternion.Euler(0f, 0f, deg);
                    g.GetComponent<LinearMovable>().velocity = vDir * 3.63f;
                    g.GetComponentInChildren<SpriteRenderer>().color = Color.Lerp(Color.white, Color.yellow, (float)count / (float)maxcount);
                }
            }
            count++;
            yield return new WaitForSeconds(0.15f);
            sdeg += _turn * 3.5f;

        }
        GetComponent<Animator>().SetBool("att3", false);

        bCreate = true;
        info.bHumming = true;

        info.nState = 1;

        procCurrPattern = null;
    }

    IEnumerator RingAtt(float _during)
    {
        // Three rings of 36 bullets, 10 degrees apart at speed 6.6, fired 0.6 s apart from the
        // boss's position at each ring. Earlier rings are freed first, so all 108 fit the pool.
        IdleMode();

        info.nState = 2;

        info.bHumming = false;

        GetComponent<Animator>().SetBool("att1", true);
        yield return new WaitForSeconds(1f);
        GetComponent<Animator>().SetBool("att1", false);

        Rings.AllFree();

        SoundManager.Instance.Play("sfx_boss_06_ling_01");

        for (int k = 0; k < 3; k++)
        {
            for (int i = 0; i < 36; i++)
            {
                GameObject g = Rings.Alloc();

                if (g)
                {
                    g.GetComponent<BulletCtrl>().Owner = gameObject;
                    g.GetComponent<BulletCtrl>().Pool = Rings;
                    g.transform.position = transform.position;
                    g.transform.rotation = Quaternion.Euler(0f, 0f, 10f * i);
                    g.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, 10f * i) * Vector2.right) * 6.6f;
                }
            }
            yield return new WaitForSeconds(0.6f);

        }

        info.bHumming = true;

        info.nState = 1;

        procCurrPattern = null;
    }

    IEnumerator BulletAtt(float _during)
    {
        // Opens nine bullet sources on a fixed world grid (x in -10, 0, 10; y in -6.5, 0, 6.5),
        // plays their particles for 1 s, then fires from each. Unlike the other patterns it keeps
        // bHumming true from IdleMode, so the boss keeps moving.
        IdleMode();

        info.nState = 2;
        GetComponent<Animator>().SetBool("att1", true);
        yield return new WaitForSeconds(1f);
        GetComponent<Animator>().SetBool("att1", false);

        Vector3[] aryCenter = new Vector3[9]
        {
            new Vector3(-10f, 6.5f, 0f),    new Vector3(0f, 6.5f, 0f),  new Vector3(10f, 6.5f, 0f),
            new Vector3(-10f, 0f, 0f),      new Vector3(0f, 0f, 0f),    new Vector3(10f, 0f, 0f),
            new Vector3(-10f, -6.5f, 0f),   new Vector3(0f, -6.5f, 0f), new Vector3(10f, -6.5f, 0f),
        };

        Centers.AllFree();
        Bullet2s.AllFree();

        for (int i = 0; i < 9; i++)
        {
            GameObject bullet = Centers.Alloc();
            if (bullet)
            {
                bullet.transform.position = aryCenter[i];
                bullet.GetComponentInChildren<ParticleSystem>().Play();
            }

        }
        yield return new WaitForSeconds(1f);

        SoundManager.Instance.Play("sfx_boss_06_tanmak_01");

        for (int i = 0; i < 9; i++)
        {
            GameObject gHoll = Centers.Get(i);
            if (gHoll)
            {
                StartCoroutine(FireFromHoll(gHoll));
            }
        }

        // FireFromHoll's last ring fires 0.1 + 2 * 0.5 = 1.1 s after launch, so freeing the
        // centers at 1.6 s comes after all firing.
        yield return new WaitForSeconds(1.6f);
        Centers.AllFree();

        // Waits out the rest of _during, counted from the launch; for example, _during 4 waits 2.4
        // s more.
        yield return new WaitForSeconds(_during - 1.6f);

        info.nState = 1;

        procCurrPattern = null;
    }
    IEnumerator FireFromGhost(GameObject g)
    {
        // After 0.5 s, fires three rings of 12 bullets, 30 degrees apart at speed 6.6, from the
        // ghost's current position. Each ring is turned 10 degrees further and fires 0.15 s after
        // the last.
        yield return new WaitForSeconds(0.5f);
        float sdeg = 0;
        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 12; i++)
            {
                float deg = sdeg + (30 * i);

                Vector2 vDir = (Quaternion.Euler(0, 0, deg) * Vector2.right);

                GameObject bullet = Bullet2s.Alloc();

                if (bullet)
                {
                    bullet.GetComponent<Bullet2Ctrl>().Owner = gameObject;
                    bullet.GetComponent<Bullet2Ctrl>().Pool = Bullet2s;
                    bullet.transform.position = g.transform.position;
                    bullet.transform.rotation = Quaternion.Euler(0f, 0f, deg);
                    bullet.GetComponent<LinearMovable>().velocity = vDir * 6.6f;
                }
            }

            sdeg += 10;
            yield return new WaitForSeconds(0.15f);
        }
    }

    IEnumerator FireFromHoll(GameObject _center)
    {
        // Three rings of six bullets, 60 degrees apart at speed 4.62, each turned 10 degrees
        // further and 0.5 s apart. The second ring fires at 10, 70, 130, 190, 250 and 310 degrees.
        // The center's position is read again for each bullet.
        yield return new WaitForSeconds(0.1f);
        float sdeg = 0;
        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 6; i++)
            {
                float deg = sdeg + (60f * i);

                Vector3 vCenter = _center.transform.position;

                GameObject bullet = Bullet2s.Alloc();

                if (bullet)
                {
                    bullet.GetComponent<Bullet2Ctrl>().Owner = gameObject;
                    bullet.GetComponent<Bullet2Ctrl>().Pool = Bullet2s;
                    bullet.transform.position = vCenter;
                    bullet.transform.rotation = Quaternion.Euler(0f, 0f, deg);
                    bullet.GetComponent<LinearMovable>().velocity = (Quaternion.Euler(0, 0, deg) * Vector2.right) * 4.62f;
                }
            }

            sdeg += 10;
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator Wave(Vector3 _start)
    {
        // Moves the boss over one second from _start to a random point up to 2.5 units away on
        // each axis. At each step it faces the new point and writes that direction into info.vDir.
        // Lerp takes fTimer directly as t because the span is exactly one second.
        Vector3 start = _start;
        Vector3 end = start + new Vector3(Random.Range(-2.5f, 2.5f), Random.Range(-2.5f, 2.5f), 0f);

        float fMaxTimer = 1f;
        float fTimer = 0;

        while (fTimer < fMaxTimer)
        {
            Vector3 vCurrPos = Vector3.Lerp(start, end, fTimer);
            Vector2 vDir = (vCurrPos - transform.position).normalized;
            float deg = (vDir.y < 0) ? 360f - Vector2.Angle(Vector2.right, vDir) : Vector2.Angle(Vector2.right, vDir);

            transform.position = vCurrPos;
            transform.rotation = Quaternion.Euler(0f, 0f, deg);
            info.vDir = vDir;

            yield return null;
            fTimer += Time.deltaTime;
        }
    }
}

/*
 * Drives the black dragon boss. Awake fills the bullet pools, and Init sets the boss stats,
 * scatters dust and hands CheckDragonState and NormalAttack to ComeAnim. ApplyData maps pattern
 * names to the four pattern coroutines and parses the sequence table into info.liSeq. NormalAttack
 * fires aimed blasts only while procCurrPattern is null, and each pattern clears it when it ends
 * so those shots resume. Each pattern sets nState 2 and an animator flag, spawns volleys through
 * helper coroutines, then restores nState 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BlackDragonCtrl : MonsterBase
{
    public GameObject Head, FirePos;
    public GameObject oriDust1, oriDust2;

    public Vector2 vMouseDir = Vector2.down;                  // 발사 방향

    ObjectPool Bullet2s = new ObjectPool();
    ObjectPool Bullet3s = new ObjectPool();
    ObjectPool Bullet4s = new ObjectPool();
    ObjectPool Jams = new ObjectPool();

    ObjectPool Dust1s = new ObjectPool();
    ObjectPool Dust2s = new ObjectPool();

    void Awake()
    {
        // Pool sizes match the largest spawns: Half1 fires 8 volleys of 7×3 = 168 from Bullet2s,
        // Half2 fires 8×4×3 = 96 from Bullet3s, and JamAttack fires 6×6×6 = 216 from Bullet4s.
        StartCoroutine(Bullets.InitAsync(10, 10, MyOriBullets[0]));
        StartCoroutine(Bullet2s.InitAsync(168, 21, MyOriBullets[1]));
        StartCoroutine(Bullet3s.InitAsync(96, 48, MyOriBullets[2]));
        StartCoroutine(Bullet4s.InitAsync(216, 36, MyOriBullets[3]));
        StartCoroutine(Jams.InitAsync(4, 4, MyOriBullets[4]));
    }

    void Start()
    {
        info.bHumming = false;
        transform.rotation = Quaternion.Euler(0f, 0f, 0f);        
    }

    public override void Init()
    {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 1000000000f;
        info.fDetectRange = 4f;

        // Ten dust objects from each pool are placed at random in x from -15 to 15 and y from -7.5
        // to 3.
        int nDustCnt = 10;
        Dust1s.Init(nDustCnt, oriDust1);
        Dust2s.Init(nDustCnt, oriDust2);
        for(int i = 0; i < nDustCnt; i++)
        {
            GameObject dust1 = Dust1s.Alloc();
            GameObject dust2 = Dust2s.Alloc();

            // A dust pair is placed only when both allocations succeed.
            if(dust1 && dust2)
            {
                dust1.transform.position = new Vector3(Random.Range(-15f, 15f), Random.Range(-7.5f, 3f), 0f);
                dust2.transform.position = new Vector3(Random.Range(-15f, 15f), Random.Range(-7.5f, 3f), 0f);
            }
        }

        info.bHumming = false;
        transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        base.Init();
        ComeAnim(StateMachine, CheckDragonState, NormalAttack);


    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        // Stops every coroutine recorded in liUsedCoroutines, then empties the list so the stopped
        // handles are not stopped again.
        foreach (Coroutine coroutine in liUsedCoroutines)
            StopCoroutine(coroutine);
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        // Only the bullet pools are freed here; the dust objects stay allocated.
        Bullets.AllFree();
        Bullet2s.AllFree();
        Bullet3s.AllFree();
        Bullet4s.AllFree();
        Jams.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        for (int i = 0; i < LoadData.liSeq.Count; i++)
        {
            // Each table row becomes one pattern list, and its comma-separated tokens become
            // pattern/value pairs.
            List<string> ltemp = new List<string>(LoadData.liSeq[i].Split(','));
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> Promoter = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
            for (int j = 0; j < ltemp.Count; j++)
            {
                // Empty tokens, such as the one after a trailing comma, are skipped.
                if (ltemp[j].Length > 0)
                {
                    string[] co = ltemp[j].Split(':');
                    // co[0] drops its first character and co[1] is cut at ')', so "(Name:2.5)"
                    // gives the name "Name" and the value 2.5. A nonempty token without ':' or ')'
                    // throws here.
                    var p1 = co[0].Substring(1, co[0].Length - 1);
                    float p2 = float.Parse(co[1].Substring(0, co[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);

                    // Unknown names still take a slot, mapped to NonePattern with their value, so
                    // the row keeps its length and order.
                    if (dicKorPatterns.ContainsKey(p1))
                        Promoter.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[p1], p2));
                    else
                        Promoter.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), p2));
                }
            }
            info.liSeq.Add(Promoter);
        }
    }

    protected override void ApplyData()
    {
        if (LoadData.liPattern_Kor.Count >= 0)
        {
            // These keys must match the names in the loaded table exactly; Dictionary.Add throws
            // if a key is already present.
            dicKorPatterns.Add("교차공격", new MonsterPattern(TwinAttack));
            dicKorPatterns.Add("보석공격", new MonsterPattern(JamAttack));
            dicKorPatterns.Add("회전공격", new MonsterPattern(OrvAttack));
            dicKorPatterns.Add("멈칫공격", new MonsterPattern(BreakAttack));

            MakeMonstersSequence();
        }
    }

    IEnumerator CheckDragonState()
    {
        while(true)
        {
            info.bHumming = false;
            // Runs every frame, pinning the boss at (0, 9.6) with no rotation and recomputing
            // vMouseDir as the unit vector from Head to FirePos.
            transform.position = new Vector3(0f, 9.6f, 0f);
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            vMouseDir = (FirePos.transform.position - Head.transform.position).normalized;
            yield return null;
        }
    }

    void IdleMode()
    {
        // Sets the "att1" to "attN" flags to false, where N is the animator's parameter count, and
        // resets the state and speed.
        int anim_parameter_count = GetComponent<Animator>().parameterCount;
        
        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = 0;
        info.fRunSpeed = info.fDefaultModeSpeed;
        info.bHumming = false;

        for (int i = 0; i < anim_parameter_count; i++)
            GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
    }

    IEnumerator NormalAttack()
    {
        while (true)
        {
            // While a pattern coroutine is running, this loop only yields each frame.
            if (procCurrPattern != null) yield return null;
            else
            {
                yield return new WaitForSeconds(3.5f);
                // fHPRate is the percent of HP lost; for example, at 55% HP the rate is 45 and 4
                // shots are fired. The count is clamped to at least 1 and at most the Bullets pool
                // count.
                float fHPRate = 100f * (1f - info.fHP / info.fMaxHP);
                int nAttackCount = Mathf.Clamp((int)(fHPRate / 10f), 1, Bullets.Count);

                for (int i = 0; i < nAttackCount; i++)
                {
                    GameObject bullet = Bullets.Alloc();

                    Vector2 vdir = (Target.transform.position - FirePos.transform.position).normalized;
                    // Vector2.Angle is unsigned (0 to 180), so directions below the x axis are
                    // mapped to 360 minus the angle. For example, straight down gives 90, which
                    // becomes 270.
                    float angle = vdir.y < 0f ? 360f - Vector2.Angle(Vector2.right, vdir) : Vector2.Angle(Vector2.right, vdir);

                    // The 1 s gap between shots happens only when a bullet was allocated, and each
                    // shot is re-aimed at the target's current position.
                    if (bullet)
                    {
                        bullet.transform.position = FirePos.transform.position;
                        bullet.transform.rotation = Quaternion.Euler(0f, 0f, angle);
                        bullet.GetComponent<BlackDragonBlastCtrl>().Owner = gameObject;
                        bullet.GetComponent<BlackDragonBlastCtrl>().Pool = Bullets;
                        bullet.GetComponent<BlackDragonBlastCtrl>().Init();
                        yield return new WaitForSeconds(1f);
                    }
                }
            }
        }
    }

    IEnumerator TwinAttack(float _during)
    {
        info.nState = 2;
        GetComponent<Animator>().SetBool("att1", true);
        // Freeing both pools first lets Half1 and Half2 reuse every bullet from a previous twin
        // volley.
        Bullet2s.AllFree();
        Bullet3s.AllFree();

        yield return new WaitForSeconds(0.46f);

        // Half1 and Half2 are not awaited; their 8 volleys 0.65 s apart keep firing after this
        // pattern clears procCurrPattern.
        StartCoroutine(Half1());
        StartCoroutine(Half2());
        yield return new WaitForSeconds(1.5f);

        GetComponent<Animator>().SetBool("att1", false);
        info.nState = 1;

        procCurrPattern = null;
    }


    IEnumerator JamAttack(float _during)
    {
        info.nState = 2;
        GetComponent<Animator>().SetBool("att2", true);
        Bullet4s.AllFree();
        yield return new WaitForSeconds(0.5f);

        // fpos holds six points on a ring of radius 2 at 60° steps around each cluster centre.
        float degdiv = 360f / 6f;
        Vector3[] fpos = new Vector3[6];
        List<Vector3> cpos = new List<Vector3> { new Vector3(-8.5f, 5f, 0f), new Vector3(0f, 5f, 0f), new Vector3(8.5f, 5f, 0f), new Vector3(-8.5f, -5f, 0f), new Vector3(0f, -5f, 0f), new Vector3(8.5f, -5f, 0f)};
        for (int i = 0; i < 6; i++)
        {
            float degree = degdiv * i;
            Vector2 dir = (Quaternion.Euler(0f, 0f, degree) * Vector2.right).normalized;
            Vector3 fbpos = new Vector3(dir.x * 2f, dir.y * 2f, 0f);
            fpos[i] = fbpos;
        }

        // Shuffling cpos makes the six clusters appear at the screen positions in random order.
        AppData.RandomShuffle.ShuffleList(ref cpos);

        // There are 6 clusters, 1.5 s apart, each with 6 ring points firing 6 bullets at 60°
        // steps; code counts from 0 to 215 across all 216 allocations.
        for (int i = 0, code = 0; i < 6; i++)
        {
            for (int k = 0; k < 6; k++)
            {
                for (int j = 0; j < 6; j++)
                {
                    float degree = 60 * j;
                    Vector2 dir = Quaternion.Euler(0f, 0f, degree) * Vector2.right;

                    GameObject bullet = Bullet4s.Alloc(code++);
                    if (bullet)
                    {
                        Vector3 dif = dir.normalized;
                        dif *= 0.25f;
                        dif.z = 0f;

                        // Each bullet starts 0.25 units out from its ring point along its own
                        // flight direction.
                        bullet.transform.position = cpos[i] + fpos[k] + dif;
                        bullet.transform.rotation = Quaternion.Euler(0f, 0f, degree);
                        bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                        bullet.GetComponent<BulletCtrl>().Pool = Bullet4s;

                        bullet.GetComponent<LinearMovable>().velocity = dir * 2.5f;
                        // The bullet shrinks from 3.5 to 0.95 over 0.5 s while it moves at 2.5
                        // units per second.
                        StartCoroutine(BulletScaler(bullet, 3.5f, 0.95f, 0.5f));
                    }
                }
            }
            yield return new WaitForSeconds(1.5f);
        }

        yield return new WaitForSeconds(3.5f);

        GetComponent<Animator>().SetBool("att2", false);
        info.nState = 1;

        procCurrPattern = null;
    }


    IEnumerator OrvAttack(float _during)
    {
        info.nState = 2;
        GetComponent<Animator>().SetBool("att2", true);
        Bullet4s.AllFree();
        // Frees the gems left from a previous orbit pattern before reusing all four.
        Jams.AllFree();
        yield return new WaitForSeconds(0.5f);

        Vector3[] cpos = new Vector3[] { new Vector3(-10f, 5f, 0f) , new Vector3(-3.5f, 5f, 0f), new Vector3(3.5f, 5f, 0f), new Vector3(10f, 5f, 0f) };
        for (int i = 0; i < 4; i++)
        {
            // The four gems start at y = 5, fall at 3.5 units per second while spinning 360° per
            // second, and each one serves as a moving centre for Circle.
            GameObject bullet = Jams.Alloc();

            if (bullet)
            {                
                bullet.transform.position = cpos[i];                
                bullet.GetComponent<LinearMovable>().velocity = Vector2.down * 3.5f;
                bullet.GetComponent<LinearRotatable>().angularVelocity = 360f;
                StartCoroutine(Circle(bullet));                
            }
        }

        yield return new WaitForSeconds(4f);

        GetComponent<Animator>().SetBool("att2", false);
        // The gems are freed after 4 s, even if their Circle coroutines are still running.
        Jams.AllFree();
        info.nState = 1;

        procCurrPattern = null;
    }

    IEnumerator BreakAttack(float _during)
    {
        info.nState = 2;
        Bullet4s.AllFree();
        GetComponent<Animator>().SetBool("att2", true);
        yield return new WaitForSeconds(0.5f);

        // Wave is not awaited; the pattern ends on its own 3.7 s timer.
        StartCoroutine(Wave());

        yield return new WaitForSeconds(3.7f);

        GetComponent<Animator>().SetBool("att2", false);
        info.nState = 1;

        procCurrPattern = null;
    }

    IEnumerator Half1()
    {
        // Each volley fires 7 directions from -90° to 90° in 30° steps around Vector2.down, all
        // starting at (0, 3).
        float start = -90f;
        float slice = 360f / 12f;
        Vector2 fpos = new Vector2(0f, 3f);

        for (int k = 0; k < 8; k++)
        {
            for (int i = 0; i < 7; i++)
            {
                float degree = start + slice * i;
                Vector2 dir = Quaternion.Euler(0f, 0f, degree) * Vector2.down;

                float start2 = -1.5f;
                float fdegSlice2 = 1.5f;
                for (int j = 0; j < 3; j++)
                {
                    // j = 0, 1, 2 turns a direction by 0°, -2.25° and -4.5°, giving three bullets
                    // per direction.
                    float dif2 = start2 * fdegSlice2 * j;
                    GameObject bullet = Bullet2s.Alloc();
                    Vector2 vdir = Quaternion.Euler(0f, 0f, dif2) * dir;

                    if (bullet)
                    {
                        bullet.transform.position = fpos;
                        bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                        bullet.GetComponent<BulletCtrl>().Pool = Bullet2s;

                        bullet.GetComponent<LinearMovable>().drag = 0.75f;
                        bullet.GetComponent<LinearMovable>().force = 90f;
                        bullet.GetComponent<LinearMovable>().velocity = vdir * 2.5f;
                    }
                }
            }
            yield return new WaitForSeconds(0.65f);
        }
    }

    IEnumerator Half2()
    {
        float start = -22.5f * 3;
        float slice = 360f / 8f;
        float[] temp = new float[] { -11.25f, 0f, 11.25f };
        Vector2 fpos = new Vector2(0f, 3f);

        for (int k = 0; k < 8; k++)
        {
            // The fan start cycles through -78.75°, -67.5° and -56.25° over the volleys; each fan
            // has 4 directions 45° apart.
            start = (-22.5f * 3) + temp[k % 3];
            for (int i = 0; i < 4; i++)
            {
                float degree = start + slice * i;
                Vector2 dir = Quaternion.Euler(0f, 0f, degree) * Vector2.down;

                float start2 = -1.5f;
                float fdegSlice2 = 1.5f;
                for (int j = 0; j < 3; j++)
                {
                    float dif2 = start2 * fdegSlice2 * j;
                    GameObject bullet = Bullet3s.Alloc();
                    Vector2 vdir = Quaternion.Euler(0f, 0f, dif2) * dir;

                    if (bullet)
                    {
                        // Rotates the bullet sprite to its flight direction using the same 0 to
                        // 360 mapping as NormalAttack.
                        float fadeg = vdir.y < 0f ? 360f - Vector2.Angle(Vector2.right, vdir) : Vector2.Angle(Vector2.right, vdir);
                        bullet.transform.position = fpos;
                        bullet.transform.rotation = Quaternion.Euler(0f, 0f, fadeg);
                        bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                        bullet.GetComponent<BulletCtrl>().Pool = Bullet3s;

                        bullet.GetComponent<LinearMovable>().velocity = vdir * 3f;

                    }
                }
            }
            yield return new WaitForSeconds(0.65f);
        }
    }

    IEnumerator BulletScaler(GameObject _bullet, float _start, float _end, float _during)
    {
        float timer = 0f;

        while(timer < _during)
        {
            float scale = 1f;
            // The scale is interpolated by elapsed time, and the value after the loop snaps it to
            // _end.
            scale = Mathf.Lerp(_start, _end, timer / _during);
            _bullet.transform.localScale = new Vector3(scale, scale, 1f);
            yield return null;
            timer += Time.deltaTime;
        }

        _bullet.transform.localScale = new Vector3(_end, _end, 1f);
    }

    IEnumerator Circle(GameObject _center)
    {
        float slice = 90f;
        float start = 30f;

        for (int i = 0; i < 10; i++)
        {
            for(int j = 0; j < 4; j++)
            {
                // Each round fires 4 bullets 90° apart, with the whole cross turned 10.5° per
                // round; for example, round 2 starts at 30 + 21 = 51°.
                float degree = start + 10.5f * i + slice * j;
                Vector2 dir = Quaternion.Euler(0f, 0f, degree) * Vector2.right;

                GameObject bullet = Bullet4s.Alloc();

                if (bullet)
                {
                    bullet.transform.position = _center.transform.position;
                    bullet.transform.rotation = Quaternion.Euler(0f, 0f, degree);
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.GetComponent<BulletCtrl>().Pool = Bullet4s;
                    bullet.GetComponent<LinearMovable>().velocity = dir * 5f;
                }
            }
            yield return new WaitForSeconds(0.45f);
        }
    }

    IEnumerator Wave()
    {
        float start = -180f;
        // There are 10 directions from -180° to -18° in 18° steps, fired 3 times 0.5 s apart from
        // FirePos.
        float slice = 360f / 20f;

        for (int i = 0; i < 3; i++)
        {
            for(int j = 0; j < 10; j++)
            {
                float degree = start + slice * j;
                Vector2 dir = Quaternion.Euler(0f, 0f, degree) * Vector2.right;

                float fangle = dir.y < 0f ? 360f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);

                GameObject bullet = Bullet4s.Alloc();

                if (bullet)
                {
                    bullet.transform.position = FirePos.transform.position;
                    bullet.transform.rotation = Quaternion.Euler(0f, 0f, fangle);
                    bullet.GetComponent<BulletCtrl>().Pool = Bullet4s;
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.GetComponent<LinearMovable>().velocity = dir * 10f;

                    // Passes the velocity just set, 10 units per second along dir.
                    StartCoroutine(StopAndGo(bullet, 0.1f, 0.1f, bullet.GetComponent<LinearMovable>().velocity));
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator StopAndGo(GameObject _who, float _delay1, float _delay2, Vector2 _orivel)
    {
        yield return new WaitForSeconds(_delay1);
        // After 0.1 s the bullet slows to a quarter of its speed (2.5), then after another 0.1 s
        // it speeds up to 1.15 times (11.5).
        _who.GetComponent<LinearMovable>().velocity = _orivel * 0.25f;
        yield return new WaitForSeconds(_delay2);
        _who.GetComponent<LinearMovable>().velocity = _orivel * 1.15f;
    }
}

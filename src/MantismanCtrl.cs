/*
 * Drives a boss monster that fires bullets from seven object pools in timed patterns. Awake starts
 * filling the pools, and Init sets stats and passes three looping coroutines to ComeAnim.
 * ApplyData turns loaded sequence text into info.liSeq steps that point at the four pattern
 * coroutines. Each pattern marks info.nState BUSY while it acts and sets procCurrPattern back to
 * null when it is done. Attack fires its own volleys only while procCurrPattern is null, and
 * ActionBeforeDie frees every pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class MantismanCtrl : MonsterBase
{
    private ObjectPool p1_1 = new ObjectPool();
    private ObjectPool p1_2 = new ObjectPool();
    private ObjectPool p2_1 = new ObjectPool();
    private ObjectPool p2_2 = new ObjectPool();
    private ObjectPool p3_1 = new ObjectPool();
    private ObjectPool p4_1 = new ObjectPool();

    void Awake()
    {
        // Each pool count matches the most objects its pattern fires in one go. Bullets holds 12,
        // which is 4 volleys of 3 in Attack. p1_1 holds the 3 Shoot shots, and p1_2 holds 120,
        // which is 12 rings of 10 in Circle1. p2_1 and p2_2 hold the 10 shields and 10 bullets of
        // CreateShield. p3_1 holds 40, which is 4 rounds of two 5-blade fans in WaveAtt, and p4_1
        // holds the 4 BounceBall balls. Each MyOriBullets index must match its pool's role.
        StartCoroutine(Bullets.InitAsync(12, 12, MyOriBullets[0]));
        StartCoroutine(p1_1.InitAsync(3, 3, MyOriBullets[1]));
        StartCoroutine(p1_2.InitAsync(120, 120, MyOriBullets[2]));
        StartCoroutine(p2_1.InitAsync(10, 10, MyOriBullets[3]));
        StartCoroutine(p2_2.InitAsync(10, 10, MyOriBullets[4]));
        StartCoroutine(p3_1.InitAsync(40, 40, MyOriBullets[5]));
        StartCoroutine(p4_1.InitAsync(4, 4, MyOriBullets[6]));
    }

    override public void Init()
    {
        // The stats are assigned before base.Init() runs.
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 1000.0f;
        info.fDetectRange = 4.0f;
        base.Init();

        // All three loops run together: StateMachine from MonsterBase, CheckMantismanState for
        // movement, and Attack for the blade volley between patterns.
        System.Func<IEnumerator>[] Funcs = new System.Func<IEnumerator>[3] {StateMachine,CheckMantismanState,Attack };
        ComeAnim(Funcs);
        SoundManager.Instance.Play("sfx_boss_03_voice_01");
    }

    override public void CancelAllState()
    {
        // Stops the running pattern and every coroutine recorded in liUsedCoroutines, then empties
        // the list.
        CancelCurrentState();
        foreach (var line in liUsedCoroutines)
        {
            StopCoroutine(line);
        }
        liUsedCoroutines.Clear();
    }

    override public void ActionBeforeDie()
    {
        Bullets.AllFree();
        p1_1.AllFree();
        p1_2.AllFree();
        p2_1.AllFree();
        p2_2.AllFree();
        p3_1.AllFree();
        p4_1.AllFree();
    }

    override protected void MakeMonstersSequence()
    {
        // Each line of LoadData.liSeq becomes one step list in info.liSeq. Entries are
        // comma-separated and shaped like "(name:seconds)". For "(X:2.5)", the key is "X" because
        // the first character is dropped, and the duration is 2.5, the text up to ')'.
        for (int i = 0; i < LoadData.liSeq.Count; ++i)
        {
            List<string> liKwds = new List<string>(LoadData.liSeq[i].Split(','));
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> liSeqUnit = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
            for (int j = 0; j < liKwds.Count; ++j)
            {
                // Empty entries, such as the one after a trailing comma, are skipped.
                if (liKwds[j].Length > 0)
                {
                    string[] proc = liKwds[j].Split(':');
                    string key = proc[0].Substring(1, proc[0].Length - 1);
                    // InvariantCulture keeps '.' as the decimal point whatever the device locale.
                    // An entry with no ':' or no ')' throws here.
                    float during = float.Parse(proc[1].Substring(0, proc[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);
                    if (dicKorPatterns.ContainsKey(key))
                    {
                        liSeqUnit.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[key], during));
                    }
                    else
                    {
                        // An unknown name still takes a slot and runs NonePattern for the given
                        // time, so the step list keeps its length and timing.
                        liSeqUnit.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), during));
                    }
                }
            }
            info.liSeq.Add(liSeqUnit);
        }
    }

    override protected void ApplyData()
    {
        // Pattern names are registered only when loaded pattern data exists; otherwise no steps
        // are added here.
        if (LoadData.liPattern_Kor.Count > 0)
        {
            {//순차 함수 대입
                dicKorPatterns.Add("원형탄막", new MonsterPattern(CircleBullet));
                dicKorPatterns.Add("결계공격", new MonsterPattern(ProtectAtt));
                dicKorPatterns.Add("칼날발사", new MonsterPattern(WaveAtt));
                dicKorPatterns.Add("탱탱볼", new MonsterPattern(BounceBall));
            }
            // This must run after the dictionary is filled, because every name in the sequence
            // text is looked up in dicKorPatterns.
            MakeMonstersSequence();
        }          
    }

    IEnumerator CheckMantismanState()
    {
        while (true)
        {
            // Circle1 clears info.bHumming, so the boss holds still while rings are fired and
            // moves along info.vDir again afterwards.
            if (Target && info.bHumming)
            {
                transform.position += (Vector3)info.vDir * ((float)info.fRunSpeed * Time.deltaTime);
            }
            yield return null;
        }
    }

    void IdleMode()
    {
        // Clears the bools att1 to attN, one per Animator parameter. With 3 parameters it resets
        // att1, att2 and att3.
        int paramCount = GetComponent<Animator>().parameterCount;
        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = CurrState.IDLE; 
        info.fRunSpeed = info.fDefaultModeSpeed;
        for (int i = 0; i < paramCount; ++i)
        {
            GetComponent<Animator>().SetBool(string.Format("att{0}", (i + 1)), false);
        }
    }

    IEnumerator Attack()
    {
        while (true)
        {
            // Fires only while no sequence pattern runs; otherwise the loop just waits 1.5 s and
            // checks again.
            if (procCurrPattern == null)
            {
                info.nState = CurrState.BUSY;
                GetComponent<Animator>().SetBool("att1", true);
                yield return new WaitForSeconds(1.0f);
                info.nState = CurrState.IDLE;
                GetComponent<Animator>().SetBool("att1", false);
                SoundManager.Instance.Play("sfx_boss_03_blade_01");
                Vector2 firePos = info.vDir.normalized;
                // Each volley has three bullets at -45°, 0° and +45° around the facing angle, from
                // sdeg + 45·j.
                float slice = 90.0f / 2;
                float sdeg = -slice;
                // Vector2.Angle only returns 0–180°, so a downward vDir is mirrored to 360 minus
                // that angle. For example, vDir (0,-1) gives 90, which becomes 270. ori is taken
                // once, so all four volleys go the same way.
                float ori = firePos.y >= 0 ? Vector2.Angle(Vector2.right, firePos) : 360.0f - Vector2.Angle(Vector2.right, firePos);
                for (int i = 0; i < 4; ++i)
                {
                    for (int j = 0; j < 3; ++j)
                    {
                        float by = sdeg + slice * j;
                        GameObject bulletObj = Bullets.Alloc();
                        Quaternion newAngle = Quaternion.Euler(0, 0, ori + by);
                        if (bulletObj)
                        {
                            bulletObj.GetComponent<BulletCtrl>().Pool = Bullets;
                            bulletObj.GetComponent<BulletCtrl>().Owner = gameObject;
                            bulletObj.transform.position = transform.position;
                            bulletObj.transform.rotation = newAngle;
                            bulletObj.GetComponent<LinearMovable>().velocity = (newAngle * Vector2.right).normalized * 7.5f;
                        }
                    }
                    yield return new WaitForSeconds(0.15f);
                }

            }
            yield return new WaitForSeconds(1.5f);
        }

    }

    IEnumerator CircleBullet(float _during)
    {
        info.nState = CurrState.BUSY;
        // Clears leftover Attack bullets before the ring pattern starts.
        Bullets.AllFree();
        GetComponent<Animator>().SetBool("att2", true);
        SoundManager.Instance.Play("sfx_boss_03_one_tanmak_01");
        // The three parts run in parallel, and this coroutine ends after one frame. Circle1 lasts
        // about 3.45 s, matching Rotate(3.45), and it is the part that ends the pattern. Shoot
        // spreads its 3 shots over 1.15 s.
        StartCoroutine(Circle1());
        StartCoroutine(Rotate(3.45f));
        StartCoroutine(Shoot(1.15f));
        yield return null;
    }

    IEnumerator ProtectAtt(float _during)
    {
        GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_Mantisman_Ment2"), 1.5f);
        info.nState = CurrState.BUSY;
        GetComponent<Animator>().SetBool("att2", true);
        yield return new WaitForSeconds(1.15f);
        info.nState = CurrState.IDLE;
        GetComponent<Animator>().SetBool("att2", false);
        SoundManager.Instance.Play("sfx_boss_03_limit_01");
        // CreateShield runs on its own for about 5 s, but the pattern is marked done at once, so
        // Attack can resume while the shield is still up.
        StartCoroutine(CreateShield());
        procCurrPattern = null;
    }

    IEnumerator WaveAtt(float _during)
    {
        info.nState = CurrState.BUSY;
        p3_1.AllFree();
        // slice 6 and sdeg -15 give offsets -15, -9, -3, 3 and 9. The first fan turns vDir by +15
        // first, so it spans 0° to 24°. The second turns it by -15 and spans -30° to -6°.
        float slice = 90.0f / 15;
        for (int i = 0; i < 4; ++i)
        {
            GetComponent<Animator>().SetBool("att3", true);
            yield return new WaitForSeconds(0.45f);
            float sdeg = -15.0f;
            for (int j = 0; j < 5; ++j)
            {
                // vDir is read again for each blade, so every fan follows the current aim.
                Vector2 firePos = info.vDir.normalized;
                Vector2 dir1 = Quaternion.Euler(0, 0, 15.0f) * firePos;
                float by = sdeg + slice * j;
                GameObject bullet = p3_1.Alloc();
                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.GetComponent<BulletCtrl>().Pool = p3_1;
                    // The first fan leaves from the child "Weapon (1)", and the second, 0.6 s
                    // later, leaves from "Weapon".
                    bullet.transform.position = transform.Find("Weapon (1)").position;
                    bullet.GetComponent<LinearMovable>().velocity = Quaternion.Euler(0, 0, by) * dir1 * 5.04f;
                }
            }
            yield return new WaitForSeconds(0.6f);
            for (int j = 0; j < 5; ++j)
            {
                Vector2 firePos = info.vDir.normalized;
                Vector2 dir1 = Quaternion.Euler(0, 0, -15.0f) * firePos;
                float by = sdeg + slice * j;
                GameObject bullet = p3_1.Alloc();
                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.GetComponent<BulletCtrl>().Pool = p3_1;
                    bullet.transform.position = transform.Find("Weapon").position;
                    bullet.GetComponent<LinearMovable>().velocity = Quaternion.Euler(0, 0, by) * dir1 * 5.04f;
                }
            }
            // State and att3 are reset at the end of each of the four rounds, and att3 is set
            // again when the next round starts.
            info.nState = CurrState.IDLE;
            GetComponent<Animator>().SetBool("att3", false);
        }
        procCurrPattern = null;
    }

    IEnumerator BounceBall(float _during)
    {
        info.nState = CurrState.BUSY;
        GetComponent<Animator>().SetBool("att3", true);
        yield return new WaitForSeconds(0.45f);
        // Old balls are freed only after the 0.45 s wind-up.
        p4_1.AllFree();
        SoundManager.Instance.Play("sfx_skill_wind_cutter_01");
        for (int i = 0; i < 4; ++i)
        {
            GameObject bullet = p4_1.Alloc();
            if (bullet)
            {
                bullet.GetComponent<Mantisman_BoundBallCtrl>().Owner = gameObject;
                bullet.GetComponent<Mantisman_BoundBallCtrl>().Pool = p4_1;
                bullet.transform.position = transform.position;
                // Four balls go out at 0°, 90°, 180° and 270° from info.vDir, at 10 times its
                // length, each spinning at 1800°/s.
                bullet.GetComponent<LinearMovable>().velocity = Quaternion.Euler(0, 0, 90 * i) * (Vector3)info.vDir * 10;
                bullet.GetComponent<LinearRotatable>().angularVelocity = 180 * 10;
                bullet.GetComponent<Mantisman_BoundBallCtrl>().Init();
            }
        }
        info.nState = CurrState.IDLE;
        GetComponent<Animator>().SetBool("att3", false);
        procCurrPattern = null;
    }

    IEnumerator Circle1()
    {
        // Twelve rings are fired 0.2875 s apart (1.15 / 4), about 3.45 s in all.
        float tslice = 1.15f / 4;
        float slice = 36.0f;
        float r = 2.0f;
        float deg = 0.0f;
        // Ten base points sit on a circle of radius 2, one every 36°.
        Vector2[] poss = new Vector2[360 / (int)slice];
        // The centre is fixed at the start, so every ring is drawn around where the boss stood at
        // that moment.
        Vector3 center = transform.position;
        {
            for (int i = 0; i < 360/(int)slice; ++i)
            {
                poss[i] = new Vector2(r * Mathf.Cos(slice * i * Mathf.Deg2Rad), r * Mathf.Sin(slice * i * Mathf.Deg2Rad));
            }
        }
        info.bHumming = false;
        for (int i = 0; i < 12; ++i)
        {
            for (int j = 0; j < 360/(int)slice; ++j)
            {
                float rotCos = Mathf.Cos(deg * Mathf.Deg2Rad);
                float rotSin = Mathf.Sin(deg * Mathf.Deg2Rad);
                // Turns the base point by deg using the 2D rotation matrix. Each ring is turned
                // 10.5° more than the last, which makes a spiral, and every bullet flies straight
                // outward at 6.05.
                Vector3 newPos = new Vector3(rotCos * poss[j].x - rotSin * poss[j].y, rotSin * poss[j].x + rotCos * poss[j].y, 0);
                Vector2 dir = (Quaternion.Euler(0, 0, (deg + slice * j)) * Vector2.right).normalized;
                GameObject bullet = p1_2.Alloc();
                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.GetComponent<BulletCtrl>().Pool = p1_2;
                    bullet.transform.position = center + newPos;
                    bullet.transform.rotation = Quaternion.Euler(0, 0, deg + slice * j);
                    bullet.GetComponent<LinearMovable>().velocity = dir * 6.05f;
                }
            }
            yield return new WaitForSeconds(tslice);
            deg += 10.5f;
        }
        // Movement resumes and the pattern is marked done here rather than in CircleBullet.
        info.bHumming = true;
        info.nState = CurrState.IDLE;
        GetComponent<Animator>().SetBool("att2", false);
        procCurrPattern = null;
    }

    /// <summary>
    /// Spins 1.15 turns per second, which is 414°/s, for _during seconds; 3.45 s gives about 1428°.
    /// The rotation is set absolutely and is not restored when the loop ends.
    /// </summary>
    IEnumerator Rotate(float _during)
    {
        float timer = 0.0f;
        float deg = 0;
        while (timer < _during)
        {
            yield return null;
            timer += Time.deltaTime;
            deg += Time.deltaTime * 1.15f * 360;
            transform.rotation = Quaternion.Euler(0, 0, deg);
        }
    }

    IEnumerator Shoot(float _during)
    {
        // Spreads three aimed shots over _during, so 1.15 s leaves about 0.383 s between shots.
        // The aim is read again before each shot.
        float tslice = _during / 3.0f;
        for (int i = 0; i < 3; ++i)
        {
            Vector2 firePos = info.vDir.normalized;
            float deg = firePos.y >= 0 ? Vector2.Angle(Vector2.right, firePos) : 360.0f - Vector2.Angle(Vector2.right, firePos);
            GameObject bullet = p1_1.Alloc();
            if (bullet)
            {
                bullet.GetComponent<BulletCtrl>().Pool = p1_1;
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.transform.position = transform.position;
                bullet.transform.rotation = Quaternion.Euler(0, 0, deg);
                bullet.GetComponent<LinearMovable>().velocity = firePos * 6.05f;
            }
            yield return new WaitForSeconds(tslice);
        }
    }


    IEnumerator CreateShield()
    {
        // Places ten shields, one every 36°, on a circle of radius 3 around the target's position
        // when the call is made.
        float slice = 360.0f / 10;
        float innerslice = slice / 2;
        Vector2[] poss = new Vector2[360 / (int)slice];
        float r = 3.0f;
        Vector3 center = Target.transform.position;
        p2_1.AllFree();
        p2_2.AllFree();
        for (int i = 0; i < 10; ++i)
        {
            poss[i] = new Vector2(r * Mathf.Cos(slice * i * Mathf.Deg2Rad), r * Mathf.Sin(slice * i * Mathf.Deg2Rad));
            // Rotating by half a step (18°) and scaling by 1.25 puts each bullet between two
            // shields, at radius 3.75.
            float rotCos = Mathf.Cos(innerslice * Mathf.Deg2Rad) * 1.25f;
            float rotSin = Mathf.Sin(innerslice * Mathf.Deg2Rad) * 1.25f;
            Vector3 ipos = poss[i];
            Vector3 iipos = new Vector3(rotCos * poss[i].x - rotSin * poss[i].y, rotSin * poss[i].x + rotCos * poss[i].y, 0);
            Vector2 idir = (Quaternion.Euler(0, 0, (slice * i)) * Vector2.right).normalized;
            GameObject shld = p2_1.Alloc();
            if (shld)
            {
                // Each shield faces the centre, the opposite of its outward direction.
                Vector2 vecDir = -idir;
                float angle = vecDir.y >= 0 ? Vector2.Angle(Vector2.right, vecDir) : 360.0f - Vector2.Angle(Vector2.right, vecDir);
                shld.GetComponent<Mantisman_ShieldCtrl>().Owner = gameObject;
                shld.GetComponent<Mantisman_ShieldCtrl>().Pool = p2_1;
                shld.transform.position = center + ipos;
                shld.transform.rotation = Quaternion.Euler(0, 0, angle);
                shld.GetComponent<Mantisman_ShieldCtrl>().Init();
            }
            GameObject bullet = p2_2.Alloc();
            if (bullet)
            {
                // Each bullet is aimed at the target's current position and moves at speed 1.
                Vector2 vecDir = (Vector2)(Target.transform.position - (center + iipos)).normalized;
                float angle = vecDir.y >= 0 ? Vector2.Angle(Vector2.right, vecDir) : 360.0f - Vector2.Angle(Vector2.right, vecDir);
                bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                bullet.GetComponent<BulletCtrl>().Pool = p2_2;
                bullet.transform.position = center + iipos;
                bullet.transform.rotation = Quaternion.Euler(0, 0, angle);
                bullet.GetComponent<LinearMovable>().velocity = vecDir * 1.0f;
            }
        }
        // After 5 s only the bullets are freed; p2_1 is not freed here.
        yield return new WaitForSeconds(5.0f);
        p2_2.AllFree();
    }
    
}

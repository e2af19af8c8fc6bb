/*
 * Drives a boss orc with three pools: bullets, thrown axes and marker circles. Its attack list
 * comes from loaded data: ApplyData binds three text keys to ThrowAxe, Fire and WaveFire, and
 * MakeMonstersSequence turns each LoadData.liSeq string into (pattern, delay) steps in info.liSeq.
 * Those three patterns hold nState at Attack, tint the sprites red through Red, then return to
 * Idle and clear procCurrPattern. CheckOrcRoadState starts the short Attack1 only when no pattern
 * is running, and moves the boss while bHumming is set.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class OrcRoadCtrl : MonsterBase
{
    public Sprite[] Head;
    public Sprite[] Body;
    public Sprite[] Weapon;

    public ObjectPool axes = new ObjectPool();
    public ObjectPool circle = new ObjectPool();

    void Awake()
    {
        // Bullets is filled by InitAsync as a coroutine with 200 and 20; axes and circle use
        // counts 2 and 4 from the second and third prefabs.
        StartCoroutine(Bullets.InitAsync(200, 20, MyOriBullets[0], null, null));
        axes.Init(2, MyOriBullets[1]);
        circle.Init(4, MyOriBullets[2]);
    }

    public override void Init()
    {
        info.bBoss = true;
        info.fDefaultModeSpeed = 1.65f;
        info.fHP = info.fMaxHP = 1000f;
        info.fDetectRange = 4;

        base.Init();
        ComeAnim(StateMachine, CheckOrcRoadState);

        SoundManager.Instance.Play("sfx_boss_02_voice_01"); // Boss Voice
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine each in liUsedCoroutines) StopCoroutine(each);
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        Bullets.AllFree();

        axes.AllFree();
        circle.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        // Each string becomes one step list of comma-separated entries shaped like (Name:1.5): the
        // first character before ':' is dropped to give Name, and the text after it up to ')' is
        // parsed with invariant culture to give 1.5. Empty entries, such as after a trailing
        // comma, are skipped.
        for (int each = 0; each < LoadData.liSeq.Count; each++)
        {
            List<string> seq; seq = new List<string>(LoadData.liSeq[each].Split(','));
            List<KeyValuePair<MonsterPattern, ObscuredFloat>> currData = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
            for (int sub = 0; sub < seq.Count; sub++)
            {
                if (seq[sub].Length > 0)
                {
                    string[] tmp = seq[sub].Split(':');
                    string korName = tmp[0].Substring(1, tmp[0].Length - 1);
                    // An entry with no ':' or no ')' throws here, as does a delay float.Parse
                    // cannot read.
                    float delay = float.Parse(tmp[1].Substring(0, tmp[1].IndexOf(')')), CultureInfo.InvariantCulture);

                    // Unbound names still keep their slot, with NonePattern and the parsed delay,
                    // so step order and timing follow the data.
                    if (dicKorPatterns.ContainsKey(korName))
                    {
                        currData.Add(
                            new KeyValuePair<MonsterPattern, ObscuredFloat>(
                                dicKorPatterns[korName],
                                delay));
                    }
                    else
                    {
                        currData.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(
                                NonePattern,
                                delay));
                    }
                }
            }
            info.liSeq.Add(currData);
        }
    }

    protected override void ApplyData()
    {
        // Keys are registered and the sequence built only when the loaded data lists pattern
        // names.
        if (LoadData.liPattern_Kor.Count > 0)
        {
            dicKorPatterns.Add("도끼투척", ThrowAxe);
            dicKorPatterns.Add("회전발사", Fire);
            dicKorPatterns.Add("부채꼴발사", WaveFire);
            MakeMonstersSequence();
        }
    }

    IEnumerator CheckOrcRoadState()
    {
        while (true)
        {
            // Each detected frame outside Attack calls IdleMode; Attack1 starts only if
            // procCurrPattern is free.
            if (info.bDetected && info.nState != millti_MonsterState._State.Attack)
            {
                IdleMode();
                if (procCurrPattern == null)
                    procCurrPattern = StartCoroutine(Attack1(2.5f));
            }

            // Movement ignores nState: Fire stops it by clearing bHumming, while ThrowAxe and
            // WaveFire set fRunSpeed to 0 instead.
            if (Target && info.bHumming)
                transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);

            yield return null;
        }
    }

    void IdleMode()
    {
        // Clears the bools att1 to attN, N being the animator's parameter count (six parameters
        // give att1 to att6), after finding the Player-tagged Target and restoring the default
        // speed.
        int param_count = GetComponent<Animator>().parameterCount;
        Target = GameObject.FindGameObjectWithTag("Player");
        info.nState = millti_MonsterState._State.Idle;
        info.fRunSpeed = info.fDefaultModeSpeed;
        for (int each = 0; each < param_count; each++)
            GetComponent<Animator>().SetBool(string.Format("att{0}", each + 1), false);

    }

    #region Normal_Patterns

    void Red(bool _red)
    {
        // Needs children Head, Body, Weapon and Weapon (1) and at least two sprites per array;
        // index 1 is the red look, index 0 the normal one, and both weapons share the Weapon
        // sprites.
        GameObject head = transform.Find("Head").gameObject;
        GameObject body = transform.Find("Body").gameObject;
        GameObject wep = transform.Find("Weapon").gameObject;
        GameObject weps = transform.Find("Weapon (1)").gameObject;
        if (_red)
        {
            head.GetComponent<SpriteRenderer>().sprite = Head[1];
            body.GetComponent<SpriteRenderer>().sprite = Body[1];
            wep.GetComponent<SpriteRenderer>().sprite = Weapon[1];
            weps.GetComponent<SpriteRenderer>().sprite = Weapon[1];
        }
        else
        {
            head.GetComponent<SpriteRenderer>().sprite = Head[0];
            body.GetComponent<SpriteRenderer>().sprite = Body[0];
            wep.GetComponent<SpriteRenderer>().sprite = Weapon[0];
            weps.GetComponent<SpriteRenderer>().sprite = Weapon[0];
        }
    }

    IEnumerator Attack1(float _during)
    {
        // Holding Attack through the fixed 2.3 s wait keeps CheckOrcRoadState from calling
        // IdleMode meanwhile.
        info.nState = millti_MonsterState._State.Attack;
        GetComponent<Animator>().SetBool("att1", true);

        yield return new WaitForSeconds(2.3f);

        info.nState = millti_MonsterState._State.Idle;
        GetComponent<Animator>().SetBool("att1", false);

        procCurrPattern = null;
    }

    IEnumerator ThrowAxe(float _during)
    {
        info.nState = millti_MonsterState._State.Attack;
        float oriSpeed = info.fRunSpeed;
        Bullets.AllFree();
        Red(true);
        GetComponent<Animator>().SetBool("att2", true);
        info.fRunSpeed = 0;
        yield return new WaitForSeconds(1.0f);

        // Freeing first reclaims any axe still spinning from an earlier throw before the two new
        // allocations.
        axes.AllFree();
        GameObject bullet = axes.Alloc();
        if (bullet)
        {
            bullet.GetComponent<OrcRoadsAxe>().Pool = axes;
            bullet.GetComponent<OrcRoadsAxe>().Owner = gameObject;
            bullet.transform.position = transform.Find("Weapon").transform.position;
            bullet.GetComponent<OrcRoadsAxe>().Init();
            bullet.GetComponent<LinearMovable>().velocity = info.vDir * 7.31f;

            // Fire_FromAxe runs on the boss and reads the axe's position at each shot, so its
            // bullets trail the flying axe.
            StartCoroutine(Fire_FromAxe(bullet));
        }
        // The second axe leaves 0.48 s after the first, from the other hand; the pattern lasts
        // about 1.5 s after its 1 s wind-up.
        yield return new WaitForSeconds(0.48f);

        GameObject other = axes.Alloc();
        if (other)
        {
            other.GetComponent<OrcRoadsAxe>().Pool = axes;
            other.GetComponent<OrcRoadsAxe>().Owner = gameObject;
            other.transform.position = transform.Find("Weapon (1)").transform.position;
            other.GetComponent<OrcRoadsAxe>().Init();
            other.GetComponent<LinearMovable>().velocity = info.vDir * 7.31f;

            StartCoroutine(Fire_FromAxe(other));
        }

        yield return new WaitForSeconds(0.02f);

        info.nState = millti_MonsterState._State.Idle;
        GetComponent<Animator>().SetBool("att2", false);
        info.fRunSpeed = oriSpeed;
        Red(false);

        procCurrPattern = null;
    }

    IEnumerator Fire(float _during)
    {
        Red(true);
        info.nState = millti_MonsterState._State.Attack;
        info.bHumming = false;
        GetComponent<Animator>().SetBool("att5", true);
        // Ten bullets per ring give 36° spacing; each of the 16 rings starts 7.5° further round,
        // so the last is turned 112.5°, and rings leave 0.15 s apart, about 2.4 s in all, all from
        // the start position in center.
        int count = 10;
        int row = 16;
        float slice = (360.0f / count);
        float sdeg = 0;
        Vector3 center = transform.position;
        GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_OrcRoad_Ment2"), 1.5f);

        // The 3 s spin runs alongside and outlasts the 2.4 s of firing.
        StartCoroutine(Rotate());

        SoundManager.Instance.Play("sfx_boss_02_turn_shot_01");
        for (int each = 0; each < row; each++)
        {
            for (int i = 0; i < count; i++)
            {
                float deg = sdeg + (slice * i);
                Vector2 dir = Quaternion.Euler(0, 0, deg) * Vector2.right;
                GameObject bullet = Bullets.Alloc();
                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet.transform.position = center;
                    bullet.GetComponent<LinearMovable>().velocity = dir * 4.68f;
                }
            }
            sdeg += 7.5f;
            yield return new WaitForSeconds(0.15f);
        }

        GetComponent<Animator>().SetBool("att5", false);
        info.bHumming = true;
        info.nState = millti_MonsterState._State.Idle;
        Red(false);
        procCurrPattern = null;
    }

    IEnumerator WaveFire(float _during)
    {
        info.nState = millti_MonsterState._State.Attack;
        float oriSpeed = info.fRunSpeed;
        Red(true);
        GetComponent<Animator>().SetBool("att6", true);
        Bullets.AllFree();
        info.fRunSpeed = 0;

        // Timeline: 1.15 s wind-up, a fan from Weapon, 1.875 s later one from Weapon (1), then 1.0
        // s before restoring, about 4 s standing still.
        yield return new WaitForSeconds(1.15f);
        StartCoroutine(Fire_FromHand(transform.Find("Weapon").gameObject));
        yield return new WaitForSeconds(1.875f);
        StartCoroutine(Fire_FromHand(transform.Find("Weapon (1)").gameObject));

        yield return new WaitForSeconds(1.0f);
        
        info.nState = millti_MonsterState._State.Idle;
        GetComponent<Animator>().SetBool("att6", false);
        info.fRunSpeed = oriSpeed;
        Red(false);

        procCurrPattern = null;
    }

    #endregion

    #region Special_Patterns
    IEnumerator ForceShout(float _during)
    {
        info.fRunSpeed = 0;
        // Runs only when this boss is the sole active object in MainSceneCtrl.Monsters; otherwise
        // it waits a frame and restores speed and colour.
        if (main.GetComponent<MainSceneCtrl>().Monsters.FindAll(obj => obj.activeInHierarchy).Count == 1)
        {
            Red(true);
            GetComponent<CustomSoundSource>().Play(3);
            yield return new WaitForSeconds(1.5f);
            GameObject oriorc = Resources.Load<GameObject>("Prefabs/Monsters/OrcMgc");
            Vector3[] whe = new Vector3[4] {
                new Vector3(-5, 0, 0), new Vector3(5,0,0), new Vector3(0,5,0), new Vector3(0, -5, 0) };

            for (int each = 0; each < 4; each++)
            {
                GameObject sobj = circle.Alloc();
                // Markers sit 5 units left, right, above and below Target; the spawns a second
                // later read Target's position again, so they land around where it is then.
                Vector3 pos = Target.transform.position + whe[each];
                if (sobj)
                {
                    sobj.transform.position = pos;
                }
            }
            yield return new WaitForSeconds(1.0f);
            for (int each = 0; each < 4; each++)
            {
                GameObject obj = Instantiate(oriorc);
                Vector3 pos = Target.transform.position + whe[each];
                obj.transform.position = pos;
                // Each summoned orc is initialised directly, added to Monsters and counted in
                // nWantKillCount.
                obj.GetComponent<OrcMgcCtrl>().Init();
                main.GetComponent<MainSceneCtrl>().Monsters.Add(obj);
                main.GetComponent<MainSceneCtrl>().nWantKillCount++;
            }
            circle.AllFree();
        }
        else
            yield return null;

        info.fRunSpeed = info.fDefaultModeSpeed;
        Red(false);
        procCurrPattern = null;
    }

    IEnumerator Rotate()
    {
        float timer = 0;
        float mtimer = 3.0f;
        // Vector2.Angle is unsigned, 0 to 180, so a downward vDir is mirrored: (0,-1) gives 90,
        // hence cur 270; deg then grows 120° per second for one full turn.
        float cur = info.vDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, info.vDir) : Vector2.Angle(Vector2.right, info.vDir);
        float deg = 0;
        while (timer < mtimer)
        {
            transform.rotation = Quaternion.Euler(0, 0, cur + deg);
            yield return null;
            timer += Time.deltaTime;
            deg += Time.deltaTime * (360 / mtimer);
        }
    }

    IEnumerator Fire_FromAxe(GameObject _from)
    {
        WaitForSeconds wait = new WaitForSeconds(0.1f);
        WaitForSeconds ratio = new WaitForSeconds(0.05f);
        int nSCount = 4;
        int nRow = 10;
        float slice = 360.0f / nSCount;
        for (int each = 0; each < nRow; each++)
        {
            for (int i = 0; i < nSCount; i++)
            {
                float degree = slice * i;
                GameObject bullet = Bullets.Alloc();
                // Four shots 90° apart per row, each row turned a further 18°, so row 9 is offset
                // 162°; at 0.05 s per shot and 0.1 s per row, ten rows take 3 s.
                Quaternion dir = Quaternion.Euler(0, 0, degree + (each * slice / 5.0f));
                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.transform.position = _from.transform.position;
                    bullet.transform.rotation = dir;
                    bullet.GetComponent<LinearMovable>().velocity = (Vector2)((dir * Vector2.right).normalized * 3.04f);
                }
                yield return ratio;
            }
            yield return wait;
        }
    }
    IEnumerator Fire_FromHand(GameObject _from)
    {
        float slice = 15.0f;
        float sdeg = -30;
        // The aim is fixed toward Target once, so all three volleys of five (-30° to 30° in 15°
        // steps, 0.2 s apart) point where Target was at the start.
        Vector2 ori_dir = (Target.transform.position - _from.transform.position).normalized;

        for (int each = 0; each < 3; each++)
        {
            for (int i = 0; i < 5; i++)
            {
                float deg = sdeg + (slice * i);
                Vector2 dir = Quaternion.Euler(0, 0, deg) * ori_dir;
                GameObject bullet = Bullets.Alloc();
                if (bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet.transform.position = _from.transform.position;
                    bullet.GetComponent<LinearMovable>().velocity = dir * 4.68f;
                }
            }
            yield return new WaitForSeconds(0.2f);
        }
    }
    #endregion
}

/*
 * Runs a red orc caster. Init sizes two pools, sixteen bullets and four orbs, then hands
 * StateMachine and CheckMcgState to ComeAnim. Its listed sequence pairs TargetHomming and Fire
 * with 2.5 each, while CheckMcgState cuts in on every frame the target is detected to start Fire
 * or RunAway. Fire throws four spinning orbs and Spin makes each orb shoot four bullets, so one
 * volley uses every pool slot. procCurrPattern holds the running pattern, and each pattern clears
 * it when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RedOrcMgcCtrl : MonsterBase
{
    private ObjectPool orvs = new ObjectPool();

    public override void Init()
    {
        info.fDefaultModeSpeed = new ObscuredFloat(0.65f);
        info.fHP = info.fMaxHP = new ObscuredFloat(60f);
        StartCoroutine(Bullets.InitAsync(16, 16, MyOriBullets[0]));
        // Four orbs, matching the four directions Fire throws them in.
        orvs.Init(4, MyOriBullets[1]);
        base.Init();
        ComeAnim(() => StateMachine(), () => CheckMcgState());
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine cor in liUsedCoroutines)
        {
            StopCoroutine(cor);
        }

        // Cleared so the next run starts with no stale coroutine handles.
        liUsedCoroutines.Clear();
    }

    public override void ActionBeforeDie()
    {
        Bullets.AllFree();
        // Calls AllFree on both pools so no orb or bullet stays in play after the orc dies.
        orvs.AllFree();
    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> seq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        seq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
        seq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 2.5f));

        this.info.liSeq.Add((List<KeyValuePair<MonsterPattern, ObscuredFloat>>)seq);
    }

    protected override void ApplyData()
    {
    }

    /// <summary>
    /// Each frame while the target is detected and no retreat or fire is under way, the current
    /// pattern is dropped and a random action is chosen.
    /// </summary>
    private IEnumerator CheckMcgState()
    {
        while (true)
        {
            if (info.bDetected && !info.bRunAway && info.nState != 2)
            {
                if (procCurrPattern != null)
                {
                    StopCoroutine(procCurrPattern);
                    procCurrPattern = null;
                }

                // Yields 0 or 1, because the integer upper bound is exclusive.
                int ranActMode = Random.Range(0, 2);

                switch (ranActMode)
                {
                    case 0:
                        // When the orc can attack, Fire sets nState to 2 before its first yield,
                        // so on the next frame the outer check stops restarting it.
                        if (info.nState == 1)
                        {
                            procCurrPattern = StartCoroutine(Fire(2.5f));
                        }

                        break;
                    case 1:
                    {
                        // While the orc is detected, RunAway sets bRunAway before its first yield,
                        // which lets it run its full 1.5 s without being replaced.
                        if (!info.bRunAway)
                        {
                            procCurrPattern = StartCoroutine(RunAway(1.5f));
                        }

                        break;
                    }
                }
            }

            yield return null;
        }
    }

    private IEnumerator TargetHomming(float _during)
    {
        float timer = 0f;
        info.nState = 1;

        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed) * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }

        procCurrPattern = null;
    }

    private IEnumerator RunAway(float _during)
    {
        if (info.bDetected)
        {
            float timer = 0f;
            info.bRunAway = true;
            info.nState = 1;

            while (timer < _during)
            {
                // Moves against vDir, away from the target.
                transform.position += (Vector3)(-info.vDir * (float)info.fRunSpeed) * Time.deltaTime;
                timer += Time.deltaTime;
                yield return null;
            }
        }

        info.bRunAway = false;
        procCurrPattern = null;
    }

    private IEnumerator Fire(float _during)
    {
        if (!IsAttackableState())
        {
            yield return null;
        }
        else
        {
            info.nState = 2;
            GetComponent<Animator>().SetBool("att", true);
            float deg = 90; //360 / 4
            Vector2 rollv = info.vDir.normalized;
            // Clearing both pools first means a new volley replaces whatever the previous one
            // left.
            orvs.AllFree();
            Bullets.AllFree();
            SoundManager.Instance.Play("sfx_mon_spin_01");

            for (int i = 0; i < 4; i++)
            {
                float deg2 = deg * i;
                // Each orb turns a further 90 degrees from vDir. With vDir pointing right, the
                // orbs go right, up, left and down.
                Vector2 newrollv = (Vector2)(Quaternion.Euler(0f, 0f, deg2) * (Vector3)rollv);
                GameObject orv = orvs.Alloc();

                if ((bool)orv)
                {
                    orv.GetComponent<OrcsOrv>().Owner = gameObject;
                    orv.GetComponent<OrcsOrv>().Pool = orvs;
                    orv.transform.position = transform.position;
                    orv.transform.rotation = Quaternion.Euler(0f, 0f, deg2);
                    orv.GetComponent<LinearMovable>().velocity = newrollv * 5.04f;
                    // The orbs keep turning at 360 degrees per second, which changes the
                    // directions Spin reads from them.
                    orv.GetComponent<LinearRotatable>().angularVelocity = 360f;
                }
            }

            // Orbs travel for 0.1 s before they start shooting.
            yield return new WaitForSeconds(0.1f);

            for (int i = 0; i < 4; i++)
            {
                base.StartCoroutine(Spin(orvs.Get(i)));
            }

            yield return new WaitForSeconds(_during);
            info.nState = 0;
            GetComponent<Animator>().SetBool("att", false);
        }

        procCurrPattern = null;
    }

    private IEnumerator Spin(GameObject _orv)
    {
        float sdeg = 0f;
        float slice = 90f;
        SoundManager.Instance.Play("sfx_mon_attack_one_02");

        for (int i = 0; i < 1; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                float deg = sdeg + slice * (float)j;
                // Bullets leave at 90-degree steps from the orb's current right axis, so the
                // spread depends on how far the orb has turned.
                Vector2 rollv = (Vector2)(Quaternion.Euler(0f, 0f, deg) * _orv.transform.right);
                GameObject bullet = Bullets.Alloc();

                if ((bool)bullet)
                {
                    bullet.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet.transform.position = _orv.transform.position;
                    bullet.GetComponent<LinearMovable>().velocity = rollv * 5.04f;
                }
            }

            // Steps 7.5 degrees per pass (3600 / 4 / 120).
            sdeg += 3600f / 4f / 120f;

            yield return new WaitForSeconds(0.25f);
        }
    }
}

/*
 * Defines a mid-boss monster whose pattern list mixes forward movement with two bullet attacks,
 * drawn from two object pools. MakeMonstersSequence puts the patterns and their durations into
 * info.liSeq. Each pattern coroutine sets info.nState, and the attack patterns also toggle the
 * "att" animator flag. Every pattern clears procCurrPattern when it ends. The attacks either start
 * separate wave coroutines or redirect bullets already fired, so bullets keep flying after the
 * pattern itself has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class TrollXiamenCtrl : MonsterBase
{
    private ObjectPool Bullets2 = new ObjectPool();

    public override void Init()
    {
        info.fDefaultModeSpeed = 0.6f;
        info.fHP = info.fMaxHP = 20;
        // Pool sizes match the largest single demand. BoxFire takes 18 bullets (two 3x3 blocks)
        // from Bullets, and Wave2 takes 15 (three volleys of five) from Bullets2; Wave1's 12 also
        // come from Bullets.
        Bullets.Init(18, MyOriBullets[0]);
        Bullets2.Init(15, MyOriBullets[1]);
        base.Init();
        ComeAnim(StateMachine, CheckMcgState);

        SoundManager.Instance.Play("sfx_boss_middle_05");
    }

    public override void CancelAllState()
    {
        // Stops the current state, then each coroutine recorded in liUsedCoroutines, and then
        // empties the list so that the same routines are not stopped twice.
        CancelCurrentState();

        foreach (var routine in liUsedCoroutines)
        {
            StopCoroutine(routine);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        // Builds one sequence of four pattern/duration pairs, with homing movement before each
        // attack, and adds it to info.liSeq.
        var liMcgSeq = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
        liMcgSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 1.5f));
        liMcgSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(DoubleWave, 3.5f));
        liMcgSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 1.5f));
        liMcgSeq.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(BoxFire, 3.5f));
        info.liSeq.Add(liMcgSeq);
    }

    protected override void ApplyData()
    {

    }

    /// <summary>
    /// Waits one frame at a time and does nothing else.
    /// </summary>
    IEnumerator CheckMcgState()
    {
        while (true)
        {
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        var timer = 0f;
        info.nState = 1;

        // Moves along info.vDir at fRunSpeed units per second; for example, fRunSpeed 2.5 over 1.5
        // seconds covers about 3.75 units.
        while (timer < _during)
        {
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        // Without detection, no movement happens, but bRunAway is still reset and procCurrPattern
        // is cleared, so the pattern ends at once.
        if (info.bDetected)
        {
            var timer = 0f;
            info.bRunAway = true;
            info.nState = 1;
            while (timer < _during)
            {
                transform.position += (Vector3)(-info.vDir * (float)info.fRunSpeed * Time.deltaTime);
                timer += Time.deltaTime;
                yield return null;
            }
        }
        info.bRunAway = false;
        procCurrPattern = null;
    }

    IEnumerator DoubleWave(float _during)
    {
        info.nState = 2;
        GetComponent<Animator>().SetBool("att", true);
        SoundManager.Instance.Play("sfx_mon_attack_one_02");
        // Wave1 starts now and Wave2 half a second later. The pattern ends right after starting
        // Wave2, while both waves run on as their own coroutines, so stopping the pattern
        // coroutine does not stop them.
        StartCoroutine(Wave1());
        yield return new WaitForSeconds(0.5f);
        SoundManager.Instance.Play("sfx_mon_attack_one_01");
        StartCoroutine(Wave2());
        info.nState = 0;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }

    IEnumerator BoxFire(float _during)
    {
        info.nState = 2;
        GetComponent<Animator>().SetBool("att", true);
        SoundManager.Instance.Play("sfx_mon_attack_one_01");
        float boxRadius = 0.5f;

        // Nine offsets forming a 3x3 square with 0.5 spacing, centred on the origin.
        Vector2[] points = new Vector2[]
        {
            new Vector2(-boxRadius, boxRadius), new Vector2(0, boxRadius), new Vector2(boxRadius, boxRadius),
            new Vector2(-boxRadius, 0), new Vector2(0, 0), new Vector2(boxRadius, 0),
            new Vector2(-boxRadius, -boxRadius), new Vector2(0, -boxRadius), new Vector2(boxRadius, -boxRadius)
        };

        var center = (Vector2)transform.position;
        var used = new List<GameObject>();

        for (int i = 0; i < 2; i++)
        {
            // Two blocks are aimed 15 degrees to either side of info.vDir.
            var newDir = (Vector2)(Quaternion.Euler(0, 0, -15 + 30 * i) * info.vDir).normalized;
            // Turns the direction into a 0 to 360 angle; a down-right direction (1, -1) gives 360
            // - 45 = 315.
            var angle2 = newDir.y < 0 ? 360 - Vector2.Angle(newDir, Vector2.right) : Vector2.Angle(newDir, Vector2.right);
            var cos = Mathf.Cos(angle2 * Mathf.Deg2Rad);
            var sin = Mathf.Sin(angle2 * Mathf.Deg2Rad);
            for (int j = 0; j < points.Length; ++j)
            {
                var bullet1 = Bullets.Alloc();
                if (bullet1 != null)
                {
                    bullet1.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet1.GetComponent<BulletCtrl>().Owner = gameObject;
                    // A 2D rotation of each offset by angle2, so the square turns with its flight
                    // direction; at angle2 = 90 the offset (0.5, 0) lands at (0, 0.5) from center.
                    bullet1.transform.position = center + new Vector2(cos * points[j].x - sin * points[j].y, sin * points[j].x + cos * points[j].y);
                    bullet1.transform.rotation = transform.rotation;
                    // All bullets in one block share the same velocity, so the block keeps its
                    // shape as it flies.
                    bullet1.GetComponent<LinearMovable>().velocity = newDir * 6.04f;
                    used.Add(bullet1);
                }
            }
        }

        yield return new WaitForSeconds(1);

        // The i-th bullet is turned to 40·i degrees from the right, and nine steps make 360. With
        // all 18 bullets, the blocks therefore burst into two overlapping rings of nine
        // directions.
        var slice2 = 40f;
        for (int i = 0; i < used.Count; ++i)
        {
            var ob = used[i];
            var ddeg2 = slice2 * i;
            var newDir = (Vector2)(Quaternion.Euler(0, 0, ddeg2) * Vector2.right);
            ob.GetComponent<LinearMovable>().velocity = newDir * 6.04f;
        }
        info.nState = 0;
        GetComponent<Animator>().SetBool("att", false);
        procCurrPattern = null;
    }

    IEnumerator Wave1()
    {
        var slice = 30f;

        // Each volley has four bullets at -45, -15, 15 and 45 degrees from info.vDir; there are
        // three volleys, 0.25 seconds apart.
        var sdeg = -45;

        for (int j = 0; j < 3; ++j)
        {
            for (int i = 0; i < 4; ++i)
            {
                var bullet1 = Bullets.Alloc();
                var ddeg = sdeg + slice * i;
                if (bullet1)
                {
                    bullet1.GetComponent<BulletCtrl>().Pool = Bullets;
                    bullet1.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet1.transform.position = transform.position;

                    bullet1.transform.rotation = transform.rotation;
                    bullet1.GetComponent<LinearMovable>().velocity = (Vector2)(Quaternion.Euler(0, 0, ddeg) * info.vDir * 5.04f);
                }
            }

            yield return new WaitForSeconds(0.25f);
        }
    }

    IEnumerator Wave2()
    {
        var slice = 30f;

        // Each volley has five bullets at -60, -30, 0, 30 and 60 degrees, taken from Bullets2 so
        // that this wave does not draw on the Bullets pool used by Wave1 and BoxFire.
        var sdeg = -60;

        for (int j = 0; j < 3; ++j)
        {
            for (int i = 0; i < 5; ++i)
            {
                var bullet1 = Bullets2.Alloc();
                var ddeg = sdeg + slice * i;
                if (bullet1)
                {
                    bullet1.GetComponent<BulletCtrl>().Pool = Bullets2;
                    bullet1.GetComponent<BulletCtrl>().Owner = gameObject;
                    bullet1.transform.position = transform.position;

                    bullet1.transform.rotation = transform.rotation;
                    bullet1.GetComponent<LinearMovable>().velocity = (Vector2)(Quaternion.Euler(0, 0, ddeg) * info.vDir * 5.04f);
                }
            }

            yield return new WaitForSeconds(0.25f);
        }
    }

}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Lobby goblin ("RobyMob") that the auto player shoots: it wanders inside the scene's spawn area,
/// and at 0 HP drops its item (dropanim), explodes and goes back to RobySceneCtrl, which brings
/// one back 5 s later.
/// </summary>
public class RobyGoblinWrrCtrl : MonsterBase
{
    public int nState = 0;      // 1 : 황금 고블린 (the pet remarks on it, PetBase)
    public Action dropanim;     // set by RobySceneCtrl: shows this goblin's drop

    private RobySceneCtrl roby;

    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 20f;

        roby = GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>();

        base.Init();

        ComeAnim(StateMachine, CheckRobyWrrState);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();
        foreach (Coroutine c in liUsedCoroutines)
        {
            StopCoroutine(c);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        // Pooled goblins are inited again, so the sequence is built anew.
        info.liSeq.Clear();
        info.liSeq.Add(new List<KeyValuePair<MonsterPattern, ObscuredFloat>> {
            new KeyValuePair<MonsterPattern, ObscuredFloat>(Wander, 2.5f),
            new KeyValuePair<MonsterPattern, ObscuredFloat>(NonePattern, 1.0f)
        });
    }
    protected override void ApplyData() { }

    /// <summary>
    /// The lobby starts no base HP check (no main scene), so the goblin watches its own HP.
    /// </summary>
    IEnumerator CheckRobyWrrState()
    {
        while ((float)info.fHP > 0.0f)
        {
            yield return null;
        }

        dropanim();
        Death();
        // Frees this goblin to the scene's pool, which deactivates it.
        roby.RobyGBLRevive(gameObject);
        CancelAllState();
    }

    IEnumerator Wander(float _during)
    {
        float timer = 0f;
        info.vDir = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0.0f, 360.0f)) * Vector2.right;
        float deg = info.vDir.y > 0 ? Vector2.Angle(Vector2.right, info.vDir) : 360 - Vector2.Angle(Vector2.right, info.vDir);
        transform.rotation = Quaternion.Euler(0f, 0f, deg);
        info.nState = (int)MonsterState.RUN;
        while (timer < _during)
        {
            Vector3 pos = transform.position + (Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;
            pos.x = Mathf.Clamp(pos.x, roby.vSpawnRangeX.x, roby.vSpawnRangeX.y);
            pos.y = Mathf.Clamp(pos.y, roby.vSpawnRangeY.x, roby.vSpawnRangeY.y);
            transform.position = pos;
            timer += Time.deltaTime;
            yield return null;
        }
        info.nState = (int)MonsterState.Idle;
        procCurrPattern = null;
    }
}

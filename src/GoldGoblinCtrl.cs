using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Gold goblin of the gold day dungeon: it runs from the player, and each kill counts 100 gold
/// (DayDungeonSceneCtrl.nGoldKillCount) and brings a goblin back 5 s later from the scene's pool.
/// </summary>
public class GoldGoblinCtrl : MonsterBase
{
    public override void Init()
    {
        info.fDefaultModeSpeed = 0.85f;
        info.fHP = info.fMaxHP = 20f;

        base.Init();

        // The day dungeon does not start the base HP check, so the goblin runs it itself.
        ComeAnim(StateMachine, CheckMonsterBaseState);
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
        // A revived goblin is inited again, so the sequence is built anew.
        info.liSeq.Clear();
        info.liSeq.Add(new List<KeyValuePair<MonsterPattern, ObscuredFloat>> {
            new KeyValuePair<MonsterPattern, ObscuredFloat>(RunAway, 2.5f),
            new KeyValuePair<MonsterPattern, ObscuredFloat>(NonePattern, 1.0f)
        });
    }
    protected override void ApplyData() { }

    protected override IEnumerator CheckMonsterBaseState()
    {
        // Ends after Death, which shows this goblin's coin in the gold mode.
        yield return StartCoroutine(base.CheckMonsterBaseState());

        DayDungeonSceneCtrl scene = main.GetComponent<DayDungeonSceneCtrl>();
        scene.nGoldKillCount++;
        scene.RevivalGoldGBL();
        // Back to the scene's pool, which deactivates it.
        scene.Monsters.Free(gameObject);
        CancelAllState();
    }

    IEnumerator RunAway(float _during)
    {
        float timer = 0f;
        info.nState = (int)MonsterState.RUN;
        while (timer < _during)
        {
            // Away from the player (vDir points at it), inside the area goblins revive in.
            Vector3 pos = transform.position - (Vector3)info.vDir * (float)info.fRunSpeed * Time.deltaTime;
            pos.x = Mathf.Clamp(pos.x, -8f, 8f);
            pos.y = Mathf.Clamp(pos.y, -3.8f, 3.8f);
            transform.position = pos;
            timer += Time.deltaTime;
            yield return null;
        }
        info.nState = (int)MonsterState.Idle;
        procCurrPattern = null;
    }
}

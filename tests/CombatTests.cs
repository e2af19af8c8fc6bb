// The fight in a stage (jobs C1-C7): the game's player, monsters, skills, traps and pets on the stand-in engine.
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    static MonsterBase.InfoFromEditor Stage1Goblin => new MonsterBase.InfoFromEditor { nHaveCoin = 5, fMaxHP = 1, fMoveSpeed = 0.85f, fAtt = 1 };
    static int Active(ObjectPool pool) => Enumerable.Range(0, pool.Count).Count(i => pool.Get(i).activeSelf);

    [Fact]
    public void C1_BasicAttack()
    {
        var p = CombatRig.Start();
        p.info.fCritical = 0f;
        var mob = CombatRig.Mob<GoblinWrrCtrl>(3f);
        float hp = mob.info.fHP;
        p.Attack();                                   // aims at the goblin in range, one shot of ten
        Assert.Equal(1, AppData.nCurrentBasicAttackCount);
        CombatRig.Wait(0.3f);
        Assert.Equal(hp - p.info.fAtt, mob.info.fHP, 3);
        Assert.Equal(0, (int)AppData.nComboInStage);  // the stage starts the combo at -1
        Assert.Equal(1, mob.GetComponentsInChildren<DamageFont>().Count(f => f.gameObject.activeSelf));
        CombatRig.Wait(0.3f);
        p.Attack();
        CombatRig.Wait(0.3f);
        Assert.Equal(hp - 2 * p.info.fAtt, mob.info.fHP, 3);
        Assert.Equal(1, (int)AppData.nComboInStage);

        AppData.nWeapon = 21;                         // the demon weapon brings its own attack
        p.Init();
        Assert.IsType<DemonAttackCtrl>(p.baseAttack);
        hp = mob.info.fHP;
        CombatRig.Wait(0.3f);
        p.Attack();
        CombatRig.Wait(0.5f);
        Assert.True(mob.info.fHP < hp);
    }

    [Fact]
    public void BasicAttackRules()
    {
        var p = CombatRig.Start();
        p.Attack();                                   // no monster in range: the shot is cancelled, no bullet spent
        Assert.Equal(0, AppData.nCurrentBasicAttackCount);
        var mob = CombatRig.Mob<GoblinWrrCtrl>(3f);
        p.info.fCritical = 1f;                        // every hit critical: x1.5
        float hp = mob.info.fHP;
        p.Attack();
        CombatRig.Wait(0.3f);
        Assert.Equal(hp - 1.5f * p.info.fAtt, mob.info.fHP, 3);
        AppData.nCurrentBasicAttackCount = AppData.nMaxBasicAttackCount - 1;
        CombatRig.Wait(0.5f);
        p.Attack();                                   // the last bullet: reload for 2 s
        Assert.True(p.IsReload_AllBullet() && p.bUseAllReload);
        CombatRig.Wait(2.1f);
        Assert.False(p.IsReload_AllBullet());
    }

    [Fact]
    public void C2_Skills()
    {
        var p = CombatRig.Start(10, "FireBolt", "FrostField", "ElectricBlast");
        for (int i = 0; i < 3; i++)
        {
            var mob = CombatRig.Mob<GoblinWrrCtrl>(2.5f);
            mob.info.fHP = 1000f;
            var cool = CombatRig.Main.skillbuttons[i].transform.parent.Find("Cool").GetComponent<SkillCooltime>();
            p.info.nMP = 10;
            CombatRig.Main.CoolDown(i);               // the skill button
            Assert.Equal(10 - p.Skills[i].cost, (int)p.info.nMP);
            Assert.Equal((int)SkillCooltime.STATE.COOL, cool.nState);
            var sa = mob.GetStatusAilments();         // fire burns, water freezes, lightning shocks
            var ailment = new[] { sa.infoBurn, sa.infoFreeze, sa.infoElectricShock }[i];
            for (int f = 0; f < 30 && ailment.nState == 0; f++) CombatRig.Wait(0.04f);
            Assert.True(ailment.nState != 0, p.Skills[i] + " ailment");
            Assert.True(mob.info.fHP < 1000f);
            if (i > 0) Assert.Equal(0f, (float)mob.info.fRunSpeed);
            mob.gameObject.SetActive(false);
        }
        Assert.False(CombatRig.Main.bDontSkill);

        // Every skill of the four lines and the two common ones, slotted and cast from the HUD: MP spent, no exception,
        // and a monster in front takes damage (WaterShield and Accelerate hit nothing by design; FireExplosion lands at
        // random points of the whole field).
        var log = new System.IO.StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(log);
        try
        {
            foreach (string skill in new[] { "FireBolt", "FireBall", "FireArrow", "FireWall", "FireExplosion", "FireBird",
                "IceBolt", "IceArrow", "WaterShield", "IceStrike", "FrostField", "WaterSpirit", "LightingBolt", "LightingBall", "ChainLighting",
                "ElectricShower", "ElectricBlast", "ThunderCalling", "AirGun", "WindBlade", "BlowAttack", "WindCutter", "Accelerate", "Tornado",
                "EnergyBalt", "MoonBlade" })
            {
                p = CombatRig.Start(10, skill);
                var mob = CombatRig.Mob<GoblinWrrCtrl>(1.5f);
                mob.info.fHP = 1000f;
                p.info.nMP = p.info.nMaxMP;
                UnityEngine.Random.InitState(1);          // IceStrike's shards and ThunderCalling's jumps fall at random
                CombatRig.Main.CoolDown(0);
                CombatRig.Wait(0.2f);                     // AirGun pays as it shoots, 0.1 s after the cast
                Assert.Equal((int)p.info.nMaxMP - p.Skills[0].cost, (int)p.info.nMP);
                CombatRig.Wait(2.8f);
                if (skill != "WaterShield" && skill != "Accelerate" && skill != "FireExplosion") Assert.True(mob.info.fHP < 1000f, skill + " hit nothing");
            }
        }
        finally { System.Console.SetOut(console); }
        Assert.DoesNotContain("[exception]", log.ToString());
    }

    // FireWall's burning patches are pooled: a wall cast on reused patches still burns.
    [Fact]
    public void FireWallBurnsOnReusedPatches()
    {
        var p = CombatRig.Start(10, "FireWall");
        var mob = CombatRig.Mob<GoblinWrrCtrl>(1.5f);
        mob.info.fHP = 100000f;
        mob.info.fDefaultModeSpeed = mob.info.fRunSpeed = 0f;
        float first = 0f;
        for (int cast = 0; cast < 6; cast++)
        {
            p.info.nMP = p.info.nMaxMP;
            float hp = mob.info.fHP;
            CombatRig.Main.CoolDown(0);
            CombatRig.Wait(Mathf.Max(6f, p.Skills[0].fCoolTime + 0.1f));
            if (cast == 0) first = hp - mob.info.fHP;
            Assert.True(hp - mob.info.fHP > first / 2, "cast " + cast + " burnt " + (hp - mob.info.fHP) + " of " + first);
        }
    }

    [Fact]
    public void SkillRules()
    {
        var p = CombatRig.Start(10, "FireBolt");
        var mob = CombatRig.Mob<GoblinWrrCtrl>(3f);
        var cool = CombatRig.Main.skillbuttons[0].transform.parent.Find("Cool").GetComponent<SkillCooltime>();
        p.info.nMP = p.Skills[0].cost - 1;            // MP lacking: the player says so and nothing fires
        CombatRig.Main.CoolDown(0);
        Assert.True(CombatRig.Main.PlayerDialog.activeSelf);
        Assert.Equal(p.Skills[0].cost - 1, (int)p.info.nMP);
        Assert.Equal((int)SkillCooltime.STATE.RUN, cool.nState);
        p.info.nMP = 10;
        CombatRig.Main.CoolDown(0);
        CombatRig.Main.CoolDown(0);                   // still cooling down: refused
        Assert.Equal(10 - p.Skills[0].cost, (int)p.info.nMP);
        p.info.bSkillLock = true;                     // the skill lock trap
        CombatRig.Wait(p.Skills[0].fCoolTime + 0.1f);
        Assert.Equal((int)SkillCooltime.STATE.RUN, cool.nState);
        CombatRig.Main.CoolDown(0);
        Assert.Equal(10 - p.Skills[0].cost, (int)p.info.nMP);
        // MP comes back one every fMPRatio seconds
        p.info.bSkillLock = false;
        int mp = p.info.nMP;
        CombatRig.Wait(p.info.fMPRatio + 0.1f);
        Assert.Equal(mp + 1, (int)p.info.nMP);
    }

    [Fact]
    public void C3_MonsterAI()
    {
        var p = CombatRig.Start();
        var mob = CombatRig.Mob<GoblinWrrCtrl>(3f, 0f, Stage1Goblin);   // from stage 1's data, as StageBuilder sets it up
        Assert.Equal(10f, (float)mob.info.fHP);
        Assert.False((bool)mob.info.bDetected);
        float hp = p.info.fHP;
        CombatRig.Wait(1.5f);
        Assert.True((bool)mob.info.bDetected);       // within 2 units
        Assert.Equal(2, (int)mob.info.nState);
        Assert.True(mob.transform.position.x < 2f);   // chasing
        CombatRig.Wait(1.5f);
        Assert.Equal(hp - 1f, (float)p.info.fHP);     // the blade reached the player
    }

    // Monsters that roll Fire or RunAway each frame while they see the player: a started pattern runs to its end, so a
    // flee ends and shots come at the pattern's pace, not every few frames.
    [Fact]
    public void MonsterPatternsFinishWhileDetected()
    {
        foreach (var type in new[] { "GoblinMgc", "GoblinMgc2", "OrcArc", "OrcMgc", "MermanMgc", "SkeletonArc", "TrollMgc", "Harpy", "Ogre", "Beholder", "FireSpirit2", "LizardSpr" })
        {
            var p = CombatRig.Start();
            p.info.fMaxHP = p.info.fHP = 100000f;
            UnityEngine.Random.InitState(1);           // the rolls between Fire and RunAway
            var mob = CombatRig.Spawn(Resources.Load<GameObject>("Prefabs/Monsters/" + type), new Vector2(1.5f, 0f), null);
            int attacks = 0, prev = mob.info.nState, fleesEnded = 0;
            bool fled = false;
            for (float t = 0f; t < 10f; t += 0.05f)
            {
                mob.info.bDetected = true;
                CombatRig.Wait(0.05f);
                if (mob.info.nState == 2 && prev != 2) attacks++;
                if (fled && !mob.info.bRunAway) fleesEnded++;
                prev = mob.info.nState;
                fled = mob.info.bRunAway;
            }
            Assert.True(fleesEnded >= 1, type + " stays in its flee");
            Assert.InRange(attacks, 1, 12);
        }
    }

    // The berserker's hook hits only in its short window: a missed throw leaves no live hook behind.
    [Fact]
    public void BerserkerHookHitsOnlyInItsWindow()
    {
        var p = CombatRig.Start();
        p.transform.position = new Vector3(-4f, 0f, 0f);
        var mob = CombatRig.Mob<BerserkerZombieCtrl>(2f, 0f);
        for (int i = 0; i < 150 && mob.info.nState != 2; i++)      // 2: the hook's window
        {
            mob.info.bDetected = true;
            CombatRig.Wait(1f / 30f);
        }
        Assert.Equal(2, (int)mob.info.nState);
        mob.info.bDetected = false;
        CombatRig.Wait(0.1f);
        float hp = p.info.fHP;
        p.transform.position = mob.transform.Find("Weapon").position;
        CombatRig.Wait(0.1f);
        Assert.Equal(hp, (float)p.info.fHP);
    }

    // The rock spirit rebuilds one ring after a launch: every stone in play circles it.
    [Fact]
    public void RockSpiritRebuildsItsRing()
    {
        var p = CombatRig.Start();
        p.info.fMaxHP = p.info.fHP = 100000f;
        var mob = CombatRig.Mob<RockSpiritCtrl>(4f, 0f);
        CombatRig.Wait(3f);
        mob.info.nState = 4;                           // a hit launches the ring
        CombatRig.Wait(12f);
        var stones = Enumerable.Range(0, mob.Bullets.Count).Select(i => mob.Bullets.Get(i)).Where(b => b.activeSelf).ToList();
        Assert.Equal(8, stones.Count);
        Assert.All(stones, b => Assert.InRange(Vector2.Distance(b.transform.position, mob.transform.position), 0.5f, 1.5f));
    }

    // The skeleton warrior's three skull orbs end at the arena's walls, so it keeps throwing.
    [Fact]
    public void SkullOrbsEndAtTheWalls()
    {
        var p = CombatRig.Start();
        p.info.fMaxHP = p.info.fHP = 100000f;
        p.transform.position = new Vector3(6f, 7f, 0f);
        var mob = CombatRig.Mob<SkeletonWrrCtrl>(6f, 4f);
        CombatRig.Wait(20f);
        Assert.True(mob.orvs.GetUsingCount() < mob.orvs.Count);
    }

    [Fact]
    public void C4_Bosses()
    {
        var p = CombatRig.Start();
        var data = Resources.Load<GameObject>("Prefabs/instage/StageMonsterData/stage_in_mob_10").GetComponent<StageData>().liWaves[5].liDataInWave[0];
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // a comma locale reads the data's "2.5" as 2.5
        GoblinRoadCtrl boss;
        try { boss = CombatRig.Mob<GoblinRoadCtrl>(0f, 4f, data); }   // stage 10's boss with its shipped sequence
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        Assert.Equal(20f, (float)boss.info.fHP);
        var seq = boss.info.liSeq.Single();
        Assert.Equal(new float[] { 2.5f, 2f }, seq.Select(kv => (float)kv.Value));
        var other = CombatRig.Mob<GoblinRoadCtrl>(0f, -4f, new MonsterBase.InfoFromEditor { liSeq = { "(순간이동:1)," } });
        Assert.Equal("NonePattern", other.info.liSeq.Single()[0].Key.Method.Name); // a name the boss does not know keeps its slot
        other.gameObject.SetActive(false);
        CombatRig.Wait(0.2f);
        Assert.Equal(2, (int)boss.info.nState);       // the fan attack winds up
        CombatRig.Wait(1.5f);
        Assert.True(Active(boss.Bullets) + Active(boss.b2) > 0);
        // bosses ignore ailments
        boss.SA_Freeze(1);
        var sa = boss.GetStatusAilments();
        Assert.Equal(0, (int)sa.infoFreeze.nState);
    }

    // Every monster class of the shipped stages 1-100 (waves 0-4, or the boss wave), with the data of the first wave
    // entry that names it, spawned beside the player as StageBuilder spawns it: no exception while its patterns run,
    // and its attacks reach the player.
    static System.Collections.Generic.List<(string type, MonsterBase.InfoFromEditor data, Vector2 pos)> Shipped(bool bosses)
    {
        var list = new System.Collections.Generic.List<(string, MonsterBase.InfoFromEditor, Vector2)>();
        for (int stage = 1; stage <= 100; stage++)
        {
            var mob = Resources.Load<GameObject>("Prefabs/instage/StageMonsterData/stage_in_mob_" + stage);
            if (mob == null) continue;
            var waves = mob.GetComponent<StageData>().liWaves;
            for (int w = bosses ? 5 : 0; w < (bosses ? 6 : 5); w++)
                for (int i = 0; waves[w] != null && i < waves[w].liTypes.Count; i++)
                    if (!list.Any(e => e.Item1 == waves[w].liTypes[i])) list.Add((waves[w].liTypes[i], waves[w].liDataInWave[i], waves[w].liPosInWave[i]));
        }
        return list;
    }

    static void Fights(bool bosses, System.Action<MonsterBase> check)
    {
        var log = new System.IO.StringWriter();
        var console = System.Console.Out;
        var prefabs = CombatRig.StageMonsters();
        try
        {
            System.Console.SetOut(log);
            foreach (var (type, data, pos) in Shipped(bosses))
            {
                var p = CombatRig.Start();
                p.info.fMaxHP = p.info.fHP = 100000f;
                var mob = CombatRig.Spawn(prefabs[type], pos, data);
                float t = 0f;
                for (; t < 25f && (p.info.fHP >= 100000f || t < 8f); t += 0.5f) CombatRig.Wait(0.5f);
                Assert.True(p.info.fHP < 100000f, type + " never hit the player");
                check(mob);
                string text = log.ToString();
                Assert.True(!text.Contains("[exception]"), type + ": " + text.Substring(System.Math.Max(0, text.IndexOf("[exception]"))));
            }
        }
        finally { System.Console.SetOut(console); }
    }

    [Fact]
    public void C3_EveryMonsterOfTheStages()
    {
        Fights(false, mob => Assert.False(mob.info.bBoss));
    }

    [Fact]
    public void C4_EveryBossRunsItsData()
    {
        Fights(true, boss =>
        {
            Assert.True(boss.info.bBoss);
            Assert.NotEmpty(boss.info.liSeq);        // its sequence comes from the stage data, each name one it knows
            Assert.DoesNotContain(boss.info.liSeq.SelectMany(s => s), kv => kv.Key.Method.Name == "NonePattern");
        });
    }

    [Fact]
    public void C5_DeathAndCoins()
    {
        var p = CombatRig.Start(wantKill: 2);
        var mob = CombatRig.Mob<GoblinWrrCtrl>(3f, 0f, Stage1Goblin);
        mob.transform.Find("HitPoint").GetComponent<HitPoint>().ProcessHit(p.gameObject, 999f, null);
        Assert.Equal(0f, (float)mob.info.fHP);
        CombatRig.Wait(0.1f);
        Assert.False(mob.gameObject.activeSelf);
        Assert.Equal(1, (int)p.info.nCurrentKillCount);
        Assert.Equal((int)(5 * p.info.fGoldRatio), AppData.nGoldInStage);
        Assert.Equal(1, Active(CombatRig.Main.Coins));  // the coin bounces where it died
        CombatRig.Wait(1f);
        Assert.Equal(0, Active(CombatRig.Main.Coins));
    }

    [Fact]
    public void C7_Pets()
    {
        var p = CombatRig.Start();
        var mob = CombatRig.Mob<GoblinWrrCtrl>(4f);
        mob.info.fHP = 1000f;
        mob.info.fDefaultModeSpeed = mob.info.fRunSpeed = 0f;              // it stays where it is
        AppData.GetPetInfo("FireDragonLv1Pet").nAddCooldownStep = 10;   // the fireball every 5 s
        AppData.nPet = 2000;
        PetBase.CreatePet();
        var pet = Object.FindObjectsOfType<FireDragonLv1PetCtrl>().Single(x => x.gameObject.activeInHierarchy);
        CombatRig.Wait(1f);
        Assert.Equal(1f, Vector2.Distance(pet.transform.position, p.transform.position), 3); // orbits at 1 unit
        Assert.True(mob.info.fHP < 1000f);                                 // its shot hit
        float hp = mob.info.fHP;
        CombatRig.Wait(4.5f);
        Assert.True(hp - mob.info.fHP >= p.info.fAtt * AppData.GetPetSkillRatio("FireDragonLv1Pet") - 0.001f);

        AppData.GetPetInfo("IceSpiritLv1Pet").nAddCooldownStep = 10;   // the shield every 7 s
        AppData.nPet = 2003;
        PetBase.CreatePet();
        CombatRig.Wait(0.1f);
        Assert.False(pet);
        var ice = Object.FindObjectsOfType<IceSpiritLv1PetCtrl>().Single(x => x.gameObject.activeInHierarchy);
        CombatRig.Wait(7f);
        Assert.True(ice.Shield.activeSelf);
        var bullet = CombatRig.Build("{ 'name': 'B', 'tag': 'EnemyBullet', 'components': [ { 'type': 'CircleCollider2D', 'fields': { 'radius': 0.1, 'isTrigger': true } } ] }");
        bullet.transform.position = ice.Shield.transform.position;
        CombatRig.Wait(0.1f);
        Assert.False(ice.Shield.activeSelf);                                // one hit breaks the level 1 shield

        AppData.nPet = 2009;
        PetBase.CreatePet();
        CombatRig.Wait(0.1f);
        var pig = Object.FindObjectsOfType<GoldPigLv1PetCtrl>().Single(x => x.gameObject.activeInHierarchy);
        var shots = Enumerable.Range(0, pig.Bullets.Count).Select(pig.Bullets.Get).Where(b => b.activeSelf).Select(b => b.GetComponent<LinearMovable>().velocity).ToList();
        Assert.Equal(3, shots.Count);                                        // three shots, 15 degrees apart
        Assert.Equal(30f, Vector2.Angle(shots[0], shots[2]), 2);
    }
}

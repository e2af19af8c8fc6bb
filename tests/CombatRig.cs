// Builds a fight as a stage would: the logo scene's managers, a "MainScene" holding MainSceneCtrl (its Start off: no
// stage builder), the player from Prefabs/Player (AppData.CreatePlayer) and monsters from Prefabs/Monsters, each set up by the game's own
// Init. The HUD is built here in the layout their classes read.
using System.Linq;
using UnityEngine;

public static class CombatRig
{
    public static GameRun Run;
    public static MainSceneCtrl Main;
    public static PlayerCtrl Player;

    // A fresh engine in the stage mode, with a player at the origin facing right.
    public static PlayerCtrl Start(int wantKill = 10, params string[] skills)
    {
        Run = new GameRun().Start();
        Object.Destroy(GameObject.Find("LogoScene"));
        Run.Do("wait 0.04");
        AppData.eMainMode = AppData.MAIN_MODE.Main_StageMode;
        AppData.nGoldInStage = 0;
        AppData.nComboInStage = -1;
        AppData.prevHitTime = System.DateTime.MinValue;
        AppData.nCurrentSkillPreset = 0;
        skills = skills.Concat(Enumerable.Repeat("", 6)).ToArray();   // the slots 1-6, each skill learnt (step 1)
        AppData.strSkillSlot1 = skills[0]; AppData.strSkillSlot2 = skills[1]; AppData.strSkillSlot3 = skills[2];
        AppData.strSkillSlot4 = skills[3]; AppData.strSkillSlot5 = skills[4]; AppData.strSkillSlot6 = skills[5];
        foreach (string s in skills) if (s != "") AppData.SetSkillState(s, 1);
        Main = Build(MainJson).GetComponent<MainSceneCtrl>();
        string walls = System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Scenes", "main.walls.json"));
        foreach (var w in PrefabLoader.BuildScene(walls)) PrefabLoader.Spawn(w);   // the stage's bounds, from the host's scene table
        Main.nWantKillCount = wantKill;
        Main.Coins.Init(3, Resources.Load<GameObject>("Prefabs/Coin"));
        GameObject go = AppData.CreatePlayer("cloth", false);
        Main.Player = go;
        Player = go.GetComponent<PlayerCtrl>();
        Player.Init();
        Player.info.vMoveDir = Vector2.right;
        return Player;
    }

    // A monster as StageBuilder spawns it from Prefabs/Monsters: out of play (-1), its stage data if given, then its Init.
    public static T Mob<T>(float x, float y = 0f, MonsterBase.InfoFromEditor data = null) where T : MonsterBase
    {
        return (T)Spawn(Resources.Load<GameObject>("Prefabs/Monsters/" + typeof(T).Name.Replace("Ctrl", "")), new Vector2(x, y), data);
    }

    public static MonsterBase Spawn(GameObject prefab, Vector2 pos, MonsterBase.InfoFromEditor data)
    {
        GameObject go = Object.Instantiate(prefab);
        go.transform.position = pos;
        MonsterBase mob = go.GetComponent<MonsterBase>();
        mob.info.nState = -1;
        mob.vInitPos = go.transform.position;
        if (data != null) { data.bDirty = true; mob.LoadData = data; }
        mob.GetType().GetMethod("Init").Invoke(mob, null);   // by reflection on the type, as StageBuilder calls it
        return mob;
    }

    // The monster prefabs of the stage scene (StageBuilder.liOris in the host's scene table), by their class name.
    public static System.Collections.Generic.Dictionary<string, GameObject> StageMonsters()
    {
        string scene = System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Scenes", "main.json"));
        var found = System.Text.RegularExpressions.Regex.Matches(scene.Substring(scene.IndexOf("\"liOris\"")).Split(']')[0], "res:([^\"]+)");
        return found.Select(m => Resources.Load<GameObject>(m.Groups[1].Value)).ToDictionary(o => o.GetComponent<MonsterBase>().GetType().Name);
    }

    public static GameObject Build(string json) => PrefabLoader.Build(json.Replace('\'', '"'), true);

    public static void Wait(float s) => Run.Do("wait " + s.ToString(System.Globalization.CultureInfo.InvariantCulture));


    // The HUD parts that the fight reaches: skill buttons with their "Cool" overlays, the player's speech bubble, the minimap.
    static readonly string MainJson =
        "{ 'name': 'MainScene', 'components': [ { 'type': 'MainSceneCtrl', 'enabled': false, 'fields': { 'minimap_s': '#Minimap'," +
        " 'skillbuttons': [" + string.Join(",", Enumerable.Range(0, 4).Select(i => "'#S" + i + "/B:Button'")) + "], 'PlayerDialog': '#UI/Dialog'," +
        " 'imgHit': '#UI/Hit:Image', 'Debuff': '#UI/Debuff', 'sprDeBuffIcon': ['res:a', 'res:a', 'res:a', 'res:a', 'res:a', 'res:a'] } } ], 'children': [ { 'name': 'Minimap' }," +
        " { 'name': 'UI', 'components': [ { 'type': 'RectTransform' } ], 'children': [ { 'name': 'Hit', 'components': [ { 'type': 'Image' }, { 'type': 'UITweenColor', 'enabled': false } ] }," +
        " { 'name': 'Debuff', 'children': [ { 'name': 'I', 'components': [ { 'type': 'Image' } ] }, { 'name': 'T', 'components': [ { 'type': 'Text' } ] } ] }," +
        " { 'name': 'Dialog', 'components': [ { 'type': 'RectTransform' }, { 'type': 'CanvasGroup' } ], 'children': [ { 'name': 'T', 'components': [ { 'type': 'Text' } ] } ] } ] }," +
        string.Join(",", Enumerable.Range(0, 4).Select(i => " { 'name': 'S" + i + "', 'children': [ { 'name': 'B', 'components': [ { 'type': 'Button' } ] }," +
        " { 'name': 'Cool', 'components': [ { 'type': 'SkillCooltime', 'fields': { 'imgCool': '#S" + i + "/Cool/I:Image', 'txtCool': '#S" + i + "/Cool/T:Text' } } ]," +
        " 'children': [ { 'name': 'I', 'components': [ { 'type': 'Image' } ] }, { 'name': 'T', 'components': [ { 'type': 'Text' } ] } ] } ] }")) + " ] }";
}

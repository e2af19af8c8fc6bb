/*
 * Builds and runs one stage. Init loads three per-stage prefabs from Resources, copies their wave
 * data into six slots, fills the wall pools, places stage objects linked to walls by UUID, and
 * picks the cinematic and background for the stage's group of ten. Wave chains through the slots:
 * it waits each slot's timer while ProcSecond plays a countdown, then spawns that slot's monsters
 * one per frame. On a boss stage the last slot goes to WaveBoss for the warning, boss music, HP
 * bars and cinematic. Start must run before Init, because Init and WaveBoss both use the object
 * Start finds.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Stone = StoneBaseCtrl;
using StageObjs = StageObjBaseCtrl;

public class StageBuilder : MonoBehaviour
{
	/// <summary>
	/// Holds one wave slot. liPos, liDatas and liTypes are read as parallel lists, where index i in
	/// each describes the same monster, so the last two need at least as many entries as liPos.
	/// fTimer is the delay before the slot spawns, and bStart marks the slot whose timer bar is
	/// running.
	/// </summary>
	[Serializable]
	public class WaveInfo
	{
		public bool bStart;
		public float fTimer;

		public List<Vector2> liPos = new List<Vector2>();
		public List<MonsterBase.InfoFromEditor> liDatas = new List<MonsterBase.InfoFromEditor>();
		public List<string> liTypes = new List<string>();
	}

    public int nCurrentStageNum = 0;
	public List<GameObject> liOris = new List<GameObject>();
    public List<GameObject> liWallOris = new List<GameObject>();
    public List<GameObject> liStageObjOris = new List<GameObject>();
	/// <summary>
	/// Six slots, matching nMaxWaveCount, with slot 5 treated as the boss wave when it has data.
	/// Init writes into slots by StageData.liWaves index, so that list must not have more than six
	/// entries.
	/// </summary>
	public WaveInfo[] waves = new WaveInfo[] { new WaveInfo(), new WaveInfo(), new WaveInfo(), new WaveInfo(), new WaveInfo(), new WaveInfo() };
	public Image[] imgTimer;
	public Image[] imgTri;
	public GameObject[] BossHP;
	public Sprite[] sprStageBG;
	public SpriteRenderer[] StageBG;

	private int nMaxWaveCount = 6;
	/// <summary>
	/// Seconds the boss warning is shown. WaveBoss starts the warning this long before the boss
	/// slot's timer ends.
	/// </summary>
	private float warrdt = 3f;
	public GameObject[] Warrings;
	public Sprite[] sprWarringSec;
	public Sprite[] sprWarringWave;
	public GameObject Second;

	/// <summary>
	/// Monster prefabs from liOris that this stage needs, one per type name; Wave and WaveBoss
	/// clone from these.
	/// </summary>
	private List<GameObject> liUsingType = new List<GameObject>();
	public ObjectPool Woods = new ObjectPool();
	public ObjectPool Stones = new ObjectPool();
	public ObjectPool Irons = new ObjectPool();
	public ObjectPool Invisiables = new ObjectPool();
	public ObjectPool Normals = new ObjectPool();
	public ObjectPool DontAreas = new ObjectPool();
	private GameObject main;
	private GameObject stage_in_obj;
	private GameObject step_in_statics;
	private GameObject stage_in_mob;

	private List<List<GameObject>> liUsingMonster = new List<List<GameObject>>();
	public Text txtCurWave;

	public GameObject[] CinematicObjects;
	public BossCinematic CurrentCinematic;
	public GameObject StartFont;
	/// <summary>
	/// Number of slots that have spawn positions, used as the denominator of the wave label.
	/// </summary>
	private int nMaxRealWaveCount;
	private bool bBossStage;

	/// <summary>
	/// Warnings are moved to the UIs sorting layer so they draw with the UI. They and the countdown
	/// display stay hidden until WaveBoss or ProcSecond shows them.
	/// </summary>
	private void Start()
	{
		this.main = GameObject.Find("MainScene");
		this.Warrings[0].GetComponent<Renderer>().sortingLayerName = "UIs";
		this.Warrings[1].GetComponent<Renderer>().sortingLayerName = "UIs";
		this.Warrings[0].SetActive(false);
		this.Warrings[1].SetActive(false);
		this.Second.SetActive(false);
	}

	/// <summary>
	/// Does nothing when any of the three per-stage prefabs is missing, so in that case no wave
	/// starts.
	/// </summary>
	public void Init(int _stagenum)
	{
		int nstage = _stagenum;
		this.nCurrentStageNum = _stagenum;

		this.stage_in_mob = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageMonsterData/stage_in_mob_{0}", nstage));
        this.stage_in_obj = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageObjs/stage_in_obj_{0}", nstage));
        this.step_in_statics = Resources.Load<GameObject>(string.Format("Prefabs/instage/StageSteps/step_in_statics_{0}", nstage));


		if (this.stage_in_mob && this.stage_in_obj && this.step_in_statics)
        {
            StageData data = stage_in_mob.GetComponent<StageData>();

			// The stage is a boss stage only when StageData has a sixth wave with entries. A
			// liWaves list with fewer than six items throws here.
			bool bHaveBoss = (data.liWaves[nMaxWaveCount - 1] != null && data.liWaves[nMaxWaveCount - 1].liDataInWave.Count > 0) ? true : false;
            this.bBossStage = bHaveBoss;

            for (int i = 0; i < data.liWaves.Count; i++)
            {
                StageData.WaveData _wave = data.liWaves[i];
                if (_wave != null)
                {
                    waves[i].bStart = false;
                    // These assign the StageData lists themselves, so the slots share them with
                    // the loaded prefab rather than holding copies.
                    waves[i].liPos = _wave.liPosInWave;
                    waves[i].liDatas = _wave.liDataInWave;
                    waves[i].liTypes = _wave.liTypes;
                    waves[i].fTimer = _wave.fThum;
                    // Only slots with positions count as real waves; for example, positions in
                    // slots 0, 1, 2 and 5 give nMaxRealWaveCount 4, and Wave(0) shows 1/4.
                    if (waves[i].liPos.Count > 0)
                    {
                        this.nMaxRealWaveCount++;
                        this.liUsingMonster.Add(null);
                    }
                }
            }

            // With no explicit type list, every type name used in any wave is gathered instead.
            // Each new name adds the liOris prefab whose MonsterBase component's runtime type
            // name, namespace-qualified by ToString, equals it.
            if (data.liUsingType.Count <= 0)
			{
				for (int i = 0; i < data.liWaves.Count; i++)
				{
					for (int j = 0; j < data.liWaves[i].liDataInWave.Count; j++)
					{
						if (liUsingType.Find((type) => type.GetComponent<MonsterBase>().GetType().ToString().Equals(data.liWaves[i].liTypes[j])) == null)
						{
							liUsingType.Add(liOris.Find((ori) => ori.GetComponent<MonsterBase>().GetType().ToString().Equals(data.liWaves[i].liTypes[j])));
						}
					}
				}
			}
			else
			{		
				// With an explicit list, each name not already present adds its matching prefab
				// once.
				for (int i = 0; i < data.liUsingType.Count; i++)
				{
					bool bAdd = true;
					if (liUsingType != null && liUsingType.Count > 0)
					{
						bAdd = liUsingType.Find((type) => type.GetComponent<MonsterBase>().GetType().ToString().Equals(data.liUsingType[i])) == null;
					}

					if (bAdd)
					{
						string _type = data.liUsingType[i];
						liUsingType.Add(liOris.Find((ori) => ori.GetComponent<MonsterBase>().GetType().ToString().Equals(_type)));
					}
				}
			}

			// Counts monsters in slots 0 to 4, plus slot 5 on a boss stage; for example, slot
			// counts 3, 4, 0, 0, 0 and one boss give 8. The same total sizes the coin pool and
			// becomes the kill target.
			int nAllWaveMonsterCount = 0;
			for (int i = 0; i < waves.Length - 1; i++)
			{
				nAllWaveMonsterCount += waves[i].liPos.Count;
			}
			if (bHaveBoss)
			{
                nAllWaveMonsterCount += waves[nMaxWaveCount - 1].liPos.Count;
            }
			main.GetComponent<MainSceneCtrl>().Coins.Init(nAllWaveMonsterCount, Resources.Load<GameObject>("Prefabs/Coin"), null);

			// One pool per wall kind, sized from the stage's static counts. liWallOris must be
			// ordered wood, stone, iron, invisible, normal and no-go area to match the pools.
			StaticsData sdata = step_in_statics.GetComponent<StaticsData>();
			Woods.Init(sdata.nWoods, liWallOris[0], null);
			Stones.Init(sdata.nStones, liWallOris[1], null);
			Irons.Init(sdata.nIrons, liWallOris[2], null);
			Invisiables.Init(sdata.nInvisialbes, liWallOris[3], null);
			Normals.Init(sdata.nNormals, liWallOris[4], null);
			DontAreas.Init(sdata.nDontAreas, liWallOris[5], null);

			for (int i = 0; i < sdata.liWalls.Count; i++)
			{
				StaticsData.WallData _data = sdata.liWalls[i];
				GameObject obj = null;
				// Each wall is taken from the pool of its kind and is given that pool. A type name
				// not listed here leaves obj null, and the wall is skipped.
				switch (_data.strType)
				{
					case "WoodWallCtrl":
						{
							obj = Woods.Alloc();
							obj.GetComponent<Stone>().Pool = Woods;
						}
						break;
					case "StoneWallCtrl":
						{
							obj = Stones.Alloc();
							obj.GetComponent<Stone>().Pool = Stones;
						}
						break;
					case "IronWallCtrl":
						{
							obj = Irons.Alloc();
							obj.GetComponent<Stone>().Pool = Irons;
						}
						break;
					case "InvisiableWallCtrl":
						{
							obj = Invisiables.Alloc();
							obj.GetComponent<Stone>().Pool = Invisiables;
						}
						break;
					case "NormalWallCtrl":
						{
							obj = Normals.Alloc();
							obj.GetComponent<Stone>().Pool = Normals;
						}
						break;
					case "DontGroundCtrl":
						{
							obj = DontAreas.Alloc();
							obj.GetComponent<Stone>().Pool = DontAreas;
						}
						break;
				}
				if (obj)
				{
					// The UUID set here is what stage objects match against when they are
					// connected below.
					obj.GetComponent<Stone>().strUUID = _data.strUUID;
					obj.GetComponent<Stone>().nSpr = _data.nSpr;
					obj.transform.position = _data.vPos;
					obj.transform.localScale = _data.vScale;
				}
			}

			//some obj
			StageObjsData sodata = stage_in_obj.GetComponent<StageObjsData>();
			// Collects a template from liStageObjOris for each object type name, matched by
			// runtime type name in the same way as the monster types.
			List<GameObject> liUsingObjs = new List<GameObject>();
			for (int i = 0; i < sodata.liObjs.Count; i++)
			{
				StageObjsData.StageObjData obj_data = sodata.liObjs[i];

				bool bAdd = true;
				if (liUsingObjs != null && liUsingObjs.Count > 1)
				{
					bAdd = (liUsingObjs.Find((obj) => obj.GetComponent<StageObjs>().GetType().ToString().Equals(obj_data.strType)) == null);
				}
				if (bAdd)
				{
					liUsingObjs.Add(liStageObjOris.Find((ori) => ori.GetComponent<StageObjs>().GetType().ToString().Equals(obj_data.strType)));
				}
			}

			for (int i = 0; i < sodata.liObjs.Count; i++)
			{
				StageObjsData.StageObjData obj_data = sodata.liObjs[i];
				// Every object entry gets its own clone of its type's template, turned fDeg
				// degrees about the z axis.
				GameObject _obj = Instantiate(liUsingObjs.Find((so) => so.GetComponent<StageObjs>().GetType().ToString().Equals(obj_data.strType)));
				_obj.GetComponent<StageObjs>().strUUID = sodata.liObjs[i].strUUID;
				_obj.transform.rotation = Quaternion.Euler(0f, 0f, obj_data.fDeg);
				_obj.transform.position = obj_data.vPos;

				//conntect 
				switch (obj_data.strConnectedType)
				{
					// Links the object to the first wall in the named pool whose UUID equals
					// strConnectedUUID, scanning the pool by index. No match, or a type not
					// listed, leaves ConnectObj unset.
					case "WoodWallCtrl":
						{
							for (int a = 0; a < Woods.Count; a++)
							{
								if (Woods.Get(a).GetComponent<Stone>().strUUID.Equals(obj_data.strConnectedUUID))
								{
									_obj.GetComponent<StageObjs>().ConnectObj = Woods.Get(a);
									break;
								}
							}
						}
						break;
					case "StoneWallCtrl":
						{
							for (int a = 0; a < Stones.Count; a++)
							{
								if (Stones.Get(a).GetComponent<Stone>().strUUID.Equals(obj_data.strConnectedUUID))
								{
									_obj.GetComponent<StageObjs>().ConnectObj = Stones.Get(a);
									break;
								}
							}
						}
						break;
					case "IronWallCtrl":
						{
							for (int a = 0; a < Irons.Count; a++)
							{
								if (Irons.Get(a).GetComponent<Stone>().strUUID.Equals(obj_data.strConnectedUUID))
								{
									_obj.GetComponent<StageObjs>().ConnectObj = Irons.Get(a);
									break;
								}
							}
						}
						break;
					case "InvisiableWallCtrl":
						{
							for (int a = 0; a < Invisiables.Count; a++)
							{
								if (Invisiables.Get(a).GetComponent<Stone>().strUUID.Equals(obj_data.strConnectedUUID))
								{
									_obj.GetComponent<StageObjs>().ConnectObj = Invisiables.Get(a);
									break;
								}
							}
						}
						break;
					case "NormalWallCtrl":
						{
							for (int a = 0; a < Normals.Count; a++)
							{
								if (Normals.Get(a).GetComponent<Stone>().strUUID.Equals(obj_data.strConnectedUUID))
								{
									_obj.GetComponent<StageObjs>().ConnectObj = Normals.Get(a);
									break;
								}
							}
						}
						break;
					case "DontGroundCtrl":
						{
							for (int a = 0; a < DontAreas.Count; a++)
							{
								if (DontAreas.Get(a).GetComponent<Stone>().strUUID.Equals(obj_data.strConnectedUUID))
								{
									_obj.GetComponent<StageObjs>().ConnectObj = DontAreas.Get(a);
									break;
								}
							}
						}
						break;
				}
			}

			main.GetComponent<MainSceneCtrl>().nWantKillCount = nAllWaveMonsterCount;

			GameObject boss = null;
			// Stages come in groups of ten that share one cinematic: stage 7 and stage 10 both
			// give index 0, and stage 11 gives index 1.
			if ((this.nCurrentStageNum % 10) == 0)
            {
				boss = Instantiate(CinematicObjects[(nCurrentStageNum / 10) - 1]);
			}
            else
            {
				boss = Instantiate(CinematicObjects[(nCurrentStageNum / 10)]);
			}
			CurrentCinematic = boss.GetComponent<BossCinematic>();

			for (int a = 0; a < StageBG.Length; a++)
			{
				// (nstage - 1) / 10 groups stages the same way as the cinematic: stages 1 to 10
				// use sprite 0 and stages 11 to 20 use sprite 1.
				StageBG[a].sprite = sprStageBG[(nstage - 1) / 10];
			}

			for(int i=0; i<imgTimer.Length; i++)
			{
				imgTimer[i].gameObject.SetActive(false);
			}
			BossHP[0].SetActive(false);
			BossHP[1].SetActive(false);
			// The wave chain, timer bars and arrows start only when slot 0 has monster data.
			// Otherwise the stage is laid out but nothing spawns.
			if(waves[0].liDatas.Count > 0)
			{
				imgTimer[0].gameObject.SetActive(true);
				waves[0].bStart = true;
				StartCoroutine(Wave(0));
				StartCoroutine(WaveTimer());
				StartCoroutine(Tris());
			}
		}
	}

	/// <summary>
	/// Plays the countdown timed against slot 0's timer.
	/// </summary>
	public void CountAnim()
    {
		StartCoroutine(ProcSecond(0));
    }

	/// <summary>
	/// Runs one slot and then starts the next, so only Init's call for slot 0 is needed. A slot
	/// without positions is passed over at once, without waiting for its timer.
	/// </summary>
	private IEnumerator Wave(int _idx)
	{
		if (waves[_idx].liPos.Count > 0)
        {
			txtCurWave.text = string.Format("波次 {0}/{1}", _idx + 1, nMaxRealWaveCount);
			// ProcSecond runs alongside and begins its countdown 2.75 s before this same fTimer
			// runs out.
			var done = new WaitForSeconds(waves[_idx].fTimer);
			StartCoroutine(ProcSecond(_idx));
			yield return done;

			// Spawns one monster per frame, so a wave of eight takes eight frames to appear.
			for (int i = 0; i < waves[_idx].liPos.Count; i++)
			{
				GameObject _target = liUsingType.Find((o) => o.GetComponent<MonsterBase>().GetType().ToString().Equals(waves[_idx].liTypes[i]));

				// The template is activated first so that its clone starts active.
				if(!_target.activeInHierarchy)
				{
					_target.SetActive(true);
				}
				GameObject tObj = Instantiate(_target);

				// The component is looked up by the exact type named in liTypes. Its public Init
				// is invoked by reflection only after the position, state and data are set.
				Type _type = Type.GetType(waves[_idx].liTypes[i]);
				tObj.transform.position = waves[_idx].liPos[i];
				tObj.GetComponent<MonsterBase>().info.nState = -1;
				tObj.GetComponent<MonsterBase>().LoadData = JsonUtility.FromJson<MonsterBase.InfoFromEditor>(JsonUtility.ToJson(waves[_idx].liDatas[i]));
                float myHp = tObj.GetComponent<MonsterBase>().LoadData.fMaxHP;
                int energy = tObj.GetComponent<MonsterBase>().LoadData.nHaveCoin;
                // Reads the stage number from AppData, not from this builder's field. For stages 1
                // to 10, HP is halved and then multiplied by 1.5, so 100 becomes 75; later stages
                // get 150. Coins are scaled by 0.8 and truncated, so 7 becomes 5.
                if (AppData.nCurrentStageNum <= 10)
                {
                    myHp *= 0.5f;
                }
                tObj.GetComponent<MonsterBase>().LoadData.nHaveCoin = (int)(energy * (0.8f));
                tObj.GetComponent<MonsterBase>().LoadData.fMaxHP = myHp * 1.5f;
				// LoadData is a copy of the entry in waves[_idx].liDatas, so these changes stay
				// out of the wave data.
				tObj.GetComponent<MonsterBase>().LoadData.bDirty = true;//怪物屬性會被調整 為必須強制調整否則無效
                tObj.GetComponent<MonsterBase>().vInitPos = waves[_idx].liPos[i];
                _type.GetMethod("Init").Invoke(tObj.GetComponent(_type), null);
				main.GetComponent<MainSceneCtrl>().Monsters.Add(tObj);
				yield return null;
			}
		}

		//isn't last one
		if (_idx < nMaxWaveCount - 1)
		{
			// Slot 5 ends the chain. For any other slot, the next slot's timer bar is shown and
			// bStart moves to it for WaveTimer. On a boss stage, slot 5 goes to WaveBoss instead
			// of Wave.
			imgTimer[_idx + 1].gameObject.SetActive(true);
			waves[_idx].bStart = false;
			waves[_idx + 1].bStart = true;
			if (bBossStage && (_idx + 1 == nMaxWaveCount - 1))
			{
				StartCoroutine(WaveBoss());
			}
			else
			{
				StartCoroutine(Wave(_idx + 1));
			}
		}

	}

	/// <summary>
	/// Plays the boss warning, switches the music and spawns the boss slot, then hands the bosses
	/// to the cinematic.
	/// </summary>
	private IEnumerator WaveBoss()
	{
		txtCurWave.text = string.Format("波次 {0}/{1}", nMaxRealWaveCount, nMaxRealWaveCount);
		var done = new WaitForSeconds(warrdt);
		// The warning starts warrdt seconds before the boss slot's timer ends: with fTimer 10, it
		// shows at 7 s and the bosses spawn at 10 s.
		var stand = new WaitForSeconds(waves[nMaxWaveCount - 1].fTimer - warrdt);
		// bBossAction is set only while the stage's saved state is below 2. Together with Normal
		// mode, it decides whether the cinematic steps below run.
		AppData.bBossAction = (AppData.GetStageState((int)AppData.nCurrentStageNum) < 2);

		yield return stand;

		Warrings[0].gameObject.SetActive(true);
		Warrings[1].gameObject.SetActive(true);

        SoundManager.Instance.Loop("sfx_stage_warning_01", true);
        SoundManager.Instance.Play("sfx_stage_warning_01");

        main.GetComponent<MainSceneCtrl>().WarringGlow(warrdt);
        // The cinematic gets SetStopAction in Normal mode with bBossAction, or whenever
        // bNoTalkAndCinematic is set; the same test gates SetActors further down.
        if ((int)AppData.eMainMode == (int)AppData.EStageMode.Normal && (bool)AppData.bBossAction)
        {
			CurrentCinematic.SetStopAction();
			if ((bool)AppData.bBossStopAction)
			{
				CurrentCinematic.FadeAction(1f);
			}
		}
        else if (CurrentCinematic.bNoTalkAndCinematic)
        {
            CurrentCinematic.SetStopAction();
            if ((bool)AppData.bBossStopAction)
            {
                CurrentCinematic.FadeAction(1f);
            }
        }
        yield return done;

        Warrings[0].gameObject.SetActive(false);
		Warrings[1].gameObject.SetActive(false);

        SoundManager.Instance.Loop("sfx_stage_warning_01", false);
        SoundManager.Instance.Stop("sfx_stage_warning_01");

        // strBGM is updated to the boss track, so the next Stop that reads strBGM targets it.
        SoundManager.Instance.Stop(main.GetComponent<MainSceneCtrl>().strBGM);
        SoundManager.Instance.Play("bgm_boss_01");
        main.GetComponent<MainSceneCtrl>().strBGM = "bgm_boss_01";

        List<GameObject> mobs = new List<GameObject>();
		// Uses the same spawn steps as Wave, but without halving for early stages: boss HP is 1.5
		// times and coins 0.8 times the editor values.
		for (int i = 0; i < waves[nMaxWaveCount - 1].liPos.Count; i++)
		{
			List<GameObject> bosses = new List<GameObject>();

			GameObject _target = liUsingType.Find((o) => o.GetComponent<MonsterBase>().GetType().ToString().Equals(waves[nMaxWaveCount - 1].liTypes[i]));
			if (!_target.activeInHierarchy)
			{
				_target.SetActive(true);
			}
			GameObject tObj = Instantiate(_target);

			Type _type = Type.GetType(waves[nMaxWaveCount - 1].liTypes[i]);
			tObj.transform.position = waves[nMaxWaveCount - 1].liPos[i];
			tObj.GetComponent<MonsterBase>().info.nState = -1;
			tObj.GetComponent<MonsterBase>().LoadData = JsonUtility.FromJson<MonsterBase.InfoFromEditor>(JsonUtility.ToJson(waves[nMaxWaveCount - 1].liDatas[i]));
			float myHp = tObj.GetComponent<MonsterBase>().LoadData.fMaxHP;
			tObj.GetComponent<MonsterBase>().LoadData.nHaveCoin = (int)(tObj.GetComponent<MonsterBase>().LoadData.nHaveCoin * (0.8f));

			tObj.GetComponent<MonsterBase>().LoadData.fMaxHP = myHp * 1.5f;
			tObj.GetComponent<MonsterBase>().LoadData.bDirty = true;//怪物屬性會被調整 為必須強制調整否則無效
			tObj.GetComponent<MonsterBase>().vInitPos = waves[nMaxWaveCount - 1].liPos[i];
			_type.GetMethod("Init").Invoke(tObj.GetComponent(_type), null);
			main.GetComponent<MainSceneCtrl>().Monsters.Add(tObj);
			bosses.Add(tObj);

            mobs.Add(tObj);
            if (tObj.GetComponentInChildren<BossTolk>() != null)
            {
                tObj.GetComponentInChildren<BossTolk>().Hide();
            }
			// Each boss gets its own HP bar with a list holding only itself. BossHP therefore
			// needs at least as many entries as the boss slot has positions.
			this.BossHP[i].GetComponent<BossHP>().Init(bosses);
			Camera.main.GetComponent<CamCtrl>().Wave(Vector2.left, 0.25f, 0.1f);
			yield return null;
        }

        if ((int)AppData.eMainMode == (int)AppData.EStageMode.Normal && AppData.bBossAction)
        {
            CurrentCinematic.SetActors(main.GetComponent<MainSceneCtrl>().Player, mobs.ToArray(), StartFont, this.BossHP, main.GetComponent<MainSceneCtrl>(), this);
            CurrentCinematic.ActionBeforeBattle();
        }
        else if (CurrentCinematic.bNoTalkAndCinematic)
        {
            CurrentCinematic.SetActors(main.GetComponent<MainSceneCtrl>().Player, mobs.ToArray(), StartFont, this.BossHP, main.GetComponent<MainSceneCtrl>(), this);
            CurrentCinematic.ActionBeforeBattle();
        }
    }

	/// <summary>
	/// Moves each slot's timer bar left as its timer runs, one frame at a time. Elapsed time is
	/// kept per slot and grows only while that slot's bStart is set.
	/// </summary>
	private IEnumerator WaveTimer()
	{
		float[] timer = new float[nMaxWaveCount];
		float x = imgTimer[0].GetComponent<RectTransform>().anchoredPosition.x;
		Vector2 size = imgTimer[0].transform.parent.GetComponent<RectTransform>().sizeDelta;
		float realtimer, realmtimer;
		int count = 0;
		// A boss stage tracks all six slots; otherwise slot 5 is left out.
		if (bBossStage)
		{
			realtimer = timer[nMaxWaveCount - 1];
			realmtimer = waves[nMaxWaveCount - 1].fTimer;
			count = nMaxWaveCount;
		}
		else
		{
			realtimer = timer[2];
			realmtimer = waves[2].fTimer;
			count = nMaxWaveCount - 1;
		}

		for(int i=0; i<imgTimer.Length; i++)
        {
			imgTimer[i].gameObject.SetActive(false);
		}
		while (realtimer < realmtimer)
		{
			for (int i = 0; i < count; i++)
			{
				if (waves[i].bStart)
				{
					timer[i] += Time.deltaTime;
				}
				else
				{
					imgTimer[i].gameObject.SetActive(false);
				}

				if (timer[i] < waves[i].fTimer)
				{
					// All bars start from imgTimer[0]'s x and slide by up to the parent width less
					// 10. With a width of 210, halfway through the timer a bar sits 100 left of
					// the start. A finished or zero-length timer hides its bar.
					float scale = (timer[i] / waves[i].fTimer);
					Vector2 pos = imgTimer[i].gameObject.GetComponent<RectTransform>().anchoredPosition;
					pos.x = x - (scale * (size.x - 10f));
					imgTimer[i].gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
				}
				else
				{
					imgTimer[i].gameObject.SetActive(false);
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Pulses the five arrow images for as long as the coroutine runs. Alpha is the sine of a phase
	/// that advances 180 degrees per second, so each cycle takes 2 s. The phases step by 45
	/// degrees, so each image from imgTri[0] to imgTri[4] peaks 0.25 s after the one before it.
	/// </summary>
	private IEnumerator Tris()
	{
		float timer = 0f;
		while (true)
		{
			float a = (timer + 180f);
			float b = (timer + 135f);
			float c = (timer + 90f);
			float d = (timer + 45f);
			float e = (timer + 00f);
			float a_opacity = Mathf.Sin(a * Mathf.Deg2Rad);
			float b_opacity = Mathf.Sin(b * Mathf.Deg2Rad);
			float c_opacity = Mathf.Sin(c * Mathf.Deg2Rad);
			float d_opacity = Mathf.Sin(d * Mathf.Deg2Rad);
			float e_opacity = Mathf.Sin(e * Mathf.Deg2Rad);

			imgTri[0].color = new Color(1f, 1f, 1f, a_opacity);
			imgTri[1].color = new Color(1f, 1f, 1f, b_opacity);
			imgTri[2].color = new Color(1f, 1f, 1f, c_opacity);
			imgTri[3].color = new Color(1f, 1f, 1f, d_opacity);
			imgTri[4].color = new Color(1f, 1f, 1f, e_opacity);

			timer += Time.deltaTime * 180f;
			yield return null;
		}
	}

	/// <summary>
	/// Shows the three sprWarringSec sprites in turn and then sprWarringWave[_idx], starting 2.75 s
	/// before slot _idx's timer ends. sprWarringWave needs an entry for each slot index that
	/// reaches this coroutine.
	/// </summary>
	private IEnumerator ProcSecond(int _idx)
	{
		float waittime = 2.75f;
		float durtime = Second.GetComponent<UITweenColor>().duration;
		var wait = new WaitForSeconds(waittime + durtime);

		var during_num = new WaitForSeconds(durtime);
		var during_str = new WaitForSeconds(durtime + 0.5f);
		// Each number is visible for the tween duration, and these gaps pad each step to 0.55 s.
		// With a 0.3 s tween, the numbers appear 0, 0.55 and 1.1 s after the countdown begins.
		var wait1s   = new WaitForSeconds(.55f - durtime);
		var waitstr  = new WaitForSeconds(.55f - (durtime + 0.5f));

		var count = new WaitForSeconds(waves[_idx].fTimer - waittime);

		yield return count;

		SoundManager.Instance.Play("sfx_stage_count_number_01");
		Second.SetActive(true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[0];
		// sizeDelta follows each sprite's rect, so every sprite shows at its own size.
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[0].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_num;
		Second.SetActive(false);
		yield return wait1s;
		SoundManager.Instance.Play("sfx_stage_count_number_01");
		Second.SetActive(true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[1];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[1].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_num;
		Second.SetActive(false);
		yield return wait1s;
		SoundManager.Instance.Play("sfx_stage_count_number_01");
		Second.SetActive(true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[2];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[2].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_num;
		Second.SetActive(false);
		yield return waitstr;


		SoundManager.Instance.Play("sfx_stage_count_text_01");
		Second.SetActive(true);
		Second.GetComponent<Image>().overrideSprite = sprWarringWave[_idx];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringWave[_idx].rect.size;
		// The text stays visible 0.5 s longer than a number. The tween duration is lengthened only
		// for it and restored afterwards, so these two changes must stay paired.
		Second.GetComponent<UITweenColor>().duration += 0.5f;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_str;
		Second.GetComponent<UITweenColor>().duration -= 0.5f;
		Second.SetActive(false);
		yield return wait;
	}

	/// <summary>
	/// Waits for the length of the animator's current state on layer 0, as read when the coroutine
	/// starts.
	/// </summary>
	private IEnumerator Action(GameObject _actor)
	{
		yield return new WaitForSeconds(_actor.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
	}

	/// <summary>
	/// Shows one countdown sprite by index without sound, restarting its tween; HideSec hides it
	/// again.
	/// </summary>
	public void ShowSec(int _idx)
    {
		Second.SetActive(true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[_idx];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[_idx].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
	}
	public void HideSec()
    {
		Second.SetActive(false);
	}
}

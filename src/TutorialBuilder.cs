/*
 * Builds a tutorial stage from prefab data and then runs its waves as chained coroutines. Init
 * loads the monster, wall and stage-object data, copies up to six waves into the waves array,
 * picks monster prototypes, sizes the coin and wall pools, places walls and links stage objects to
 * them by UUID. StartWave then launches Wave(0), which waits out each wave's timer, spawns its
 * monsters into the scene controller's list and starts the next wave, handing the last slot to
 * WaveBoss when that slot holds data. WaveTimer, Tris and ProcSecond drive the timer bars,
 * blinking triangles and countdown in parallel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialBuilder : MonoBehaviour
{
	/// <summary>
	/// Runtime copy of one wave: bStart marks a wave whose timer bar is advancing, fTimer is the
	/// wait before it spawns, and the three lists are parallel, with entry i giving the position,
	/// editor data and type name of one monster.
	/// </summary>
	[System.Serializable]
	public class WaveInfo
	{
		public bool bStart = false;
		public float fTimer = 0.0f;
		
		public List<Vector2> liPos = new List<Vector2>();
		public List<MonsterBase.InfoFromEditor> liDatas = new List<MonsterBase.InfoFromEditor>();
		public List<string> liTypes = new List<string>();
	}

	public List<GameObject> liOris = new List<GameObject>();
	public List<GameObject> liWallOris = new List<GameObject>();
	public List<GameObject> liStageObjOris = new List<GameObject>();
	
	/// <summary>
	/// Six slots, matching nMaxWaveCount; slot 5 is the boss wave when it holds data.
	/// </summary>
	public WaveInfo[] waves = new WaveInfo[] { new WaveInfo(),
												new WaveInfo(),
												new WaveInfo(),
												new WaveInfo(),
												new WaveInfo(),
												new WaveInfo() };

	/// <summary>
	/// Optional callbacks: entry i runs in Wave(i) after the wait and before spawning, and the last
	/// entry runs after the boss wave spawns; when the list is not empty, it must be long enough to
	/// index every wave reached.
	/// </summary>
	public List<System.Action> liBeforeWave = new List<System.Action>();

	private int nMaxWaveCount = 6;

	public int nCurrentStageNum;
	public Image[] imgTimer;
	public Image[] imgTri;
	public GameObject BossHP;

	public Sprite[] sprStageBG;
	public SpriteRenderer[] StageBG;

	public GameObject[] Warrings;
	/// <summary>
	/// Length in seconds of the boss warning; WaveBoss subtracts it from the boss wave timer so the
	/// warning ends when that timer does.
	/// </summary>
	float warrdt = 3f;
	public Sprite[] sprWarringSec;
	public Sprite[] sprWarringWave;
	public GameObject Second;
	

	public Text txtCurWave;

	public GameObject Cinematic;
	public BossCinematic CurrentCinematic;

	/// <summary>
	/// Number of waves with at least one position, shown as the total in the wave label.
	/// </summary>
	int nMaxRealWaveCount = 0;

	private GameObject main;
	private GameObject stage_in_obj;
	private GameObject step_in_statics;
	private GameObject stage_in_mob;

	/// <summary>
	/// One prototype per monster type in use, taken from liOris; Wave and WaveBoss clone these.
	/// </summary>
	List<GameObject> liUsingType = new List<GameObject>();

	private bool bBossStage = false;


	public ObjectPool Woods = new ObjectPool();
	public ObjectPool Stones = new ObjectPool();
	public ObjectPool Irons = new ObjectPool();
	public ObjectPool Invisiables = new ObjectPool();
	public ObjectPool Normals = new ObjectPool();
	public ObjectPool DontAreas = new ObjectPool();

	// Use this for initialization
	void Start ()
	{
		// The scene controller is looked up by name; Init and the wave coroutines read Coins,
		// Monsters and Player from it.
		main = GameObject.Find ("TutorialScene");
		
		{
			// The warning objects are drawn on the UIs sorting layer and stay hidden until
			// WaveBoss shows them.
			Warrings[0].GetComponent<Renderer> ().sortingLayerName = "UIs";
			Warrings[1].GetComponent<Renderer> ().sortingLayerName = "UIs";
			Warrings[0].SetActive(false);
			Warrings[1].SetActive(false);
			
			Second.SetActive(false);
		}
	}

	public void Init(int _stagenum)
	{
		var stagenum = _stagenum;
		// Monster and statics data always use the tutorial prefabs; only the stage-object prefab
		// follows the stage number.
		var path = string.Format("Prefabs/instage/StageMonsterData/stage_in_mob_{0}", "tutorial");
		var pathobj = string.Format("Prefabs/instage/StageObjs/stage_in_obj_{0}", stagenum);
		stage_in_mob = Resources.Load<GameObject> (path);
		stage_in_obj = Resources.Load<GameObject> (pathobj);
		
		var pathStatics = string.Format("Prefabs/instage/StageSteps/step_in_statics_{0}", "tutorial" );
		step_in_statics = Resources.Load<GameObject> (pathStatics);

		// If any of the three prefabs fails to load, Init does nothing more and the waves keep
		// their previous contents.
		if (stage_in_mob && stage_in_obj && step_in_statics)
		{
			var data = stage_in_mob.GetComponent<StageData>();

			// The boss flag is set when the sixth wave entry exists and has data, so liWaves needs
			// at least six entries.
			bBossStage = (data.liWaves[nMaxWaveCount - 1] != null && data.liWaves[nMaxWaveCount - 1].liDataInWave.Count > 0);

			// Null wave entries are skipped, so that slot keeps whatever it held before.
			for (int i = 0; i < data.liWaves.Count; ++i)
			{
				var wave = data.liWaves[i];

				if (wave != null)
				{
					waves[i].bStart = false;
					waves[i].liPos = wave.liPosInWave;
					waves[i].liDatas = wave.liDataInWave;
					waves[i].liTypes = wave.liTypes;
					waves[i].fTimer = wave.fThum;

					if (waves[i].liPos.Count > 0)
					{
						++nMaxRealWaveCount;
					}
				}
			}
			
			// With no explicit type list, prototypes are gathered from every monster in every
			// wave; a type matches when the runtime class name of its MonsterBase equals the
			// stored string, and each type is added once.
			if (data.liUsingType.Count <= 0)
			{
				for (int i = 0; i < data.liWaves.Count; ++i)
				{
					for (int j = 0; data.liWaves[i] != null && j < data.liWaves[i].liDataInWave.Count; ++j)
					{
						if (null == liUsingType.Find((type) => { return type.GetComponent<MonsterBase>().GetType().ToString().Equals(data.liWaves[i].liTypes[j]); }))
						{
							liUsingType.Add(liOris.Find((ori) => { return ori.GetComponent<MonsterBase>().GetType().ToString().Equals(data.liWaves[i].liTypes[j]); }));
						}
					}
				}
			}
			else
			{
				// Otherwise the data's own type list is used, adding each name only when no
				// prototype of that class is present yet.
				for (int i = 0; i < data.liUsingType.Count; ++i)
				{
					bool bFind = true;
					if (liUsingType != null && liUsingType.Count > 0)
					{
						bFind = null == liUsingType.Find ((type) => {
							return type.GetComponent<MonsterBase>().GetType().ToString().Equals(data.liUsingType[i]);
						});	
					}
					
					if (bFind)
					{
						var type = data.liUsingType[i];
						liUsingType.Add(liOris.Find ((ori) => {
							return ori.GetComponent<MonsterBase>().GetType().ToString().Equals(type);
						}));
					}
				}
			}

			// The coin pool holds one coin per monster position: waves 0 to 4 always count, wave 5
			// only on a boss stage. E.g. waves of 3, 4, 0, 0, 0 and a boss wave of 1 give 8.
			int maxCoin = 0;
			
			for (int i = 0; i < waves.Length - 1; ++i)
			{
				maxCoin += waves[i].liPos.Count;
			}
			
			if (bBossStage)
			{
				maxCoin += waves[nMaxWaveCount - 1].liPos.Count;
			}

			main.GetComponent<TutorialSceneCtrl> ().Coins.Init (maxCoin, Resources.Load<GameObject> ("Prefabs/Coin"), null);
		
			var _step_in_statics = step_in_statics.GetComponent<StaticsData>();

			// Each wall pool is sized by its count in the statics data; liWallOris must keep this
			// order: wood, stone, iron, invisible, normal, no-ground.
			Woods.Init (_step_in_statics.nWoods, liWallOris [0], null);
			Stones.Init (_step_in_statics.nStones, liWallOris [1], null);
			Irons.Init (_step_in_statics.nIrons, liWallOris [2], null);
			Invisiables.Init (_step_in_statics.nInvisialbes, liWallOris[3], null);
			Normals.Init (_step_in_statics.nNormals, liWallOris[4], null);
			DontAreas.Init (_step_in_statics.nDontAreas, liWallOris[5], null);
		
			for (int i = 0; i < _step_in_statics.liWalls.Count; ++i)
			{
				StaticsData.WallData wall_data = _step_in_statics.liWalls [i];
				GameObject obj = null;
			
				// The type string picks the pool and the wall keeps a reference to the pool it
				// came from; an unknown type allocates nothing and is skipped below.
				switch (wall_data.strType)
				{
					case "WoodWallCtrl":
						obj = Woods.Alloc ();
						obj.GetComponent<StoneBaseCtrl>().Pool = Woods;
						break;
				
					case "StoneWallCtrl":
						obj = Stones.Alloc ();
						obj.GetComponent<StoneBaseCtrl>().Pool = Stones;
						break;
				
					case "IronWallCtrl":
						obj = Irons.Alloc ();
						obj.GetComponent<StoneBaseCtrl>().Pool = Irons;
						break;
				
					case "InvisiableWallCtrl":
						obj = Invisiables.Alloc ();
						obj.GetComponent<StoneBaseCtrl>().Pool = Invisiables;
						break;
				
					case "NormalWallCtrl":
						obj = Normals.Alloc ();
						obj.GetComponent<StoneBaseCtrl>().Pool = Normals;
						break;
				
					case "DontGroundCtrl":
						obj = DontAreas.Alloc ();
						obj.GetComponent<StoneBaseCtrl>().Pool = DontAreas;
						break;
				}
			
				if (obj)
				{
					obj.GetComponent<StoneBaseCtrl>().strUUID = wall_data.strUUID;
					obj.GetComponent<StoneBaseCtrl>().nSpr = wall_data.nSpr;
					obj.transform.position = wall_data.vPos;
					obj.transform.localScale = wall_data.vScale;
				}
			}

			var _stage_in_obj = stage_in_obj.GetComponent<StageObjsData>();
		
			//대소문자 구분할것
			/*#1.우선 우리가 사용중인 오브젝트 프랩위치 찾기*/
			List<GameObject> litemp = new List<GameObject>();

			// Fills litemp with prototypes from liStageObjOris whose class name matches each
			// entry's type.
			for (int i = 0; i < _stage_in_obj.liObjs.Count; ++i)
			{
				StageObjsData.StageObjData obj_data = _stage_in_obj.liObjs [i];
				bool bFind = true;

				if (litemp != null && litemp.Count > 1)
				{
					bFind = null == litemp.Find ((obj) => { return obj.GetComponent<StageObjBaseCtrl>().GetType().ToString().Equals(obj_data.strType); });	
				}
				
				if (bFind)
				{
					litemp.Add (liStageObjOris.Find ((ori) => { return ori.GetComponent<StageObjBaseCtrl>().GetType().ToString().Equals(obj_data.strType); }));
				}
			}

			/*#2.lioris에는 우리가 사용할, 필요한 오브젝트리스트가 들어있다*/

			for (int i = 0; i < _stage_in_obj.liObjs.Count; ++i)
			{
				StageObjsData.StageObjData obj_data = _stage_in_obj.liObjs [i];
			
				// Each entry is cloned from its prototype, tagged with its UUID, rotated about z
				// by fDeg degrees and placed at its position.
				var gobg = GameObject.Instantiate (litemp.Find ((so) => { return so.GetComponent<StageObjBaseCtrl>().GetType().ToString().Equals(obj_data.strType); }));

				StageObjBaseCtrl obj_ctrl = gobg.GetComponent<StageObjBaseCtrl> ();
				obj_ctrl.strUUID = _stage_in_obj.liObjs [i].strUUID;
				gobg.transform.rotation = Quaternion.Euler (0.0f, 0.0f, obj_data.fDeg);
				gobg.transform.position = obj_data.vPos;

				// The connected type names the pool to search; the first wall whose UUID equals
				// the connected UUID becomes ConnectObj, and with no match or an unknown type
				// ConnectObj is not set here.
				switch (obj_data.strConnectedType)
				{
					case "WoodWallCtrl": //1
						
						for (int k = 0; k < Woods.Count; ++k)
						{
							if(Woods.Get(k).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
							{
								obj_ctrl.ConnectObj = Woods.Get (k);
								break;
							}
						}
						
						break;
				
					case "StoneWallCtrl": //2
						
						for (int k = 0; k < Stones.Count; ++k)
						{
							if(Stones.Get(k).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
							{
								obj_ctrl.ConnectObj = Stones.Get (k);
								break;
							}
						}
						
						
						break;
				
					case "IronWallCtrl":	//3
						
						for (int k = 0; k < Irons.Count; ++k)
						{
							if(Irons.Get(k).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
							{
								obj_ctrl.ConnectObj = Irons.Get (k);
								break;
							}
						}
						
	
						break;
				
					case "InvisiableWallCtrl":				//4

						for (int k = 0; k < Invisiables.Count; ++k)
						{
							if(Invisiables.Get(k).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
							{
								obj_ctrl.ConnectObj = Invisiables.Get (k);
								break;
							}
						}
						break;
				
					case "NormalWallCtrl":				//5
						
						for (int k = 0; k < Normals.Count; ++k)
						{
							if(Normals.Get(k).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
							{
								obj_ctrl.ConnectObj = Normals.Get (k);
								break;
							}
						}
						break;
				
					case "DontGroundCtrl":	//6
							
						for (int k = 0; k < DontAreas.Count; ++k)
						{
							if(DontAreas.Get(k).GetComponent<StoneBaseCtrl>().strUUID.Equals(obj_data.strConnectedUUID))
							{
								obj_ctrl.ConnectObj = DontAreas.Get (k);
								break;
							}
						}
						
						break;
				}
			}

			// A new cinematic instance is created on each Init; WaveBoss later hands it the
			// player, the bosses and the HP bar.
			var cinematic = GameObject.Instantiate (Cinematic);
			CurrentCinematic = cinematic.GetComponent<BossCinematic>();

			for (int i = 0; i < StageBG.Length; ++i)
			{
				// Ten stages share one background: stages 1 to 10 use sprite 0 and stage 11 uses
				// sprite 1.
				StageBG[i].sprite = sprStageBG[(_stagenum-1) / 10];
			}
			
			// Timer bars start hidden; StartWave and Wave reveal them one wave at a time.
			for (int i = 0; i < imgTimer.Length; ++i)
			{
				imgTimer[i].gameObject.SetActive (false);
			}

			BossHP.SetActive(false);
		}
	}

	public void StartWave()
	{
		// Nothing starts when the first wave has no monster data.
		if (waves[0].liDatas.Count > 0)
		{
			imgTimer[0].gameObject.SetActive(true);
			
			waves[0].bStart = true;
			// procWave and procTimer are kept so StopWave can halt them; the Tris coroutine is not
			// tracked and keeps running after StopWave.
			procWave = StartCoroutine (Wave (0));
			procTimer = StartCoroutine(WaveTimer());
			StartCoroutine(Tris());
		}
	}

	/// <summary>
	/// Halts whichever of the wave chain, timer-bar and countdown coroutines is running and clears
	/// its handle, so a repeated call finds nothing left to stop.
	/// </summary>
	public void StopWave()
	{
		if (procWave != null)
		{
			StopCoroutine(procWave);
			procWave = null;
		}

		if (procTimer != null)
		{
			StopCoroutine(procTimer);
			procTimer = null;
		}
		
		if (procSec != null)
		{
			StopCoroutine(procSec);
			procSec = null;
		}
	}

	Coroutine procWave;
	Coroutine procTimer;
	Coroutine procSec;

	/// <summary>
	/// Plays the countdown using wave 0's timer, apart from the wave chain; its handle replaces
	/// procSec.
	/// </summary>
	public void CountAnim()
	{
		procSec = StartCoroutine(ProcSecond(0));
	}

	/// <summary>
	/// Runs one wave and then starts the next, replacing procWave each time so StopWave reaches the
	/// live step of the chain.
	/// </summary>
	IEnumerator Wave( int _idx )
	{
		// A wave with no positions skips its wait and spawns, so the chain moves on in the same
		// frame.
		if (waves[_idx].liPos.Count > 0)
		{
			txtCurWave.text = string.Format("波次 {0}/{1}", _idx + 1, nMaxRealWaveCount);
			
			WaitForSeconds wait = new WaitForSeconds(waves[_idx].fTimer);
			// The countdown runs beside the wait and begins 2.75 seconds before the wait ends.
			procSec = StartCoroutine(ProcSecond(_idx));

			yield return wait;

			if (liBeforeWave.Count > 0 && liBeforeWave[_idx] != null)
			{
				liBeforeWave[_idx]();
			}
			
			// One monster spawns per frame: each is cloned from the prototype of its type, placed,
			// given its editor data, initialised by calling Init through reflection on the
			// component of the named type, and then registered with the scene controller.
			for (int i = 0; i < waves[_idx].liPos.Count; ++i)
			{
				var monster = liUsingType.Find ((o) => {
					return o.GetComponent<MonsterBase>().GetType().ToString().Equals(waves[_idx].liTypes[i]);
				});

				// An inactive prototype is switched on first, so the clone is created active.
				if (false == monster.activeInHierarchy)
				{
					monster.SetActive(true);
				}

				var _monster = GameObject.Instantiate (monster);
				var _type = System.Type.GetType (waves[_idx].liTypes[i]);
				_monster.transform.position = waves[_idx].liPos[i];
				_monster.GetComponent<MonsterBase>().info.nState = -1;
				_monster.GetComponent<MonsterBase>().LoadData = waves[_idx].liDatas[i];
				_monster.GetComponent<MonsterBase>().LoadData.fMaxHP = _monster.GetComponent<MonsterBase>().LoadData.fMaxHP;
				_monster.GetComponent<MonsterBase>().LoadData.bDirty = true;
				_monster.GetComponent<MonsterBase>().vInitPos = waves[_idx].liPos[i];
				_type.GetMethod ("Init").Invoke (_monster.GetComponent (_type), null);
				main.GetComponent<TutorialSceneCtrl>().Monsters.Add (_monster);

				yield return null;
			}
		}

		// After wave 4, slot 5 goes to WaveBoss on a boss stage and to Wave otherwise; after slot
		// 5 the chain ends. Moving bStart hands the timer bar on to the next wave.
		if (_idx < nMaxWaveCount-1)
		{
			imgTimer[_idx + 1].gameObject.SetActive(true);

			waves[_idx].bStart = false;
			waves[_idx + 1].bStart = true;

			if (bBossStage && _idx + 1 == nMaxWaveCount-1)
			{
				procWave = StartCoroutine (WaveBoss ());
			}
			else
			{
				procWave = StartCoroutine (Wave (_idx + 1));
			}
		}
	}

	/// <summary>
	/// Boss wave: waits the boss timer minus the warning time, shows the warning with looped sound
	/// and a screen glow for warrdt seconds, then swaps the stage music for boss music and spawns
	/// the bosses.
	/// </summary>
	IEnumerator	WaveBoss()
	{
		txtCurWave.text = string.Format("波次 {0}/{1}", nMaxRealWaveCount, nMaxRealWaveCount);
		
		WaitForSeconds wait = new WaitForSeconds(warrdt);
		WaitForSeconds waitb = new WaitForSeconds(waves [nMaxWaveCount-1].fTimer - warrdt);

		yield return waitb;
		
		/*워닝띄우는모션 */

		Warrings[0].gameObject.SetActive(true);
		Warrings[1].gameObject.SetActive(true);
		
		SoundManager.Instance.Loop("sfx_stage_warning_01", true);

		SoundManager.Instance.Play("sfx_stage_warning_01");

		main.GetComponent<TutorialSceneCtrl>().WarringGlow(warrdt);
		
		CurrentCinematic.SetStopAction();

		/*워닝모션끝*/
		
		yield return wait;
		Warrings[0].gameObject.SetActive(false);
		Warrings[1].gameObject.SetActive(false);
		
		SoundManager.Instance.Loop("sfx_stage_warning_01", false);

		SoundManager.Instance.Stop("sfx_stage_warning_01");

		var bosses = new List<GameObject>();
		SoundManager.Instance.Stop("bgm_stage_01");
		SoundManager.Instance.Play("bgm_boss_01");

		List<GameObject> mobs = new List<GameObject>();
		for (int i = 0; i < waves [nMaxWaveCount-1].liPos.Count; ++i)
		{
			
			var monster = liUsingType.Find ((o) => {
				return o.GetComponent<MonsterBase>().GetType().ToString().Equals(waves[nMaxWaveCount-1].liTypes[i]);
			});

			if (false == monster.activeInHierarchy)
			{
				monster.SetActive(true);
			}

			var _monster = GameObject.Instantiate (monster);
			var _type = System.Type.GetType (waves [nMaxWaveCount-1].liTypes[i]);
			
			_monster.transform.position = waves[nMaxWaveCount-1].liPos[i];
			_monster.GetComponent<MonsterBase>().info.nState = -1;
			_monster.GetComponent<MonsterBase>().LoadData = waves[nMaxWaveCount-1].liDatas[i];
			_monster.GetComponent<MonsterBase>().LoadData.fMaxHP = _monster.GetComponent<MonsterBase>().LoadData.fMaxHP;
			_monster.GetComponent<MonsterBase>().LoadData.bDirty = true;
			_monster.GetComponent<MonsterBase>().vInitPos = waves[nMaxWaveCount-1].liPos[i];
			_type.GetMethod ("Init").Invoke (_monster.GetComponent (_type), null);
			main.GetComponent<TutorialSceneCtrl>().Monsters.Add (_monster);

			bosses.Add(_monster);
			mobs.Add(_monster);
			// Each boss spawn triggers the camera controller's Wave with a leftward direction.
			Camera.main.GetComponent<CamCtrl>().Wave (Vector2.left, 0.25f, 0.1f);
			
			yield return null;
		}

		// The last callback runs only after every boss exists; then the cinematic receives the
		// actors before battle and the HP bar is given all the bosses.
		if (liBeforeWave.Count > 0 && liBeforeWave[liBeforeWave.Count-1] != null)
		{
			liBeforeWave[liBeforeWave.Count-1]();
		}
		
		CurrentCinematic.SetActors(main.GetComponent<TutorialSceneCtrl>().Player, mobs.ToArray(), BossHP, main.GetComponent<TutorialSceneCtrl>(), this);

		CurrentCinematic.ActionBeforeBattle();
		
		BossHP.GetComponent<BossHP>().Init(bosses);
	}

	/// <summary>
	/// Countdown for wave _idx: waits until 2.75 seconds before the wave timer ends, then flashes
	/// three number sprites and finally the wave's text sprite, restarting the colour tween for
	/// each.
	/// </summary>
	IEnumerator ProcSecond(int _idx)
	{

		float mtimer = 2.75f;
		
		float anim = Second.GetComponent<UITweenColor>().duration;

		WaitForSeconds wait = new WaitForSeconds (mtimer+anim);
		WaitForSeconds during_num = new WaitForSeconds (anim);
		WaitForSeconds during_str = new WaitForSeconds (anim+0.5f);
		// Each gap is 0.55 minus the time shown, so flashes start every 0.55 seconds; with a 0.25
		// second tween, each number shows for 0.25 and the gap is 0.30.
		WaitForSeconds wait1s = new WaitForSeconds (0.55f-anim);
		WaitForSeconds waitstr = new WaitForSeconds (0.55f-(anim+0.5f));
		WaitForSeconds waituntil = new WaitForSeconds (waves[_idx].fTimer-mtimer);
		
		yield return waituntil;
		
		SoundManager.Instance.Play("sfx_stage_count_number_01");
		Second.SetActive (true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[0];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[0].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_num;
		Second.SetActive(false);
		
		yield return wait1s;
		
		SoundManager.Instance.Play("sfx_stage_count_number_01");
		Second.SetActive (true);
		Second.GetComponent<Image>().overrideSprite = sprWarringSec[1];
		Second.GetComponent<RectTransform>().sizeDelta = sprWarringSec[1].rect.size;
		Second.GetComponent<UITweenColor>().Restart();
		yield return during_num;
		Second.SetActive(false);
		
		yield return wait1s;
		
		SoundManager.Instance.Play("sfx_stage_count_number_01");
		Second.SetActive (true);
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
		
		// The tween is lengthened by 0.5 for the text and restored afterwards, matching
		// during_str.
		Second.GetComponent<UITweenColor>().duration += 0.5f;
		
		Second.GetComponent<UITweenColor>().Restart();

		yield return during_str;
		Second.GetComponent<UITweenColor>().duration -= 0.5f;
		Second.SetActive(false);
		
		yield return wait;
	}

	/// <summary>
	/// Shows one countdown number on demand, the same way ProcSecond does, without sound or timing.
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

	/// <summary>
	/// Moves each running wave's timer bar left in proportion to elapsed time over its fTimer, and
	/// hides the bars of waves that are not running or have run out.
	/// </summary>
	IEnumerator WaveTimer()
	{
		var timer = new float[6];

		float x = imgTimer[0].GetComponent<RectTransform>().anchoredPosition.x;
		Vector2 size = imgTimer[0].transform.parent.GetComponent<RectTransform>().sizeDelta;

		float realtimer = (bBossStage) ? timer[nMaxWaveCount - 1] : timer[2];
		float realmtimer = (bBossStage) ? waves[nMaxWaveCount-1].fTimer : waves [2].fTimer;
		// Bars for all six slots are updated on a boss stage, otherwise only the first five.
		int idx = (bBossStage) ? nMaxWaveCount : nMaxWaveCount-1;

		while (realtimer < realmtimer)
		{
			for (int i = 0; i < idx; ++i)
			{
				if (waves[i].bStart)
				{
					timer[i] += Time.deltaTime;
				}
				else
				{
					imgTimer[i].gameObject.SetActive (false);
				}

				if (timer [i] < waves [i].fTimer)
				{
					float per = timer [i] / waves [i].fTimer;
					var pos = imgTimer[i].gameObject.GetComponent<RectTransform>().anchoredPosition;
					// The bar slides across the parent width less 10; e.g. width 210, fTimer 10
					// and 5 s elapsed give per 0.5 and a shift of 100 left of the start.
					pos.x = x - (per * (size.x - 10.0f));
					imgTimer[i].gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
				}
				else
				{
					imgTimer [i].gameObject.SetActive (false);
				}
			}

			yield return null;
		}
	}
	
	/// <summary>
	/// Blinks the five triangle images as sine waves of alpha, each 45 degrees behind the next,
	/// with one full cycle every 2 seconds because the phase advances 180 degrees per second.
	/// </summary>
	IEnumerator Tris()
	{
		float timer = 0.0f;

		while (true)
		{
			float a = timer + 180.0f;
			float b = timer + 135.0f;
			float c = timer + 90.0f;
			float d = timer + 45.0f;
			float e = timer;
			// At timer 0, the alphas from A to E are about 0, 0.71, 1, 0.71 and 0.
			float A = Mathf.Sin (a * Mathf.Deg2Rad);
			float B = Mathf.Sin (b * Mathf.Deg2Rad);
			float C = Mathf.Sin (c * Mathf.Deg2Rad);
			float D = Mathf.Sin (d * Mathf.Deg2Rad);
			float E = Mathf.Sin (e * Mathf.Deg2Rad);
			
			imgTri[0].color = new Color (1.0f, 1.0f, 1.0f, A);
			imgTri[1].color = new Color (1.0f, 1.0f, 1.0f, B);
			imgTri[2].color = new Color (1.0f, 1.0f, 1.0f, C);
			imgTri[3].color = new Color (1.0f, 1.0f, 1.0f, D);
			imgTri[4].color = new Color (1.0f, 1.0f, 1.0f, E);

			
			timer += (Time.deltaTime * 180.0f);
			yield return null;
		}
	}
}

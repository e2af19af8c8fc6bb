/*
 * Drives a boss that stays pinned in place. Awake fills nine projectile pools, Init starts three
 * looping coroutines, and ApplyData maps pattern names from loaded data to attack coroutines,
 * which MakeMonstersSequence strings into timed sequences. While no sequenced pattern is running
 * (procCurrPattern is null), NormalAttack fires homing shots and spread fans every few seconds.
 * Each sequenced attack sets info.nState to 2 and an animator att bool, spawns pooled projectiles,
 * then resets nState and clears procCurrPattern to hand control back. CheckDragonState keeps
 * vMouseDir current for the breath lava and the middle arrow branch.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RedDragonCtrl : MonsterBase
{
	public ObjectPool cocos = new ObjectPool();
	public ObjectPool Meteos = new ObjectPool();
	public ObjectPool Bullet3s = new ObjectPool();
	public ObjectPool Lavas = new ObjectPool();
	public ObjectPool CoAfter = new ObjectPool();
	public ObjectPool Arrows = new ObjectPool();
	public ObjectPool SBullets = new ObjectPool();
	public ObjectPool Chains = new ObjectPool();
	/// <summary>
	/// Head and FirePos define vMouseDir, the unit vector from Head to FirePos, which is recomputed
	/// every frame.
	/// </summary>
	public GameObject Head;
	public GameObject FirePos;
	/// <summary>
	/// Jual[0] launches the five-shot spread fans and the down-left arrow branch; Jual[1] launches
	/// the homing shots and the down-right branch.
	/// </summary>
	public GameObject[] Jual;
	public GameObject sprPrint;
	/// <summary>
	/// True only during the 1.5 s swing window of TailAtt.
	/// </summary>
	public bool bTail;
	
	void Awake()
	{
		// Each pool is seeded with one prefab from MyOriBullets, so that array needs at least nine
		// entries. Some first sizes match what a pattern draws at once, e.g. 171 arrows = 3
		// volleys × 3 branches × (6 + 13), and 30 SBullets = 3 rings × 10.
		StartCoroutine(Bullets.InitAsync(6, 6, MyOriBullets[0]));
		StartCoroutine(cocos.InitAsync(20, 20, MyOriBullets[1]));
		StartCoroutine(Meteos.InitAsync(30, 30, MyOriBullets[2]));
		StartCoroutine(Bullet3s.InitAsync(40, 40, MyOriBullets[3]));
		StartCoroutine(Lavas.InitAsync(100, 50, MyOriBullets[4]));
		StartCoroutine(CoAfter.InitAsync(160, 20, MyOriBullets[5]));
		StartCoroutine(Arrows.InitAsync(171, 17, MyOriBullets[6]));
		StartCoroutine(SBullets.InitAsync(30, 30, MyOriBullets[7]));
		StartCoroutine(Chains.InitAsync(9, 9, MyOriBullets[8]));
	}
	public Vector2 vMouseDir = Vector2.down;
	void Start()
	{
		info.bHumming = false;
		transform.rotation = Quaternion.Euler(0, 0, 0);
	}

	public override void Init()
	{
		// 보스 몬스터로 지정함.
		info.bBoss = true;
		info.fDefaultModeSpeed = 1.65f;
		info.fHP = info.fMaxHP = 1000;
		info.fDetectRange = 4.0f;
		info.bHumming = false;
		transform.rotation = Quaternion.Euler(0, 0, 0);

		base.Init();
		// Assigned after base.Init(), so this direction replaces whatever base.Init() leaves in
		// info.vDir.
		info.vDir = Vector2.right;

		// The returned Coroutine is not stored in liUsedCoroutines, so CancelAllState does not
		// stop this loop.
		StartCoroutine(FreezeTransform());

		ComeAnim(new System.Func<IEnumerator>[] { StateMachine, CheckDragonState, NormalAttack });

		if (AppData.eMainMode == AppData.MAIN_MODE.Main_Standard)
		{
			SoundManager.Instance.Play("sfx_boss_10_voice_01");
		}
		else if (AppData.eMainMode == AppData.MAIN_MODE.Main_Tutorial)
		{
			SoundManager.Instance.Play("sfx_boss_10_firearrow");
		}
	}

	public override void CancelAllState()
	{
		CancelCurrentState();
		// Stops every coroutine recorded in liUsedCoroutines, then empties the list so later calls
		// do not stop the same coroutines again.
		foreach (Coroutine co in liUsedCoroutines)
		{
			StopCoroutine(co);
		}
		liUsedCoroutines.Clear();
	}

	public override void ActionBeforeDie()
	{
		// Returns every live projectile of all nine pools, so nothing the dragon fired outlives
		// it.
		Bullets.AllFree();
		cocos.AllFree();
		Meteos.AllFree();
		Bullet3s.AllFree();
		Lavas.AllFree();
		CoAfter.AllFree();
		Arrows.AllFree();
		SBullets.AllFree();
		Chains.AllFree();
	}
	

	protected override void MakeMonstersSequence()
	{
		// Each string in LoadData.liSeq becomes one sequence in info.liSeq, a list of (pattern,
		// duration) pairs in the order written.
		for (int nIdx = 0; nIdx < LoadData.liSeq.Count; nIdx++)
		{
			List<string> liTemp = new List<string>(LoadData.liSeq[nIdx].Split(','));
			List<KeyValuePair<MonsterPattern, ObscuredFloat>> liMonSeqInfo = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
			for (int i = 0; i < liTemp.Count; i++)
			{
				// Empty pieces, such as one after a trailing comma, are skipped. A piece like
				// "(X:2.5)" splits on ':' into "(X" and "2.5)"; dropping the first character gives
				// the name X, and cutting at ')' gives 2.5.
				if (liTemp[i].Length > 0)
				{
					string[] strPtn = liTemp[i].Split(':');
					string strPattern = strPtn[0].Substring(1, strPtn[0].Length - 1);
					// float.Parse uses the invariant culture and throws if the text holds no ')' or
					// is not a number.
					float fDuring = float.Parse(strPtn[1].Substring(0, strPtn[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);

					// Unknown names still add an entry bound to NonePattern, so the sequence keeps
					// its slot and duration.
					if (dicKorPatterns.ContainsKey(strPattern))
					{
						liMonSeqInfo.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[strPattern], fDuring));
					}
					else
					{
						liMonSeqInfo.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), fDuring));
					}
				}
			}
			info.liSeq.Add(liMonSeqInfo);
		}
	}

	protected override void ApplyData()
	{
		// The names must be registered before MakeMonstersSequence runs, since it looks them up in
		// dicKorPatterns; Dictionary.Add throws if the same name is added twice.
		if (LoadData.liPattern_Kor.Count >= 0)
		{
			dicKorPatterns.Add("브레스", new MonsterPattern(BreathAtt));
			dicKorPatterns.Add("꼬리공격", new MonsterPattern(TailAtt));
			dicKorPatterns.Add("코코볼", new MonsterPattern(CocoAtt));
			dicKorPatterns.Add("메테오", new MonsterPattern(MeteoAtt));
			dicKorPatterns.Add("불화살", new MonsterPattern(ArrowAtt));	
			dicKorPatterns.Add("사슬", new MonsterPattern(ChainAtt));

			MakeMonstersSequence();
		}
	}
	IEnumerator CheckDragonState()
	{
		while (true)
		{
			vMouseDir = (FirePos.transform.position - Head.transform.position).normalized;
			yield return null;
		}
	}
	IEnumerator FreezeTransform()
	{
		while(true)
		{
			// Every frame, position goes back to vInitPos, rotation to zero and bHumming to false,
			// so the boss cannot stay moved or turned.
			info.bHumming = false;
			transform.position = vInitPos;
			transform.rotation = Quaternion.Euler(0, 0, 0);
			yield return null;
		}
	}

	void IdleMode()
	{
		// Clears att1 through attN, where N is the animator's total parameter count, ending any
		// attack animation.
		int numInt = GetComponent<Animator>().parameterCount;

		Target = GameObject.FindGameObjectWithTag("Player");
		info.nState = 0;
		info.fRunSpeed = info.fDefaultModeSpeed;
		info.bHumming = false;

		for (int i = 0; i < numInt; i++)
		{
			GetComponent<Animator>().SetBool(string.Format("att{0}", i + 1), false);
		}
	}

	IEnumerator NormalAttack()
	{
		while (true)
		{
			// Waits while a sequenced pattern owns the boss; each pattern below clears
			// procCurrPattern when done, the meteor pattern through FireMeteo.
			if( procCurrPattern != null )
			{
				yield return null;
				continue;
			}

			// The integer overload excludes the upper bound, so nAtt is 0, 1 or 2.
			int nAtt = Random.Range(0, 3);
			switch (nAtt)
			{
				case 0:		// 호밍
					{
						// If fewer than three homing bullets are free, all of them are recalled so
						// the three shots below can be allocated.
						if(Bullets.GetNoneUsingCount() < 3)
						{
							Bullets.AllFree();
						}
						Jual[0].SetActive(false);
						Jual[1].SetActive(true);
						for (int i = 0; i < 3; i++)
						{
							// Three homing shots from Jual[1], turned -30°, 0° and +30° from the
							// line to Target, 0.1 s apart.
							NormalAttack_Homming(-30 + (30) * i, Jual[1].transform.position);
							yield return new WaitForSeconds(0.1f);
						}
					}
					break;

				case 1:
					{
						// Each fan uses five bullets and four fans need 20, which is why the
						// threshold is 20.
						if(Bullet3s.GetNoneUsingCount() < 20)
						{
							Bullet3s.AllFree();
						}
						Jual[0].SetActive(true);
						Jual[1].SetActive(false);
						for (int i = 0; i < 4; i++)
						{
							// Four fans rotated 0°, 10.5°, 21° and 31.5° off the line to Target.
							NormalAttack_Bullet(10.5f * i , Jual[0].transform.position);
							yield return new WaitForSeconds(0.1f);
						}
					}
					break;

				case 2:		// 위의 공격 두개
					{
						if(Bullets.GetNoneUsingCount() < 3)
						{
							Bullets.AllFree();
						}
						if(Bullet3s.GetNoneUsingCount() < 20)
						{
							Bullet3s.AllFree();
						}
						Jual[0].SetActive(true);
						Jual[1].SetActive(true);
						for (int i = 0; i < 3; i++)
						{
							NormalAttack_Homming(-30 + (30) * i, Jual[1].transform.position);
							yield return new WaitForSeconds(0.1f);
						}

						for (int i = 0; i < 4; i++)
						{
							NormalAttack_Bullet(10.5f * i, Jual[0].transform.position);
							yield return new WaitForSeconds(0.1f);
						}
					}
					break;
				default:
					break;
			}

			// The pause starts after the volley, so volleys begin 5.5 s plus firing time apart;
			// case 2 fires for 0.7 s, giving 6.2 s.
			yield return new WaitForSeconds(5.5f);
		}
	}

	IEnumerator BreathAtt(float _during)
	{
		if(!AppData.bTutorial)
		{
			GetComponentInChildren<BossTolk>().Tolk(LocalizedDiscription.GetDiscript("disc_RedDragon_Ment6"), 1.5f);
		}

		GameObject area = transform.Find("breathArea").gameObject;
		// Flashes breathArea three times (0.07 s off, then 0.07 s on, about 0.42 s in total) as a
		// warning, then leaves it on; CreateLava only places lava inside this area.
		for (int i = 0; i < 3; i++)
		{
			yield return new WaitForSeconds(0.07f);
			area.SetActive(true);
			yield return new WaitForSeconds(0.07f);
			area.SetActive(false);
		}
		area.SetActive(true);
		info.nState = 2;
		GetComponent<Animator>().SetBool("att1", true);
		yield return new WaitForSeconds(0.55f);
		// Clears lava left from an earlier breath before new lava spawns.
		Lavas.AllFree();
		GameObject fire = transform.Find("Head").Find("RedDragon_Flame").gameObject;
		GameObject mouse = transform.Find("Head").Find("mouse").gameObject;
		fire.SetActive(true);
		fire.GetComponentInChildren<ParticleSystem>().Play();
		// CreateLava runs alongside for the same 3.5 s that the flame stays on.
		StartCoroutine(CreateLava(mouse));
		yield return new WaitForSeconds(3.5f);
		fire.GetComponentInChildren<ParticleSystem>().Stop();
		fire.SetActive(false);
		GetComponent<Animator>().SetBool("att1", false);
		area.SetActive(false);
		info.nState = 1;
		procCurrPattern = null;
	}

	IEnumerator TailAtt(float _during)
	{
		SoundManager.Instance.Play("sfx_boss_10_tail_startsign_01");
	
		GetComponent<Animator>().SetBool("att2", true);
		GameObject area = transform.Find("breathArea").gameObject;
		// A 1.3 s wind-up comes before the same three-flash warning the breath uses.
		yield return new WaitForSeconds(1.3f);
		for (int i = 0; i < 3; i++)
		{
			yield return new WaitForSeconds(0.07f);
			area.SetActive(true);
			yield return new WaitForSeconds(0.07f);
			area.SetActive(false);
		}
		area.SetActive(true);
		SoundManager.Instance.Play("sfx_boss_10_tail_swing_01");
		yield return new WaitForSeconds(0.6f);
		info.nState = 2;
		bTail = true;
		yield return new WaitForSeconds(1.5f);
		info.nState = 1;
		bTail = false;
		SBullets.AllFree();
		// Each ring puts ten bullets on the lower half of an ellipse centred at (0, 3) with radii
		// 7 and 3.5, at 350° down to 188° in 18° steps. Each bullet faces outward from the centre;
		// because the ellipse is flattened, the facing differs from the angle: at 350°, p ≈ (6.89,
		// -0.61), giving rot ≈ 355°.
		Vector3 center = new Vector3(0, 3f, 0);
		float rx = 7f;
		float ry = 3.5f;
		float slice = 18f;
		float sdegree = 350;
		// Three rings are stacked on the same ten spots, with 0.05 s between bullets, before the
		// launch below.
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 10; j++)
			{
				float deg = sdegree - slice * (j);
				GameObject bullet = SBullets.Alloc();

				// get bullet init posotion
				Vector3 p = new Vector3(rx * Mathf.Cos(deg * Mathf.Deg2Rad), ry * Mathf.Sin(deg * Mathf.Deg2Rad), 0);
				Vector2 vdir = (center + p - center).normalized;
				float rot = (vdir.y < 0) ? 360f - Vector2.Angle(Vector2.right, vdir) : Vector2.Angle(Vector2.right, vdir);
				if (bullet)
				{
					bullet.GetComponent<BulletCtrl>().Owner = gameObject;
					bullet.GetComponent<BulletCtrl>().Pool = SBullets;
					bullet.transform.position = center + p;
					bullet.transform.rotation = Quaternion.Euler(0, 0, rot);
				}
				yield return new WaitForSeconds(0.05f);
			}
		}
		// make bullet to be straight line.
		int idx = 0;
		// Launches the 30 bullets in groups of ten, 0.15 s apart, at 16 units/s along each
		// bullet's facing; idx advances only when Get returns a bullet.
		for (int cnt = 0; cnt < 3; cnt++)
		{
			for (int i = 0; i < 10; i++)
			{
				GameObject bullet = SBullets.Get(idx);
				if (bullet)
				{
					bullet.GetComponent<LinearMovable>().velocity = bullet.transform.right * 16.0f;
					idx++;
				}
			}
			yield return new WaitForSeconds(0.15f);
		}
		area.SetActive(false);
		GetComponent<Animator>().SetBool("att2", false);
		info.nState = 1;
		procCurrPattern = null;
	}

	IEnumerator CocoAtt(float _during)
	{
		info.nState = 2;
		GetComponent<Animator>().SetBool("att3", true);			// att idx 3 play
		yield return new WaitForSeconds(0.3f);

		// FireCocoball is not awaited, so it keeps dropping balls while this coroutine waits 3.7 s
		// and then _during more before returning to nState 0.
		StartCoroutine(FireCocoball());
		yield return new WaitForSeconds(3.7f);
		GetComponent<Animator>().SetBool("att3", false);
		yield return new WaitForSeconds(_during);
		info.nState = 0;
		procCurrPattern = null;
	}

	IEnumerator MeteoAtt(float _during)
	{
		info.nState = 2;
		GetComponent<Animator>().SetBool("att3", true);
		yield return new WaitForSeconds(0.3f);
		SoundManager.Instance.Play("sfx_boss_10_meteo_01");
		// FireMeteo is not awaited; it sets nState to 0 and clears procCurrPattern once every
		// meteor is placed.
		StartCoroutine(FireMeteo());
		yield return new WaitForSeconds(3.7f);
		// The meteor pattern ends without resetting state. The arrow pattern below resets nState
		// and procCurrPattern itself.
		GetComponent<Animator>().SetBool("att3", false);
	}

	IEnumerator ArrowAtt(float _during)
	{
		// An arrowhead in a local frame where +x is the flight direction: tip at x = 6, two points
		// behind it and three across the base.
		Vector3[] arrow_shape = new Vector3[]
		{
			new Vector3(6, 0, 0),
			new Vector3(5.5f, +.25f, 0),
			new Vector3(5.5f, -.25f, 0),
			new Vector3(5, .45f, 0),
			new Vector3(5, 0, 0),
			new Vector3(5, -.45f, 0),
		};
		// Thirteen points on an ellipse arc from -90° to +90° in 15° steps, half-width 4 along x
		// and 8 along y, forming a bow that curves toward +x.
		Vector3[] bow_shape = new Vector3[13];
		float bow_rad = 15;
		float bow_sang = -90;
		int bow_cnt = 13;
		for (int i = 0; i < bow_cnt; i++)
		{
			float deg = (bow_sang + (bow_rad * i));
			float cos = Mathf.Cos(deg * Mathf.Deg2Rad);
			float sin = Mathf.Sin(deg * Mathf.Deg2Rad);
			bow_shape[i] = new Vector3(4f * cos, 8.0f * sin, 0);
		}
		info.nState = 2;
		GetComponent<Animator>().SetBool("att3", true);
		yield return new WaitForSeconds(0.3f);
		// Branch directions are down-right (0.71, -0.71), the current vMouseDir and down-left,
		// each paired with the fire_pos entry of the same index.
		Vector2[] ori_dir = new Vector2[]
		{
			(Quaternion.Euler(0, 0, 45) * Vector2.down),
			vMouseDir.normalized,
			(Quaternion.Euler(0, 0, -45) * Vector2.down)
		};
		Vector3[] fire_pos = new Vector3[]
		{
			Jual[1].transform.position,
			transform.Find("Head").Find("mouse").position,
			Jual[0].transform.position
		};
		SoundManager.Instance.Play("sfx_boss_10_firearrow_01");
		for (int cnt = 0; cnt < 3; cnt++)		// 몇 발씩 될 때마다 갈래
		{
			for (int i = 0; i < 3; i++)			// 3발 한 갈래의 화살이 한번에 발사
			{
				for (int j = 0; j < 6; j++)
				{
					// rot is the branch angle from +x in 0–360°, and each shape offset is rotated
					// by it. For the down-right branch rot = 315°, so the tip (6, 0) lands at
					// about (4.24, -4.24) from the fire position.
					Vector2 ori = ori_dir[i];
					float rot = (ori.y < 0) ? 360f - Vector2.Angle(Vector2.right, ori) : Vector2.Angle(Vector2.right, ori);
					float asin = Mathf.Cos(rot * Mathf.Deg2Rad);
					float acos = Mathf.Sin(rot * Mathf.Deg2Rad);
					Vector3 spos = fire_pos[i];
					Vector3 apos = new Vector3(asin * arrow_shape[j].x - acos * arrow_shape[j].y,
						acos * arrow_shape[j].x + asin * arrow_shape[j].y, 0);

					GameObject arrow = Arrows.Alloc();		// object pool
					if (arrow)
					{
						arrow.GetComponent<BulletCtrl>().Owner = gameObject;
						arrow.GetComponent<BulletCtrl>().Pool = Arrows;
						arrow.transform.position = spos + apos;
						arrow.transform.rotation = Quaternion.Euler(0, 0, rot);
						// All 19 arrows of a branch share one velocity, so the formation keeps its
						// shape in flight.
						arrow.GetComponent<LinearMovable>().velocity = ori * 6.05f;
					}
				}

				for (int j = 0; j < 13; j++)
				{
					Vector2 ori = ori_dir[i];
					float rot = (ori.y < 0) ? 360f - Vector2.Angle(Vector2.right, ori) : Vector2.Angle(Vector2.right, ori);
					float asin = Mathf.Cos(rot * Mathf.Deg2Rad);
					float acos = Mathf.Sin(rot * Mathf.Deg2Rad);
					Vector3 spos = fire_pos[i];
					Vector3 apos = new Vector3(asin * bow_shape[j].x - acos * bow_shape[j].y,
						acos * bow_shape[j].x + asin * bow_shape[j].y, 0);

					GameObject arrow = Arrows.Alloc();		// object pool
					if (arrow)
					{
						arrow.GetComponent<BulletCtrl>().Owner = gameObject;
						arrow.GetComponent<BulletCtrl>().Pool = Arrows;
						arrow.transform.position = spos + apos;
						arrow.transform.rotation = Quaternion.Euler(0, 0, rot);
						arrow.GetComponent<LinearMovable>().velocity = ori * 6.05f;
					}
				}
			}
			yield return new WaitForSeconds(1.5f);
		}
		GetComponent<Animator>().SetBool("att3", false);
		info.nState = 1;
		procCurrPattern = null;
	}

	IEnumerator ChainAtt(float _during)
	{
		SoundManager.Instance.Play("sfx_boss_10_chain_startsign_01");

		info.nState = 2;
		GetComponent<Animator>().SetBool("att3", true);			// att idx 3 play
		yield return new WaitForSeconds(0.3f);

		// Frees all chains, then places one per pool slot in a row at y = 7.32, starting at x =
		// -16 in steps of 4, so index 8 sits at x = 16.
		Chains.AllFree();
		for (int i = 0; i < Chains.Count; i++)
		{
			Vector2 ori = new Vector3(-16.0f + i * (16.0f / 4f), 7.32f);
			GameObject chain = Chains.Alloc();
			if (chain)
			{
				chain.transform.position = ori;
				chain.GetComponent<RedDragonChainCtrl>().Owner = gameObject;
				chain.GetComponent<RedDragonChainCtrl>().Init();
			}
		}
		
		yield return new WaitForSeconds(3.7f);
		GetComponent<Animator>().SetBool("att3", false);
		yield return new WaitForSeconds(_during);
		info.nState = 1;
		procCurrPattern = null;
	}

	IEnumerator CreateLava(GameObject _mouse)
	{
		float timer = 0;
		float mtimer = 3.5f;
		// The loop runs about 30 ticks of 3.5 / 30 ≈ 0.117 s, matching the flame time in
		// BreathAtt.
		float tslice = mtimer / 30f;
		GameObject area = transform.Find("breathArea").gameObject;
		while (timer < mtimer)
		{
			// Seven candidate points lie 1.5, 3.0 … 10.5 units from the mouth along vMouseDir;
			// each is kept with a 60% chance.
			for (int i = 0; i < 7; i++)
			{
				if (Random.value > .4f)
				{
					Vector2 ori = _mouse.transform.position + (Vector3)(vMouseDir.normalized * 1.5f * (i + 1));
					// Snaps to a 1.12 grid by truncating toward zero: x = 2.5 gives 2.24 and x =
					// -2.5 gives -2.24, so nearby hits land on the same grid positions.
					int x = (int)(ori.x / 1.12f);
					int y = (int)(ori.y / 1.12f);
					ori.x = x * 1.12f;
					ori.y = y * 1.12f;

					if (area.GetComponent<PolygonCollider2D>().OverlapPoint(ori))
					{
						GameObject lava = Lavas.Alloc();
						if (lava)
						{
							lava.GetComponent<RedDragonLavaCtrl>().Owner = gameObject;
							lava.GetComponent<RedDragonLavaCtrl>().Pool = Lavas;
							lava.transform.position = ori;
							// Lifetime is 3.0 s plus 0.15 s per lava in use beyond i; 10 in use at
							// i = 2 gives 4.2 s.
							lava.GetComponent<RedDragonLavaCtrl>().Init(3.0f + 0.15f * (Lavas.GetUsingCount() - i));
						}
					}
				}
			}
			yield return new WaitForSeconds(tslice);
			timer += tslice;
		}
	}

	IEnumerator FireCocoball()
	{
		// One ball per pool slot, each after a random delay of 0.1–0.7 s.
		int nBalls = cocos.Count;
		float fHummingTime = 1.0f;
		Rect rcWorld = new Rect(new Vector2(-16, -8), new Vector2(32, 16));
		cocos.AllFree();
		CoAfter.AllFree();
		for (int nCounter = 0; nCounter < nBalls; nCounter++)
		{
			yield return new WaitForSeconds(Random.Range(0.1f, 0.7f));
			GameObject cocobal = cocos.Alloc();
			if (cocobal)
			{
				// The rectangle's corner is position + (2, 2) and its size is 4, so start lies
				// randomly within x + 2 to x + 6 and y + 2 to y + 6 of the dragon.
				Rect rcDragon = new Rect(transform.position - new Vector3(-1, -1) * 2f, Vector2.one * 4f);
				Vector3 start = new Vector3(Random.Range(rcDragon.xMin, rcDragon.xMax), Random.Range(rcDragon.yMin, rcDragon.yMax), 0);
				cocobal.GetComponent<RedDragonsCoco>().owner = gameObject;
				cocobal.transform.position = transform.position;
				cocobal.GetComponent<RedDragonsCoco>().start = start;

				// The goal scatters up to 5.5 units sideways and 3 vertically around Target, then
				// is clamped into the world rectangle -16..16 by -8..8.
				Vector3 goal = Target.transform.position + new Vector3(Random.Range(-5.5f, 5.5f), Random.Range(-3, 3f), 0);
				if (!rcWorld.Contains(goal))
				{
					goal.x = Mathf.Clamp(goal.x, -16, 16);
					goal.y = Mathf.Clamp(goal.y, -8, 8);
				}
				cocobal.GetComponent<RedDragonsCoco>().fTimer = fHummingTime;
				cocobal.GetComponent<RedDragonsCoco>().goal = goal;
				cocobal.GetComponent<RedDragonsCoco>().Init();
			}
		}
	}

	public void AfterCoco(Vector3 _pos)
	{
		// Eight CoAfter bullets leave _pos, one every 45° starting from +x, each at 4.68 units/s.
		float rotslice = 45;
		for (int i = 0; i < 8; i++)
		{
			float rot = rotslice * i;
			Vector2 dir = (Quaternion.Euler(0, 0, rot) * Vector2.right);
			GameObject cocobal = CoAfter.Alloc();
			if (cocobal)
			{
				cocobal.GetComponent<BulletCtrl>().Owner = gameObject;
				cocobal.GetComponent<BulletCtrl>().Pool = CoAfter;
				cocobal.transform.position = _pos;
				cocobal.GetComponent<LinearMovable>().velocity = dir * 4.68f;
			}
		}
	}

	IEnumerator FireMeteo()
	{
		Meteos.AllFree();
		// Columns are spaced 30 / Count apart from x = -15 at y = 6.75; with 30 meteors that
		// covers x = -15 to 14.
		int[] array = new int[Meteos.Count];
		Vector2[] poss = new Vector2[Meteos.Count];
		float xoffset = 30.0f / Meteos.Count;
		for (int i = 0; i < Meteos.Count; i++)
		{
			poss[i] = new Vector2(-15 + xoffset * i, 6.75f);
			array[i] = i;
		}

		// Shuffling the indices randomizes the drop order, while Alloc(i) keeps slot i on column
		// i.
		List<int> liIdx = new List<int>(array);
		AppData.RandomShuffle.ShuffleList(ref liIdx);

		for (int idx = 0; idx < liIdx.Count; idx++)
		{
			int i = liIdx[idx];
			GameObject meteo = Meteos.Alloc(i);
			if (meteo)
			{
				meteo.GetComponent<RedDragonMeteoCtrl>().Owner = gameObject;
				meteo.GetComponent<RedDragonMeteoCtrl>().Pool = Meteos;
				meteo.transform.position = poss[i];
				meteo.GetComponent<RedDragonMeteoCtrl>().Init();
			}
			yield return new WaitForSeconds(0.2f);
		}
		// Only here are nState and procCurrPattern reset for the meteor pattern.
		info.nState = 0;
		procCurrPattern = null;
	}

	void NormalAttack_Homming(float _rot, Vector3 _pos)
	{
		GameObject shoot = Bullets.Alloc();
		// Aim is taken from _pos toward Target and then rotated by _rot; the bullet starts at
		// speed 1.7 and also receives Target and vStartDir.
		Vector2 vspeed = (Target.transform.position - _pos).normalized;
		if (shoot)
		{
			float rot = _rot;
			Vector2 ori = Quaternion.Euler(0, 0, rot) * vspeed;
			shoot.GetComponent<RedDragonHBulletCtrl>().Owner = gameObject;
			shoot.GetComponent<RedDragonHBulletCtrl>().Pool = Bullets;
			shoot.GetComponent<RedDragonHBulletCtrl>().Target = Target;
			shoot.GetComponent<RedDragonHBulletCtrl>().vStartDir = ori;
			shoot.transform.position = _pos;
			shoot.GetComponent<LinearMovable>().velocity = ori * 1.7f;
			shoot.GetComponent<RedDragonHBulletCtrl>().Init();
		}
	}

	void NormalAttack_Bullet(float rot, Vector3 _pos)
	{
		float rotslice = -30.0f;
		// Five bullets go out at -30°, -15°, 0°, 15° and 30° around dir, all from _pos at 7.2
		// units/s.
		Vector2 dir = Quaternion.Euler(0, 0, rot) * (Target.transform.position - _pos).normalized;
		for (int i = 0; i < 5; i++)
		{
			float rotslice2 = rotslice + (15.0f) * i;
			Vector2 shotDir = Quaternion.Euler(0, 0, rotslice2) * dir;
			GameObject bullet = Bullet3s.Alloc();
			if (bullet)
			{
				bullet.GetComponent<BulletCtrl>().Owner = gameObject;
				bullet.GetComponent<BulletCtrl>().Pool = Bullet3s;
				bullet.transform.position = _pos;
				bullet.GetComponent<LinearMovable>().velocity = shotDir * 7.2f;
			}
		}
	}
}

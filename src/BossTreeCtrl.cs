/*
 * Controls a boss enemy whose attack patterns are looked up by text keys: an arm swing, five-way
 * bullet fans, bullet sweeps from two hand points, and small trees that later burst into bullets.
 * Init sets the boss stats and the three pools (Bullets, throns, minis) before base.Init.
 * ApplyData maps the keys to coroutines and then builds info.liSeq from the comma-separated
 * strings in LoadData.liSeq. Patterns hold info.nState at ATTACK while they fire, then set IDLE
 * and clear procCurrPattern. MiniTree objects call back into MiniBoom and free themselves to
 * minis, and TreeThron objects free themselves to throns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BossTreeCtrl : MonsterBase
{
	/// <summary>
	/// Thorn hazards placed by FieldAttack; each TreeThron reaches this pool through its owner to
	/// free itself on contact.
	/// </summary>
	public ObjectPool throns = new ObjectPool();
	/// <summary>
	/// Small trees launched by MiniMini; MiniTree reaches this pool through its owner to free
	/// itself.
	/// </summary>
	public ObjectPool minis = new ObjectPool();


	/// <summary>
	/// 인풋. 몬스터 기본 인포스 초기화
	/// </summary>
	public override void Init()
	{
		info.bBoss = true;
		info.fDefaultModeSpeed = 0.35f;

		info.fHP = info.fMaxHP = 600;
		info.fDetectRange = 10.0f;
	
		// Bullets serves Fire, Fire_FromHand and ProcMiniBoom together, and Fire_FromHand frees
		// the whole pool each time it starts.
		Bullets.Init(200,MyOriBullets[0],null);
		throns.Init(4,MyOriBullets[1], null);
		minis.Init(5, MyOriBullets[2], null);
		base.Init();

		ComeAnim(new System.Func<IEnumerator>[] { Idle, StateMachine, CheckBossTreeState });
	}

	public override void CancelAllState()
	{
		// 현재 진행중이던 상태 종료
		CancelCurrentState();

		foreach (Coroutine useds in liUsedCoroutines)
			StopCoroutine(useds);
		liUsedCoroutines.Clear();
	}

	//--------------------------------------------------------------------------------------------
	//						파일에서 읽어서 리스트 채워야 합니다 
	//--------------------------------------------------------------------------------------------
	public override void ActionBeforeDie()
	{
		Bullets.AllFree();
		throns.AllFree();
		minis.AllFree();
	}

	protected override void MakeMonstersSequence()
	{
		// Each LoadData.liSeq string becomes one step list in info.liSeq. Items are
		// comma-separated and shaped like "(key:value)": the first character is dropped from the
		// key, and the value ends at ')'. For "(A:2.5)" this gives key "A" and value 2.5, parsed
		// with the invariant culture so '.' is the decimal point under any locale.
		for (int p = 0; p < LoadData.liSeq.Count; p++)
		{
			List<string> splittem = new List<string>(LoadData.liSeq[p].Split(','));
			List<KeyValuePair<MonsterPattern, ObscuredFloat>> kvp = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
			for (int i = 0; i < splittem.Count; i++)
			{
				// Empty items, such as one after a trailing comma, are skipped; an item without
				// ':' or ')' makes the ps[1] access or Substring throw.
				if (splittem[i].Length > 0)
				{
					// 배경 긴 문자열에서
					string[] ps = splittem[i].Split(new char[] {':' });
					// 타입 -
					string key0 = ps[0].Substring(1, ps[0].Length - 1);
					// 확률 뒤에붙은타입 -)
					float val0 = float.Parse(ps[1].Substring(0, ps[1].IndexOf(')')), System.Globalization.CultureInfo.InvariantCulture);
					// An unknown key still takes its slot, mapped to NonePattern, so the values
					// keep their positions.
					if (dicKorPatterns.ContainsKey(key0))
					{
						kvp.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[key0], val0));
					}
					else
						kvp.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), val0));
				}
			}
			info.liSeq.Add(kvp);
		}
	}

	protected override void ApplyData()
	{
		if (LoadData.liPattern_Kor.Count >= 0)
		{
			Dictionary<string, MonsterPattern> monsterdatas = new Dictionary<string, MonsterPattern>();

			// Keys must be registered before MakeMonstersSequence runs, because it looks up each
			// parsed key here. Dictionary.Add throws on a key that is already present.
			dicKorPatterns.Add("나뭇잎5갈래", new MonsterPattern(Fire));

			dicKorPatterns.Add("팔직선공격", new MonsterPattern(Streight));
			dicKorPatterns.Add("팔휘적휘적", new MonsterPattern(FakeAttack));
			dicKorPatterns.Add("작은나무소환", new MonsterPattern(MiniMini));

			MakeMonstersSequence();
		}
	}

	//--------------------------------------------------------------------------------------------
	//						코루틴 함수
	//--------------------------------------------------------------------------------------------
	IEnumerator Idle()
	{
		// Plays clip 2, then sets the Animator's idle flag 1.5 seconds later.
		GetComponent<CustomSoundSource>().Play(2);

		yield return new WaitForSeconds(1.5f);

		GetComponent<Animator>().SetBool("idle", true);
	}

	IEnumerator CheckBossTreeState()
	{
		while(true)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Fires no bullets; holds ATTACK for about 2.3 seconds (0.3 + 1.5 + 0.5) and plays clip 0
	/// twice.
	/// </summary>
	IEnumerator Streight(float _during)
	{
		info.nState = STATE.ATTACK;
		GetComponent<Animator>().SetBool("att1", true);

		yield return new WaitForSeconds(0.3f);

		GetComponent<CustomSoundSource>().Play(0);

		yield return new WaitForSeconds(1.5f);

		GetComponent<CustomSoundSource>().Play(0);

		yield return new WaitForSeconds(0.5f);

		info.nState = STATE.IDLE;
		GetComponent<Animator>().SetBool("att1", false);
			procCurrPattern = null;
	}

	IEnumerator FakeAttack(float _during)
	{
		info.nState = STATE.ATTACK;
		GetComponent<Animator>().SetBool("att2", true);

		// Fire_FromHand runs alongside this coroutine, so the sweep from Weapon proceeds while the
		// sound steps continue; the second sweep, from "Weapon (1)", starts about 2 seconds in
		// (0.3 + 0.1 + 1.6).
		StartCoroutine(Fire_FromHand(transform.Find("Weapon").gameObject));

		yield return new WaitForSeconds(0.3f);

		GetComponent<CustomSoundSource>().Play(0);

		yield return new WaitForSeconds(0.1f);

		GetComponent<CustomSoundSource>().Play(0);

		yield return new WaitForSeconds(1.6f);

		StartCoroutine(Fire_FromHand(transform.Find("Weapon (1)").gameObject));


		GetComponent<CustomSoundSource>().Play(0);

		yield return new WaitForSeconds(0.1f);

		GetComponent<CustomSoundSource>().Play(0);

		yield return new WaitForSeconds(0.2f);

		info.nState = STATE.IDLE;
		GetComponent<Animator>().SetBool("att2", false);
		procCurrPattern = null;
	}

	IEnumerator MiniMini(float _during)
	{
		float timer = 0;
		float mtimer = 1f;

		WaitForSeconds wait = new WaitForSeconds(mtimer / 5f);

		// Rotating info.vDir by 45, 30, 0, -30 and -45 degrees gives a five-way fan.
		Quaternion[] dirs =
{
			Quaternion.Euler(0,0,45),
			Quaternion.Euler(0,0,30),
			Quaternion.Euler(0,0,0),
			Quaternion.Euler(0,0,-30),
			Quaternion.Euler(0,0,-45)
		};

		info.nState = STATE.ATTACK;

		// Each pass launches five trees, waits 0.2 seconds and adds mtimer/5 = 0.2 to timer,
		// giving roughly five volleys over one second.
		while (timer < mtimer)
		{
			for (int i = 0; i < 5; i++)
			{
				GameObject bullet = minis.Alloc();
				if (bullet)
				{
					bullet.GetComponent<MiniTree>().owner = gameObject;
					bullet.transform.position = transform.position;
					bullet.transform.rotation = Quaternion.Euler(0, 0, dirs[i].z + transform.rotation.z);
					bullet.GetComponent<MiniTree>().Init();

					// Multiplying a Quaternion by a vector rotates info.vDir by the fan angle.
					// Trees start at 2.5 units per second, and MiniTree.Targeting then steers
					// them.
					bullet.GetComponent<LinearMovable>().velocity = (dirs[i] * info.vDir).normalized * 2.5f;

				}

			}

			yield return wait;

			timer += mtimer / 5f;
		}
		info.nState = STATE.IDLE;

		procCurrPattern = null;
	}


	IEnumerator Fire(float _during)
	{
		// The attack animation runs for 1.5 seconds before info.nState becomes ATTACK, so during
		// that warm-up the state is still whatever it was.
		GetComponent<Animator>().SetBool("att3", true);

		yield return new WaitForSeconds(1.5f);

		float timer = 0;
		float mtimer = 1f;

		WaitForSeconds wait = new WaitForSeconds(mtimer/5f);

		Quaternion[] dirs =
		{
			Quaternion.Euler(0,0,45),
			Quaternion.Euler(0,0,30),
			Quaternion.Euler(0,0,0),
			Quaternion.Euler(0,0,-30),
			Quaternion.Euler(0,0,-45)
		};

		info.nState = STATE.ATTACK;
		while ( timer < mtimer)
		{
			GetComponent<CustomSoundSource>().Play(1);

			for(int i=0; i<5; i++)
			{
				GameObject bullet = Bullets.Alloc();
				if (bullet)
				{
					Vector2 dir = (dirs[i] * info.vDir).normalized;

					// Vector2.Angle returns only 0 to 180, so directions below the x axis map to
					// 360 minus that angle; (0,-1) gives 90 and becomes 270, turning the bullet to
					// face its travel direction.
					float angle = dir.y > 0 ? Vector2.Angle(Vector2.right, dir) : 360 - Vector2.Angle(Vector2.right, dir);
					bullet.GetComponent<BulletCtrl>().Pool = Bullets;
					bullet.GetComponent<BulletCtrl>().Owner = gameObject;
					bullet.transform.position = transform.position;
					bullet.transform.rotation = Quaternion.Euler(0, 0, angle);

					bullet.GetComponent<LinearMovable>().velocity = dir * 7f;

				}

			}

			yield return wait;

			timer +=mtimer/5f;
		}
		GetComponent<Animator>().SetBool("att3", false);
		info.nState = STATE.IDLE;
		procCurrPattern = null;
	}

	IEnumerator FieldAttack(float _during)
	{
		// Timer takes the values 0, 0.5, 1.0 and 1.5, so four thorns appear at the target's
		// position half a second apart. One more wait follows, then AllFree removes them together.
		float timer = 0;
		float mtimer = 2f;

		WaitForSeconds wait = new WaitForSeconds(0.5f);

		info.nState = STATE.ATTACK;
		while (timer < mtimer)
		{
			GameObject Thron = throns.Alloc();
			if (Thron)
			{
				Thron.GetComponent<TreeThron>().owner = gameObject;
				Thron.transform.position = Target.transform.position;
				Thron.transform.rotation = Quaternion.Euler(0, 0, 0);
				Thron.GetComponent<LinearMovable>().velocity = Vector2.zero;
				Thron.GetComponent<TreeThron>().Init();
			}

			yield return wait;
			timer += 0.5f;
		}
		yield return wait;
		throns.AllFree();

		info.nState = STATE.IDLE;

		procCurrPattern = null;
	}

	IEnumerator Fire_FromHand(GameObject _from)
	{
		WaitForSeconds wait = new WaitForSeconds(0.01f);
		WaitForSeconds ratio = new WaitForSeconds(0.01f);
		int nSCount = 6;
		int nRow = 5;
		// slice is 90/6 = 15 degrees, so one row leaves at offsets 45, 30, 15, 0, -15 and -30 from
		// info.vDir; row j shifts the whole row by j*3 degrees.
		float slice = 90 / (float)nSCount;

		// Freeing the whole Bullets pool also takes back bullets still in flight from Fire or
		// ProcMiniBoom.
		Bullets.AllFree();

		for (int j = 0; j<nRow; j++)
		{
			for (int i = 0; i < nSCount; i++)
			{
				float rot = slice * i;
				GameObject bullet = Bullets.Alloc();
				Quaternion a = Quaternion.Euler(0, 0, 45 - (rot + ((j)*slice / 5f)));
				if (bullet)
				{
					Vector2 dir = ((a) * info.vDir);
					float angle = dir.y > 0 ? Vector2.Angle(Vector2.right, dir) : 360 - Vector2.Angle(Vector2.right, dir);
					bullet.GetComponent<BulletCtrl>().Pool = Bullets;
					bullet.GetComponent<BulletCtrl>().Owner = gameObject;
					bullet.transform.position = _from.transform.position;
					bullet.transform.rotation = Quaternion.Euler(0, 0, angle);
					bullet.GetComponent<LinearMovable>().velocity = dir.normalized * 8f;

				}
				// A 0.01-second wait per bullet makes each row sweep across rather than appear at
				// once; 5 rows of 6 give 30 bullets.
				yield return ratio;
			}
			yield return wait;

		}
	}

	IEnumerator ProcMiniBoom(Vector2 _mini)
	{
		WaitForSeconds wait = new WaitForSeconds(0.1f);
		WaitForSeconds ratio = new WaitForSeconds(0.05f);
		int nSCount = 4;
		int row = 5;
		// slice is 90 degrees, so each row fires four bullets in a cross, and row j turns the
		// cross by j*18 degrees, giving offsets from 0 to 72 over the five rows.
		float slice = 360 / (float)nSCount;

		for (int j = 0; j<row; j++)
		{
			for (int i = 0; i < nSCount; i++)
			{
				float rot = slice * i;
				GameObject bullet = Bullets.Alloc();
				Quaternion a = Quaternion.Euler(0, 0, (rot + ((j)*slice / 5f)));
				if (bullet)
				{
					Vector2 dir = ((a) * Vector2.right);
					float angle = dir.y > 0 ? Vector2.Angle(Vector2.right, dir) : 360 - Vector2.Angle(Vector2.right, dir);
					bullet.GetComponent<BulletCtrl>().Pool = Bullets;
					bullet.GetComponent<BulletCtrl>().Owner = gameObject;
					// Bullets start at the position passed in by MiniTree, not at the boss.
					bullet.transform.position = _mini;
					bullet.transform.rotation = Quaternion.Euler(0, 0, angle);
					bullet.GetComponent<LinearMovable>().velocity = dir.normalized * 3.5f;

				}
				yield return ratio;
			}
			yield return wait;

		}

	}
	//--------------------------------------------------------------------------------------------
	//						객체 외부 요청 함수
	//--------------------------------------------------------------------------------------------
	public void MiniBoom(Vector2 _mini)
	{
		// The burst runs as a coroutine of the boss, so freeing or deactivating the small tree
		// that asked for it does not stop it.
		StartCoroutine(ProcMiniBoom(_mini));
	}
}

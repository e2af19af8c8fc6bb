/*
 * Stationary boss that fires three bullet patterns from separate pools. Awake fills the pools as
 * coroutines, and Init starts the state machine plus a per-frame loop that pins the boss and
 * reports damage to AppData.fDamageToLoonGolem. ApplyData maps the three pattern names to
 * Attack1–3 before building the timed sequence from LoadData strings. Each attack sets nState to
 * 2, drives an animator flag, starts a spawner coroutine and clears procCurrPattern to hand
 * control back.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary> 
/// 몬스터 : 달테우리 
/// </summary>
public class LoonGolemCtrl : MonsterBase
{
	private ObjectPool Bullet2s = new ObjectPool();
	private ObjectPool Bullet3s = new ObjectPool();

	/// <summary>
	/// Cumulative damage already added to AppData, so each frame only the increase is reported.
	/// </summary>
	public float fYourDmg;
	public GameObject FirePos_L; // 원형 발사체 발사 위치1
	public GameObject FirePos_R; // 원형 발사체 발사 위치2

	/// <summary>
	/// Pool sizes match what each attack spends: 28 for two half-circle volleys per side, 30 for
	/// three waves, 20 for ten eye pairs.
	/// </summary>
	private void Awake()
	{
		StartCoroutine(Bullets.InitAsync(28, 28, MyOriBullets[0], null, null));
		StartCoroutine(Bullet2s.InitAsync(30, 30, MyOriBullets[1], null, null));
		StartCoroutine(Bullet3s.InitAsync(20, 20, MyOriBullets[2], null, null));
	}

	#region 초기화
	public override void Init()
	{
		info.fDefaultModeSpeed = 0.0f;
		info.fHP = info.fMaxHP = 100000000;
		info.bBoss = true;
		base.Init();

		// Reassigned after base.Init so zero speed and the huge HP hold whatever base.Init set.
		info.fDefaultModeSpeed = 0.0f;
		info.fHP = info.fMaxHP = 100000000;
		ComeAnim(new Func<IEnumerator>(StateMachine), new Func<IEnumerator>(CheckLoonState));

		SoundManager.Instance.Play("sfx_daily_lunegolem_voice_01");
	}

	/**
	* @brief 몬스터 전부 스탑시키는 함수
	* @detail 맵 이동 시 몬스터가 계속 움직이는 이슈로 인해 작성
	*  		  - 참조 사항 : ActionBeforeDie
	*/
	public override void CancelAllState()
	{
		CancelCurrentState();
		foreach (Coroutine elem in liUsedCoroutines)
		{
			StopCoroutine(elem);
		}
		liUsedCoroutines.Clear();
	}

	/** @brief 자신 비활성화 하기 전에 실행 되는 함수 */
	public override void ActionBeforeDie()
	{
		if (Bullets != null)
		{
			Bullets.AllFree(); // 군집화 시킨 Bullets 전부 가둬요
		}
		if (Bullet2s != null)
		{
			Bullet2s.AllFree(); // 군집화 시킨 Bullets 전부 가둬요
		}
		if (Bullet3s != null)
		{
			Bullet3s.AllFree(); // 군집화 시킨 Bullets 전부 가둬요
		}
	}
	#endregion

	#region 패턴

	#region Sequence 채우기
	protected override void MakeMonstersSequence()
	{
		for (int i = 0; i < LoadData.liSeq.Count; ++i)
		{
			List<string> liOriData = new List<string>(LoadData.liSeq[i].Split(','));
			List<KeyValuePair<MonsterPattern, ObscuredFloat>> liKeyMonster = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();

			for (int j = 0; j < liOriData.Count; ++j)
			{
				// Tokens look like "(Name:2.5)": the first character is dropped for the name and
				// 2.5 is parsed with invariant culture. Empty tokens, such as after a trailing
				// comma, are skipped; unknown names become NonePattern with the same duration.
				if (liOriData[j].Length > 0)
				{
					string[] sPattern = liOriData[j].Split(':');
					string sPatternName = sPattern[0].Substring(1, sPattern[0].Length - 1);
					float fTime = float.Parse(sPattern[1].Substring(0, sPattern[1].IndexOf(')')), CultureInfo.InvariantCulture);
					if (dicKorPatterns.ContainsKey(sPatternName))
					{
						liKeyMonster.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(dicKorPatterns[sPatternName], fTime));
					}
					else
					{
						liKeyMonster.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(NonePattern), fTime));
					}
				}
			}
			info.liSeq.Add(liKeyMonster);
		}
	}
	/** @brief 객체 데이터 적용 */
	protected override void ApplyData()
	{
		// Must run once per instance, since Dictionary.Add throws on an existing name, and the
		// names must be registered before MakeMonstersSequence looks them up.
		if (LoadData.liPattern_Kor.Count >= 0)
		{
			dicKorPatterns.Add("연속공격", new MonsterPattern(Attack1));
			dicKorPatterns.Add("충격파", new MonsterPattern(Attack2));
			dicKorPatterns.Add("눈에서빔", new MonsterPattern(Attack3));

			MakeMonstersSequence();
		}
	}
	#endregion

	/** 몬스터의 상태를 나타낼 코루틴 */
	IEnumerator CheckLoonState()
	{
		float diffHp = 0;
		while (true)
		{
			// Position, rotation and direction are forced every frame, so the boss stays at (0,
			// 4.4) facing down whatever patterns or physics do.
			info.vDir = Vector2.down;
			transform.rotation = Quaternion.Euler(0, 0, -90);
			transform.position = new Vector3(0, 4.4f, 0);
			yield return null;
			// Damage is ceiled, then diffed against the last total: if damage goes from 10 to
			// 12.5, it rounds to 13 and 3 is added.
			diffHp = (float)info.fMaxHP - info.fHP;
			diffHp = Mathf.Ceil(diffHp);
			AppData.fDamageToLoonGolem += diffHp - fYourDmg;
			this.fYourDmg = diffHp;
		}
	}
	/** LoonGolem 연속공격 */
	IEnumerator Attack1(float _during)
	{
		info.nState = 2;

		// A full recall happens only when more than 28 are in use; otherwise earlier bullets keep
		// flying.
		if (Bullets.GetUsingCount() > 28)
		{
			Bullets.AllFree();
		}
		GetComponent<Animator>().SetBool("att1", true);
		// The pattern's length is fixed by these waits, 2.9 s in total, and does not use _during.
		yield return new WaitForSeconds(1.3f);
		StartCoroutine(HalfCircle(FirePos_L));
		yield return new WaitForSeconds(0.3f);
		StartCoroutine(HalfCircle(FirePos_R));
		yield return new WaitForSeconds(1.3f);

		GetComponent<Animator>().SetBool("att1", false);
		info.nState = 1;
		procCurrPattern = null;
	}
	/** LoonGolem 충격파 */
	IEnumerator Attack2(float _during)
	{
		info.nState = 2;

		// Recalling first gives each wave the full pool of 30 it needs.
		Bullet2s.AllFree();
		GetComponent<Animator>().SetBool("att2", true);
		yield return new WaitForSeconds(1.3f);
		StartCoroutine(Wave());
		yield return new WaitForSeconds(0.7f);

		GetComponent<Animator>().SetBool("att2", false);
		info.nState = 1;
		procCurrPattern = null;
	}
	/** LoonGolem 눈에서빔 */
	IEnumerator Attack3(float _during)
	{
		info.nState = 2;

		Bullet3s.AllFree();
		GetComponent<Animator>().SetBool("att3", true);
		yield return new WaitForSeconds(0.3f);
		StartCoroutine(EyeBullet());
		yield return new WaitForSeconds(1.3f);

		GetComponent<Animator>().SetBool("att3", false);
		info.nState = 1;
		procCurrPattern = null;
	}
	
	IEnumerator HalfCircle(GameObject _firepos)
	{
		// Seven directions from -45 to +45 degrees in 15-degree steps around the line toward (0,
		// -1.25), fired twice 0.25 s apart.
		float sdeg = -45;
		float slice= 15;

		Vector2 firepos_dir = (new Vector3(0, -1.25f, 0) - _firepos.transform.position).normalized;

		for (int j = 0; j < 2; ++j)
		{
			SoundManager.Instance.Play("sfx_mon_attack_dia_02");
			for (int i = 0; i < 7; ++i)
			{
				float fdeg = sdeg + (slice * i);
				Vector2 dir = (Quaternion.Euler(0, 0, fdeg) * firepos_dir);
				// Vector2.Angle is unsigned, 0 to 180, so downward directions map to 360 minus it:
				// (0,-1) gives 90 and then 270.
				float f_z = dir.y < 0.0f ? 360.0f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
				GameObject elem = Bullets.Alloc();
				if (elem)
				{
					elem.transform.position = _firepos.transform.position;
					elem.transform.rotation = Quaternion.Euler(0, 0, f_z);
					elem.GetComponent<BulletCtrl>().Pool = Bullets;
					elem.GetComponent<BulletCtrl>().Owner = gameObject;
					elem.GetComponent<LinearMovable>().velocity = (dir * 7.0f);
				}
			}
			yield return new WaitForSeconds(0.25f);
		}
	}
	IEnumerator Wave()
	{
		// Angles from -180 to -18 in 18-degree steps give a ten-bullet fan over the lower half,
		// fired three times 0.5 s apart from (0, 2.5).
		float sdeg = -180;
		float slice = 18;
		for (int j = 0; j < 3; ++j)
		{
			SoundManager.Instance.Play("sfx_mon_attack_one_02");
			for (int i = 0; i < 10; ++i)
			{
				float fdeg = sdeg + (slice * i);
				Vector2 dir = (Quaternion.Euler(0, 0, fdeg) * Vector2.right);
				float f_z = dir.y < 0.0f ? 360.0f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
				GameObject elem = Bullet2s.Alloc();
				if (elem)
				{
					elem.transform.position = new Vector3(0f, 2.5f, 0);
					elem.transform.rotation = Quaternion.Euler(0, 0, f_z);
					elem.GetComponent<BulletCtrl>().Pool = Bullet2s;
					elem.GetComponent<BulletCtrl>().Owner = gameObject;
					elem.GetComponent<LinearMovable>().velocity = (dir * 5.0f);
					StartCoroutine((StopAndGo(elem, 0.1f, 0.1f, elem.GetComponent<LinearMovable>().velocity)));
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	IEnumerator StopAndGo(GameObject _who, float _delay1, float _delay2, Vector2 _orivel)
	{
		// Multipliers apply to the launch velocity passed in, so a speed of 5 becomes 1.25 and
		// then 5.75.
		yield return new WaitForSeconds(_delay1);
		_who.GetComponent<LinearMovable>().velocity = _orivel * 0.25f;
		yield return new WaitForSeconds(_delay2);
		_who.GetComponent<LinearMovable>().velocity = _orivel * 1.15f;
	}
	/** 직선 광선 발사 (눈)*/
	IEnumerator EyeBullet()
	{
		// Children are found by name on each call, so the Head, eye_l and eye_r children must
		// exist.
		GameObject Head = transform.Find("Head").gameObject;
		GameObject eye_l = Head.transform.Find("eye_l").gameObject;
		GameObject eye_r = Head.transform.Find("eye_r").gameObject;
		for (int i = 0; i < 10; ++i)
		{
			// Read on every shot, so the beams follow the head's current animated rotation.
			Vector2 dir = Head.transform.right;
			float f_z = dir.y < 0.0f ? 360.0f - Vector2.Angle(Vector2.right, dir) : Vector2.Angle(Vector2.right, dir);
			Vector2 dir2 = Quaternion.Euler(0, 0, f_z) * Vector2.right;
			GameObject elem = Bullet3s.Alloc();
			GameObject elem2 = Bullet3s.Alloc();
			if (elem && elem2)
			{
				SoundManager.Instance.Play("sfx_mon_attack_stick_02");
				elem.transform.position = eye_l.transform.position;
				elem2.transform.position = eye_r.transform.position;
				elem.transform.rotation = Quaternion.Euler(0, 0, f_z);
				elem2.transform.rotation = Quaternion.Euler(0, 0, f_z);
				elem.GetComponent<BulletCtrl>().Pool = Bullet3s;
				elem2.GetComponent<BulletCtrl>().Pool = Bullet3s;
				elem.GetComponent<BulletCtrl>().Owner = gameObject;
				elem2.GetComponent<BulletCtrl>().Owner = gameObject;
				elem.GetComponent<LinearMovable>().velocity = (dir2 * 10.0f);
				elem2.GetComponent<LinearMovable>().velocity = (dir2 * 10.0f);
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	#endregion
}

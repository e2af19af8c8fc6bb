/*
 * Drives a large bee enemy that moves along its facing direction, backs away, and launches a
 * spinning projectile that sprays rings of eight bullets. Init prepares the Bullets pool from
 * MyOriBullets[0] for that projectile and the fla pool from MyOriBullets[1] for its spray, then
 * passes StateMachine and CheckArcState to ComeAnim. While the player is detected, CheckArcState
 * keeps swapping procCurrPattern between Fire and RunAway. The ATTACK state and bRunAway flag that
 * those patterns set are what keep CheckArcState from swapping them out midway. Fire starts
 * Flower, which keeps spraying until it is stopped from outside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 큰벌. 탄막
/// 랜덤으로 플레이어 부근에 이동. 공격시 정지
/// 일정 시간 후 탄을 발사하는 형식
/// 투사체는 8갈래로 퍼지도록합니다
/// </summary>
public class BigBee2Ctrl : MonsterBase
{
	/// <summary>
	/// Holds the eight-way spray bullets; Flower allocates from it and hands it to each
	/// BigBeeBullet3Ctrl as its Pool, so they are returned here.
	/// </summary>
	private ObjectPool fla = new ObjectPool();

	/// <summary>
	/// Handle of the running Flower coroutine, kept so CheckArcState can stop it when the
	/// projectile pool reports slot 0 inactive.
	/// </summary>
	Coroutine procFlower;
	public override void Init()
	{
		info.fDefaultModeSpeed = 0.85f;
		info.fHP = info.fMaxHP = 60.0f;

		Bullets.Init(1, MyOriBullets[0], null);
		StartCoroutine(fla.InitAsync(24, 24, MyOriBullets[1], null, null));

		base.Init();

		ComeAnim(new System.Func<IEnumerator>[] { StateMachine, CheckArcState });
	}

	public override void CancelAllState()
	{
		// 현재 진행중이던 상태 종료
		CancelCurrentState();

		// Stops every coroutine recorded in liUsedCoroutines, then empties the list so the next
		// call starts from a fresh set of handles.
		foreach (Coroutine useds in liUsedCoroutines)
			StopCoroutine(useds);
		liUsedCoroutines.Clear();
	}

	public override void ActionBeforeDie()
	{
		// Returns the projectile and the spray bullets to their pools so they do not stay in play
		// after death.
		Bullets.AllFree();
		fla.AllFree();
	}

	protected override void MakeMonstersSequence()
	{
		List<KeyValuePair<MonsterPattern, ObscuredFloat>> kvp = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
		kvp.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(TargetHomming), 2.5f));
		kvp.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(new MonsterPattern(Fire), 1.5f));
		info.liSeq.Add(kvp);
	}


	protected override void ApplyData()
	{
	}

	//--------------------------------------------------------------------------------------------
	//						상태 함수
	//--------------------------------------------------------------------------------------------
	IEnumerator CheckArcState()
	{
		while (true)
		{
			// Every frame while detected, and not already running away or attacking, the running
			// pattern is dropped and a new one is picked at random.
			if (info.bDetected && info.bRunAway == false && info.nState != STATE.ATTACK)
			{
				if (procCurrPattern != null)
				{
					StopCoroutine(procCurrPattern);
					procCurrPattern = null;
				}
				// Random.Range with int bounds excludes the upper bound, so this picks 0 or 1.
				// Case 0 only fires while the bee is in RUN; otherwise the old pattern has just
				// been stopped and nothing replaces it until a later frame.
				switch (Random.Range(0, 2))
				{
					case 0:
						if (info.nState == STATE.RUN)
							procCurrPattern = StartCoroutine(Fire(1.5f));
						break;
					case 1:
						if (info.bRunAway == false)
							procCurrPattern = StartCoroutine(RunAway(1.5f));
						break;
				}
			}
			// Flower never ends by itself, so it is stopped here as soon as Bullets.IsActive(0)
			// reports false.
			if (procFlower != null)
				if (!Bullets.IsActive(0))
					StopCoroutine(procFlower);
			yield return null;
		}
	}

	//--------------------------------------------------------------------------------------------
	//						코루틴 함수
	//--------------------------------------------------------------------------------------------
	IEnumerator TargetHomming(float _during)
	{
		float timer = 0;

		info.nState = STATE.RUN;

		while (timer < _during)
		{
			// Moves at fRunSpeed units per second along info.vDir; with _during 2.5 and a speed of
			// 2, the bee travels 5 units.
			transform.position += (Vector3)(info.vDir * info.fRunSpeed * Time.deltaTime);

			timer += Time.deltaTime;

			yield return null;
		}
		procCurrPattern = null;
	}

	IEnumerator RunAway(float _during)
	{
		// Only retreats while the player is detected; otherwise it goes straight to clearing
		// bRunAway and procCurrPattern.
		if (info.bDetected)
		{
			float timer = 0;
			info.bRunAway = true;
			info.nState = STATE.RUN;

			while (timer < _during)
			{
				transform.position += (Vector3)(-info.vDir * info.fRunSpeed * Time.deltaTime);
				timer += Time.deltaTime;

				yield return null;
			}
		}
		// Resetting bRunAway here is what lets CheckArcState pick a new pattern again.
		info.bRunAway = false;
		procCurrPattern = null;
	}

	IEnumerator Fire(float _during)
	{
		// When not attackable, waits one frame and releases procCurrPattern without touching the
		// state or the animation.
		if (IsAttackableState() == false)
		{
			yield return null;
			procCurrPattern = null;
			yield break;
		}

		info.nState = STATE.ATTACK;

		GetComponent<Animator>().SetBool("att", true);

		yield return new WaitForSeconds(0.2f);

		// When Alloc gives no object, no projectile or spray starts, but the attack still ends
		// normally below.
		GameObject bullet = Bullets.Alloc();
		if (bullet)
		{
			bullet.GetComponent<BigBeeBullet2Ctrl>().Pool = Bullets;
			bullet.GetComponent<BigBeeBullet2Ctrl>().Owner = gameObject;

			bullet.transform.position = transform.Find("Weapon").position;
			bullet.transform.rotation = transform.rotation;

			// The spin matters because Flower reads this Rigidbody2D rotation to offset each
			// spray, so successive rings come out turned relative to one another.
			bullet.GetComponent<Rigidbody2D>().angularVelocity = 360;
			bullet.GetComponent<LinearMovable>().velocity = info.vDir * 5.04f;
			procFlower = StartCoroutine("Flower", bullet); // by name, so BigBeeBullet2Ctrl's StopCoroutine("Flower") reaches it
		}
		yield return null;

		info.nState = STATE.IDLE;
		GetComponent<Animator>().SetBool("att", false);


		procCurrPattern = null;
	}

	IEnumerator Flower(GameObject _b)
	{
		while (true)
		{
			yield return new WaitForSeconds(1f);

			// Checks the projectile once per second; when the check fails, that round is skipped
			// but the loop keeps waiting.
			if (_b)
			{
				float slice = 45;
				SoundManager.Instance.Play("sfx_mon_attack_one_01");

				for (int i = 0; i < 8; i++)
				{
					GameObject bullet = fla.Alloc();
					if (bullet)
					{
						// Eight shots 45 degrees apart cover a full circle, offset by the
						// projectile's current rotation; at rotation 30 they leave at 30, 75, 120
						// and so on up to 345 degrees.
						float rot = slice * i + _b.GetComponent<Rigidbody2D>().rotation;
						Vector2 dir = (Quaternion.Euler(0, 0, rot) * Vector2.right).normalized;
						bullet.GetComponent<BigBeeBullet3Ctrl>().Owner = gameObject;
						bullet.GetComponent<BigBeeBullet3Ctrl>().Pool = fla;

						bullet.transform.position = _b.transform.position;
						bullet.transform.rotation = Quaternion.Euler(0, 0, rot);
						bullet.GetComponent<LinearMovable>().velocity = dir * 4.2f;
					}
				}
			}
		}
	}

}

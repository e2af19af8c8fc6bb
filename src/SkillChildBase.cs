/*
 * Base for pooled child objects of a skill. SetParentInfo links a child to its owner, pool, skill
 * and controller, and resets bDone. A distance or timer watcher later ends the child through
 * ActionBeforeDispose, which waits a frame, marks it done and frees it to its pool.
 */
using System.Collections;
using UnityEngine;

public abstract class SkillChildBase : MonoBehaviour
{
	public GameObject Owner;
	public ObjectPool Pool;
	public SkillBaseCtrl Skill;
	public SkillCtrl Ctrl;

	public bool bDone = false;
	Coroutine procCheck = null;

	public void SetParentInfo(GameObject _owner, ObjectPool _pool, SkillBaseCtrl _skill, SkillCtrl _ctrl)
	{
		Owner = _owner;
		Pool = _pool;
		Skill = _skill;
		Ctrl = _ctrl;
		bDone = false;
	}

	/// <summary>
	/// Drops the watcher handle when the object is disabled so a later watcher start does not stop
	/// a stale coroutine.
	/// </summary>
	private void OnDisable()
	{
		if (procCheck != null)
			StopCoroutine(procCheck);
		procCheck = null;
	}

	public virtual IEnumerator ProcActionBeforeDispose()
	{
		// Waits one frame before marking the child done and freeing it.
		yield return null;

		bDone = true;

		if (Pool != null)
		{
			Pool.Free(gameObject);
		}
	}

	public void ActionBeforeDispose()
	{
		StartCoroutine(ProcActionBeforeDispose());
	}

	public void CheckDisposeDistance(float _dist)
	{
		// Only one watcher runs at a time; starting either kind replaces the previous one.
		if (procCheck != null)
			StopCoroutine(procCheck);
		procCheck = StartCoroutine(Checker_Distance(_dist));
	}

	public void CheckDisposeTimer(float _mtimer)
	{
		if (procCheck != null)
			StopCoroutine(procCheck);
		procCheck = StartCoroutine(Checker_Timer(_mtimer));
	}

	IEnumerator Checker_Distance(float _dist)
	{
		while (true)
		{
			// Without an owner or pool the check is skipped and tried again next frame rather than
			// ending.
			if (Owner != null)
			{
				if (Pool != null)
				{
					if (Vector2.Distance(Owner.transform.position, transform.position) >= _dist)
					{
						ActionBeforeDispose();
						break;
					}
				}
			}
			yield return null;
		}

		procCheck = null;
	}

	IEnumerator Checker_Timer(float _mtimer)
	{
		yield return new WaitForSeconds(_mtimer);

		// If the owner or pool is missing when the time runs out, the child is not disposed.
		if (Owner != null)
		{
			if (Pool != null)
			{
				ActionBeforeDispose();
			}
		}

		procCheck = null;
	}
}

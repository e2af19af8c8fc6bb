/*
 * Base for pooled skill objects. It holds per-skill tuning values, frees itself back to its
 * controller's pool on disposal, builds a z rotation from the fire direction, and tracks child
 * objects through ChildPool.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

public abstract class SkillBaseCtrl : MonoBehaviour
{
	[Range(1, 10)]
	public int nLevel = 1;
	public StatusAilments.StatusAilmentsType eStatusAilmentsType = StatusAilments.StatusAilmentsType.StatusAilments_None;
	public int nStep = 1;
	public float[] DamageRatioSteps = new float[] { 0f, 1f, 1f, 1f, 1f, 1f };
	/// <summary>
	/// nStep counts from 1, so step 1 reads DamageRatioSteps[0]. A step of 0 or above the array
	/// length throws.
	/// </summary>
	public float fDamageRatio { get { return DamageRatioSteps[nStep - 1]; } }
	public int nElem;
	public int nCost = 1;
	public float fCoolTime;
	public string strName = "";
	public string strPrevLevelSkill = "none";
	public string strNextLevelSkill = "none";
	public Vector2 vSkillFireDir = Vector2.zero;

	public SkillCtrl Ctrl;
	public ObjectPool ChildPool;

	public GameObject Player;

	public abstract void Fire();
	public virtual void SkillDispose()
	{
		if (Ctrl != null)
			Ctrl.pool.Free(gameObject);
		// Element 4 skills leave the player's attack flag as it is.
		if (nElem != 4 && Ctrl != null)
			Ctrl.Player.GetComponent<PlayerCtrl>().info.bAtt = (ObscuredBool)false;
	}

	public Quaternion GetSkillRotation()
	{
		float angle = 0f;
		// Vector2.Angle is unsigned (0–180), so directions with y <= 0 are mirrored. For example,
		// (0,-1) gives 90, which becomes 270, and (1,0) gives 360.
		if (vSkillFireDir.y > 0)
		{
			angle = Vector2.Angle(Vector2.right, vSkillFireDir);
		}
		else
		{
			angle = 360f - Vector2.Angle(Vector2.right, vSkillFireDir);
		}

		return Quaternion.Euler(new Vector3(0f, 0f, angle));
	}

	public abstract IEnumerator CheckDisposePoint();

	/// <summary>
	/// Returns true only when every child has bDone set, and then clears all the flags so the next
	/// round counts again. An empty pool counts as done.
	/// </summary>
	public bool IsAllChildDone()
	{
		bool ret = false;

		int nCount = 0;
		for (int i = 0; i < ChildPool.Count; i++)
		{
			if (ChildPool.Get(i).GetComponent<SkillChildBase>().bDone)
				nCount++;
		}
		if (nCount >= ChildPool.Count)
		{
			ret = true;

			for (int i = 0; i < ChildPool.Count; i++)
			{
				ChildPool.Get(i).GetComponent<SkillChildBase>().bDone = false;
			}
		}

		return ret;
	}

	public virtual void Release()
	{
		if (ChildPool != null)
		{
			ChildPool.AllFree();
		}
	}
}

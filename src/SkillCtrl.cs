/*
 * Owns a pool of skill objects for one caster and launches them. Fire checks the caster's MP
 * against cost, takes pool slots in round-robin order, restarts a visible weapon glow and flags
 * the caster as attacking. It then sets the skill's step from saved state and calls the skill's
 * Fire. IsUsing reports whether any pooled object is active, and Release releases each skill's
 * children before freeing the whole pool.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public abstract class SkillCtrl
{
	public GameObject Player;
	public ObjectPool pool = new ObjectPool();
	public int cost;
	public float fCoolTime;
	public int level = 1;
	public string strUsed = "";

	/// <summary>
	/// Ever-increasing counter used for round-robin slot choice.
	/// </summary>
	int index;

	public abstract void Init();

	List<bool> liUse = new List<bool>();

	public void Release()
	{
		if (pool != null)
		{
			for (int i = 0; i < pool.Count; i++)
			{
				if (pool.Get(i) != null)
				{
					SkillBaseCtrl _skill = pool.Get(i).GetComponent<SkillBaseCtrl>();
					if (_skill)
						_skill.Release();
				}
			}

			pool.AllFree();
		}
	}

	public void Fire()
	{
		if (pool.Count > 0)
		{
			bool bAvailMana = false;
			// 0 means a Player-tagged caster and 1 an Enemy-tagged one. Any other tag leaves
			// bAvailMana false, so nothing fires.
			int player = 0;
			if (Player && Player.CompareTag("Player"))
			{
				player = 0;
				// Equal MP is enough, e.g. 3 MP passes a cost of 3 and fails a cost of 4.
				bAvailMana = (int)Player.GetComponent<PlayerCtrl>().info.nMP - cost >= 0;
			}
			else if (Player && Player.CompareTag("Enemy"))
			{
				player = 1;
				bAvailMana = Player.GetComponent<PvPAICtrl>().nMP - cost >= 0;
			}

			if (Player && bAvailMana)
			{
				// With 3 slots, successive calls allocate slots 0, 1, 2, 0, and so on.
				GameObject obj = pool.Alloc(index++ % pool.Count);
				if (obj)
				{
					// Two glow child names are checked, each paired with its own glow component
					// type.
					if (Player.transform.Find("Hand").Find("Weapon").Find("WeaponGlow"))
					{
						WeaponGlow _glow = Player.transform.Find("Hand").Find("Weapon").Find("WeaponGlow").gameObject.GetComponent<WeaponGlow>();
						if (_glow.gameObject.activeInHierarchy)
						{
							_glow.Init();
						}
					}
					else if (Player.transform.Find("Hand").Find("Weapon").Find("Weapon_Glow"))
					{
						WeaponGlow2 _glow = Player.transform.Find("Hand").Find("Weapon").Find("Weapon_Glow").gameObject.GetComponent<WeaponGlow2>();
						if (_glow.gameObject.activeInHierarchy)
						{
							_glow.Init();
						}
					}

					Player.GetComponent<PlayerCtrl>().info.bAtt = (ObscuredBool)true;

					if (player == 0)
					{
						Player.GetComponent<PlayerCtrl>().info.nCurrentElement = (ObscuredInt)obj.GetComponent<SkillBaseCtrl>().nElem;
						Player.GetComponent<PlayerCtrl>().bUseSkill = true;
					}
					else if (player == 1)
					{
						Player.GetComponent<PvPAICtrl>().playerctrl.bUseSkill = true;
					}

					// Element 4 skills keep their own nStep; others take it from saved state by
					// strName.
					if (obj.GetComponent<SkillBaseCtrl>().nElem != 4)
					{
						obj.GetComponent<SkillBaseCtrl>().nStep = AppData.GetSkillState(obj.GetComponent<SkillBaseCtrl>().strName);
					}

					// The skill's own Fire is what deducts MP, so the check above only gates the
					// launch.
					obj.GetComponent<SkillBaseCtrl>().Fire();
				}
			}
		}
	}

	public virtual bool IsUsing()
	{
		// The list takes its size on the first call and is then overwritten in place.
		if (liUse.Count == 0)
		{
			for (int i = 0; i < pool.Count; i++)
			{
				liUse.Add(pool.IsActive(i));
			}
		}
		else
		{
			for (int i = 0; i < pool.Count; i++)
			{
				liUse[i] = pool.IsActive(i);
			}
		}

		return liUse.IndexOf(true) > -1;
	}
}

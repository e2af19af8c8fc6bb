/*
 * Seeds the saved per-skill states with each listed skill at 0. It then builds a static table
 * linking each skill to the one before and after it in its element's six-step chain, and keeps the
 * object alive across scenes. Both tables are static, so they outlive any instance, and Instance
 * points at whichever instance woke last.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SkillStates : MonoBehaviour
{
	/// <summary>
	/// Maps a skill name to a two-entry array: [0] is the previous skill in its chain and [1] the
	/// next. "none" marks the chain ends, the same word SkillBaseCtrl uses as its default prev/next
	/// name.
	/// </summary>
	public static Dictionary<string, string[]> dicPrevNext = new Dictionary<string, string[]>();

	public Sprite[] skillicons;

	/// <summary>
	/// Set in Awake, so it holds the most recently woken instance.
	/// </summary>
	public static SkillStates Instance = null;

	void Awake()
	{
		Instance = this;
	}

	public void Init()
	{
		// The starting table and the chain are each only added while they are empty, so
		// existing levels are kept and a second Init does not hit duplicate keys.
		if(AppData.dicSkillState.Count == 0)
		{
			// 27 entries in all, each starting at 0. EnergyBalt, MoonBlade and Blink appear here
			// but in none of the chains below.
			AppData.dicSkillState.Add((ObscuredString)"EnergyBalt", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"MoonBlade", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"Blink", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"FireBolt", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"FireBall", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"FireArrow", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"FireWall", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"FireExplosion", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"FireBird", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"IceBolt", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"IceArrow", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"WaterShield", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"IceStrike", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"FrostField", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"WaterSpirit", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"LightingBolt", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"LightingBall", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"ChainLighting", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"ElectricShower", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"ElectricBlast", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"ThunderCalling", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"AirGun", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"WindBlade", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"BlowAttack", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"WindCutter", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"Accelerate", (ObscuredInt)0);
			AppData.dicSkillState.Add((ObscuredString)"Tornado", (ObscuredInt)0);
		}

		if(dicPrevNext.Count == 0)
		{

			// Fire chain: FireBolt, FireBall, FireArrow, FireWall, FireExplosion, FireBird. Each
			// entry's prev and next must agree with its neighbours' entries.
			dicPrevNext.Add("FireBolt", new string[] { "none", "FireBall" });
			dicPrevNext.Add("FireBall", new string[] { "FireBolt", "FireArrow" });
			dicPrevNext.Add("FireArrow", new string[] { "FireBall", "FireWall" });
			dicPrevNext.Add("FireWall", new string[] { "FireArrow", "FireExplosion" });
			dicPrevNext.Add("FireExplosion", new string[] { "FireWall", "FireBird" });
			dicPrevNext.Add("FireBird", new string[] { "FireExplosion", "none" });

			// Ice chain of six, from IceBolt to WaterSpirit, linked the same way.
			dicPrevNext.Add("IceBolt", new string[] { "none", "IceArrow" });
			dicPrevNext.Add("IceArrow", new string[] { "IceBolt", "WaterShield" });
			dicPrevNext.Add("WaterShield", new string[] { "IceArrow", "IceStrike" });
			dicPrevNext.Add("IceStrike", new string[] { "WaterShield", "FrostField" });
			dicPrevNext.Add("FrostField", new string[] { "IceStrike", "WaterSpirit" });
			dicPrevNext.Add("WaterSpirit", new string[] { "FrostField", "none" });

			// Lightning chain, from LightingBolt through ElectricShower to ThunderCalling. The
			// names match the skill classes that use this element.
			dicPrevNext.Add("LightingBolt", new string[] { "none", "LightingBall" });
			dicPrevNext.Add("LightingBall", new string[] { "LightingBolt", "ChainLighting" });
			dicPrevNext.Add("ChainLighting", new string[] { "LightingBall", "ElectricShower" });
			dicPrevNext.Add("ElectricShower", new string[] { "ChainLighting", "ElectricBlast" });
			dicPrevNext.Add("ElectricBlast", new string[] { "ElectricShower", "ThunderCalling" });
			dicPrevNext.Add("ThunderCalling", new string[] { "ElectricBlast", "none" });

			// Wind chain of six, from AirGun to Tornado.
			dicPrevNext.Add("AirGun", new string[] { "none", "WindBlade" });
			dicPrevNext.Add("WindBlade", new string[] { "AirGun", "BlowAttack" });
			dicPrevNext.Add("BlowAttack", new string[] { "WindBlade", "WindCutter" });
			dicPrevNext.Add("WindCutter", new string[] { "BlowAttack", "Accelerate" });
			dicPrevNext.Add("Accelerate", new string[] { "WindCutter", "Tornado" });
			dicPrevNext.Add("Tornado", new string[] { "Accelerate", "none" });
		}
	

		// Runs inside Init rather than Awake, so an instance that never gets Init is destroyed
		// with its scene.
		DontDestroyOnLoad(gameObject);
	}
}

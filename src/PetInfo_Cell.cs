/*
 * Serializable record of one pet for a user, holding its type, name, level and step, skill name
 * and text, and integer and float values for attack, ratios and cooldown, with no logic of its
 * own.
 */
using UnityEngine;
using Utility;


[System.Serializable]
public class PetInfo_Cell
{
    [SerializeField]
    public string UserID = "";
    [SerializeField]
    public int PetType = 0;
    [SerializeField]
    public string PetName = "";
    [SerializeField]
    public int PetLevel = 0;
    /// <summary>
    /// A string rather than a number, and nothing here parses it.
    /// </summary>
    [SerializeField]
    public string PetNext = "";
    [SerializeField]
    public int PetStep = 0;
    [SerializeField]
    public string PetSkillName = "";
    [SerializeField]
    public string PetSkillDst = "";
    [SerializeField]
    public int PetAddAttackStep = 0;
    [SerializeField]
    public int PetAddNormalRatioStep = 0;
    [SerializeField]
    public int PetAddCooldownStep = 0;
    [SerializeField]
    public float PetNormalRatio = 0;
    [SerializeField]
    public float PetSkillRatio = 0;
    [SerializeField]
    public float PetSkillRatioStep = 0;
    [SerializeField]
    public float PetCooltime = 0;
    [SerializeField]
    public float PetCooltimeStep = 0;
}

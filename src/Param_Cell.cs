/*
 * Serializable record of one item entry for a user, holding its index, id, upgrade, count,
 * critical value and the date it was obtained, kept as a string.
 */
using UnityEngine;
using Utility;


[System.Serializable]
public class Param_Cell
{
    [SerializeField]
    public string UserID = "";
    [SerializeField]
    public int ItemIdx = 0;
    [SerializeField]
    public int ItemID = 0;
    [SerializeField]
    public int ItemUpgrade = 0;
    [SerializeField]
    public int ItemCount = 0;
    [SerializeField]
    public string ItemGetDate = "";
    [SerializeField]
    public float ItemCritical = 0;
}

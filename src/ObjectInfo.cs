/*
 * Serializable per-object stats. The ObscuredInt, ObscuredFloat and ObscuredBool fields come from
 * an anti-cheat library that keeps values encoded in memory.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


[System.Serializable]
public class ObjectInfo
{
    public Vector2 vDir = Vector2.right;

    public ObscuredInt nState = 0;	// 0 : not moved, 1 : moved, 2 : attacked

    public ObscuredFloat fHP = 1;
    public ObscuredFloat fMaxHP = 10;
    public ObscuredFloat fAtt = 1;
    public ObscuredFloat fRunSpeed = 2.5f;

    public ObscuredFloat fDefaultModeSpeed = 2.5f;
    public ObscuredFloat fSlowModeSpeed = 1.25f;

    public ObscuredFloat fDetectRange = 5.0f;
    public ObscuredBool bDetected = false;

    public ObscuredBool bInLava = false;
}

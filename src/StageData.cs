/*
 * Serialized per-stage wave layout: each wave lists positions, editor data and type names, and the
 * stage-wide types used are kept separately.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageData : MonoBehaviour
{
    [System.Serializable]
    public class WaveData
    {
        public List<Vector2> liPosInWave = new List<Vector2>();
        public List<MonsterBase.InfoFromEditor> liDataInWave = new List<MonsterBase.InfoFromEditor>();
        public List<string> liTypes = new List<string>();
        public float fThum = 8.0f;

    }

    /// <summary>
    /// Starts with six null entries.
    /// </summary>
    public List<WaveData> liWaves = new List<WaveData>(new WaveData[6]);

    public List<string> liUsingType = new List<string>();
}

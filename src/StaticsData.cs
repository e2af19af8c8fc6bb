/*
 * Serialized wall layout for a stage: integer fields nNormals through nDontAreas plus a list of
 * walls, each with nSpr (default -1), type, id, position and scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaticsData : MonoBehaviour
{
    [System.Serializable]
    public class WallData
    {
        public int nSpr = -1;
        public string strType = "";
        public string strUUID = "";
        public Vector2 vPos = Vector2.zero;
        public Vector2 vScale = Vector2.one;
    }

    public int nNormals;
    public int nWoods;
    public int nStones;
    public int nIrons;
    public int nInvisialbes;
    public int nDontAreas;

    public List<WallData> liWalls = new List<WallData>();
}

/*
 * Serialized list of placed stage objects, each with a type, id, position, angle and an optional
 * link to another object by type and id.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageObjsData : MonoBehaviour
{
    [System.Serializable]
    public class StageObjData
    {
        public string strType = "";
        public string strUUID = "";
        public Vector2 vPos = Vector2.zero;
        public float fDeg = 0;
        public string strConnectedType = "";
        public string strConnectedUUID = "";
    }

    public List<StageObjData> liObjs = new List<StageObjData>();
}

/*
 * Base for stage objects, holding a linked ConnectObj and two identifying strings.
 */
using UnityEngine;

public class StageObjBaseCtrl : MonoBehaviour
{
    public GameObject ConnectObj;
    public string strUUID = "";
    public string strKorName = "";
}

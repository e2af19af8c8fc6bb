/*
 * Adds nothing of its own on top of StageObjBaseCtrl.
 */
using UnityEngine;

public class LightObjCtrl : StageObjBaseCtrl
{
}

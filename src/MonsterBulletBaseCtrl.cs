/*
 * Base for monster bullets, carrying the firing Owner, the pool to free into, and an abstract
 * dispose step.
 */
using UnityEngine;

public abstract class MonsterBulletBaseCtrl : MonoBehaviour
{
    public GameObject Owner;
    public ObjectPool Pool;
    public abstract void ActionBeforeDispose();
}

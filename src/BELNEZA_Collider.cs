/*
 * Base collider data; Start sets Owner to this object.
 */
using UnityEngine;
using DG.Tweening;

public class BELNEZA_Collider : MonoBehaviour
{
    public Vector2 vCenter = Vector2.zero;

    public GameObject Owner;

    public GameObject Other;

    void Start()
    {
        Owner = gameObject;
    }

}

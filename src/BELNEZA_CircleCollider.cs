/*
 * Circle variant of the collider that adds only a radius.
 */
using UnityEngine;

public class BELNEZA_CircleCollider : BELNEZA_Collider
{
    public float Radius;
}

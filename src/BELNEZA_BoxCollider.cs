/*
 * Rectangle area for the collider; it has no behaviour of its own.
 */
using UnityEngine;

public class BELNEZA_BoxCollider : BELNEZA_Collider
{
    public Rect rcArea = Rect.zero;
}

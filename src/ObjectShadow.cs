/*
 * Every frame, resets the shadow to its starting local offset and zero world rotation, keeping it
 * upright while its parent turns.
 */
using UnityEngine;

public class ObjectShadow : MonoBehaviour
{
    private Vector2 oriPos = Vector2.zero;
    void Start()
    {
        oriPos = transform.localPosition;
    }

    void Update()
    {
        transform.localPosition = oriPos;
        transform.rotation = Quaternion.Euler(0, 0, 0);
    }
}

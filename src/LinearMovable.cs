using UnityEngine;

/// <summary>
/// 매 프레임 velocity 만큼 움직인다. force 는 진행 방향으로의 가속, drag 는 감속 (초당 비율).
/// </summary>
public class LinearMovable : MonoBehaviour
{
    public Vector2 velocity = Vector2.zero;
    public float drag = 0f;
    public float force = 0f;

    void Update()
    {
        if (force != 0f)
            velocity += velocity.normalized * force * Time.deltaTime;
        if (drag != 0f)
            velocity *= Mathf.Max(0f, 1f - drag * Time.deltaTime);

        transform.position += (Vector3)(velocity * Time.deltaTime);
    }
}

using UnityEngine;

/// <summary>
/// 매 프레임 angularVelocity (도/초) 만큼 z 축으로 돈다.
/// </summary>
public class LinearRotatable : MonoBehaviour
{
    public float angularVelocity = 0f;

    void Update()
    {
        transform.Rotate(0f, 0f, angularVelocity * Time.deltaTime);
    }
}

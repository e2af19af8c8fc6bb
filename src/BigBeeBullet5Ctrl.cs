/*
 * Launches four wing bullets from fixed vertical offsets around this object, each aimed at a
 * target at one fixed speed, and passes on its owner so their hits use the owner's attack.
 */
using UnityEngine;

public class BigBeeBullet5Ctrl : MonsterBulletBaseCtrl
{
    public Vector3[] poss = { new Vector3(0, 1.5f, 0), new Vector3(0, 0.5f, 0), new Vector3(0, -0.5f, 0), new Vector3(0, -1.5f, 0) };
    public GameObject[] wings;

    public override void ActionBeforeDispose()
    {
    }

    public void Init(GameObject _target)
    {
        // Needs at least four entries in both wings and poss.
        for (int i = 0; i < 4; ++i)
        {
            wings[i].SetActive(true);
            wings[i].transform.position = transform.position + poss[i];

            Vector2 v = _target.transform.position - wings[i].transform.position;

            // Angle is unsigned, so a target below the wing flips into 180 to 360 degrees; a
            // target straight below gives 360 - 90 = 270.
            float deg = Vector2.Angle(v, Vector2.right);
            v.Normalize();
            if (v.y < 0)
                deg = 360.0f - deg;

            wings[i].transform.rotation = Quaternion.Euler(0, 0, deg);
            wings[i].GetComponent<LinearMovable>().velocity = v * 5.04f;
            wings[i].GetComponent<BigBeeBullet4Ctrl>().Owner = Owner;
        }
    }
}

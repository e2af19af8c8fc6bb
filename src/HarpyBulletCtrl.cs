/*
 * Launches four child wing bullets. Init places each wing at this bullet's position plus its
 * offset in poss, aims it at the target, and turns that aim by _angle degrees. It then sets each
 * wing's Owner, rotation and a velocity of speed 5.04. Nothing happens when the target is null,
 * and wings and poss need at least four entries.
 */
using UnityEngine;
public class HarpyBulletCtrl : MonsterBulletBaseCtrl {
    public GameObject[] wings;
    public Vector3[] poss = { new Vector3(0, 1.5f), new Vector3(0, 0.5f), new Vector3(0, -0.5f), new Vector3(0, -1.5f) };

    public override void ActionBeforeDispose()
    {
        
    }
    public void Init(GameObject _target,float _angle)
    {
        if (_target == null)
            return;

        for (int i = 0; i < 4; i++)
        {
            wings[i].SetActive(true);
            wings[i].transform.position = transform.position + poss[i];
            Vector2 vDir = _target.transform.position - wings[i].transform.position;
            vDir.Normalize();
            vDir = Quaternion.Euler(0, 0, _angle) * vDir;
            float fAngle
            = (vDir.y < 0)
            ? 360 - Vector2.Angle(vDir, Vector2.right)
            : Vector2.Angle(vDir, Vector2.right);


            wings[i].GetComponent<HarpyWingBulletCtrl>().Owner = Owner;
            wings[i].transform.rotation = Quaternion.Euler(0, 0, fAngle);
            wings[i].GetComponent<LinearMovable>().velocity = vDir * 5.04f;
        }
    }
}

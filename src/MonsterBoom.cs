/*
 * Fire waits for the length of the current animation state on layer 0. It then reparents the
 * object under Owner when one is set, and deactivates it.
 */
using UnityEngine;
using System.Collections;

public class MonsterBoom : MonoBehaviour
{
    public GameObject Owner;

    public void Fire()
    {
        StartCoroutine(Anim());
    }

    private IEnumerator Anim()
    {
        var length = gameObject.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(length);
        if (Owner != null)
        {
            transform.SetParent(Owner.transform);
        }
        gameObject.SetActive(false);
    }
}

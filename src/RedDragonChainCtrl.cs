/*
 * Plays a boss chain attack. Init builds the piece pool from liPeaces on first use, or frees every
 * piece on reuse. It then re-centres Cro and starts ThrowChain. ThrowChain shrinks the "road"
 * width to zero, sets the animator's "att" and shakes the camera. It then fires every piece from
 * Cro in a fan, sets "att2" and returns this object to the owner's RedDragonCtrl.Chains pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonChainCtrl : MonoBehaviour
{
    public List<GameObject> liPeaces = new List<GameObject>();
    public GameObject Owner;
    public GameObject Cro;

    private ObjectPool Peaces = new ObjectPool();

    public void Init()
    {
        // A zero Count means the pool was never filled; afterwards all pieces from the last throw
        // are reclaimed.
        if (Peaces.Count == 0)
        {
            Peaces.Init(liPeaces.ToArray());
        }
        else
        {
            Peaces.AllFree();
        }
        // Pieces launch from Cro's position, so it must start at the chain's origin.
        Cro.transform.localPosition = Vector3.zero;
        StartCoroutine(ThrowChain());
    }

    private IEnumerator ThrowChain()
    {        
        GameObject road = transform.Find("road").gameObject;
        float timer = 0.0f;
        float mtimer = 0.25f;
        road.transform.localScale = new Vector3(3.0f, 2.0f, 1.0f);
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            // Width falls linearly from 3 to 0, e.g. 1.5 at timer 0.125; the next step sets
            // exactly 0 after the final frame's overshoot.
            road.transform.localScale = new Vector3(3.0f - 3.0f * (timer / mtimer), 2.0f, 1.0f);
        }
        road.transform.localScale = new Vector3(0.0f, 2.0f, 1.0f);
        yield return new WaitForSeconds(0.5f);
        gameObject.GetComponent<Animator>().SetBool("att", true);
        SoundManager.Instance.Play("sfx_boss_10_chain_move_01");
        yield return new WaitForSeconds(0.6f);
        Camera.main.GetComponent<CamCtrl>().Wave(Vector2.left, 0.075f, 0.1f);
        // Pieces fan over 180 degrees starting at 15; with a Count of 7 the step is 30, giving 15,
        // 45, … 195.
        float fAngleOffset = 180.0f / (Peaces.Count - 1);
        float fStartAngle = 15.0f;
        for (int i = 0; i < Peaces.Count; ++i)
        {
            GameObject shoot = Peaces.Alloc();
            float fAngle = fStartAngle + (fAngleOffset * i);
            // Each piece gets up to 2.5 degrees of random spread either way.
            Vector2 vOutDir = (Vector2)(Quaternion.Euler(0, 0, fAngle + Random.Range(-2.5f, 2.5f)) * Vector2.right).normalized;
            if (shoot)
            {
                // Unparented so the piece moves in world space once launched; it is handed Owner
                // and this pool.
                shoot.transform.SetParent(null);
                shoot.transform.position = Cro.transform.position;
                shoot.GetComponent<CircleCollider2D>().enabled = true;
                shoot.GetComponent<BulletCtrl>().Owner = Owner;
                shoot.GetComponent<BulletCtrl>().Pool = Peaces;
                shoot.GetComponent<LinearMovable>().velocity = vOutDir * 6.05f;
            }
        }
        SoundManager.Instance.Play("sfx_boss_10_chain_end_01");
        yield return new WaitForSeconds(1.5f);
        gameObject.GetComponent<Animator>().SetBool("att2", true);
        yield return new WaitForSeconds(0.75f);
        // The chain object goes back to the owner's pool; launched pieces stay out until the next
        // Init frees them.
        Owner.GetComponent<RedDragonCtrl>().Chains.Free(gameObject);
    }
}

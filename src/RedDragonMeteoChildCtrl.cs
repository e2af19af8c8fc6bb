/*
 * Routes a falling meteor's trigger contacts by tag. A pet shield or a wall removes the meteor, a
 * hit point takes the owner monster's attack with the meteor's Del as callback, and a stone may
 * absorb it.
 */
using UnityEngine;

public class RedDragonMeteoChildCtrl : MonoBehaviour
{
    public GameObject Meteo;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        GameObject owner = Meteo.GetComponent<RedDragonMeteoCtrl>().Owner;

        if (collision.CompareTag("PetsShield"))
        {
            Meteo.GetComponent<RedDragonMeteoCtrl>().Del();
            return;
        }

        if (collision.CompareTag("HitPoint"))
        {
            if (!AppData.bClearProc)
            {
                // Skipped while AppData.bClearProc is set. Del is handed to ProcessHit instead of
                // being called here.
                collision.GetComponent<HitPoint>().ProcessHit(owner, (float)owner.GetComponent<MonsterBase>().info.fAtt,
                    Meteo.GetComponent<RedDragonMeteoCtrl>().Del, false);
            }
        }
        else if (collision.CompareTag("Wall"))
        {
            Meteo.GetComponent<RedDragonMeteoCtrl>().Del();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stonebase = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if (stonebase.CheckBulletDispose() == true)
            {
                Meteo.GetComponent<RedDragonMeteoCtrl>().Del();
            }
            
            // Runs on every stone contact, whether or not the meteor was removed.
            stonebase.CheckStateAndAction();
        }
    }
}

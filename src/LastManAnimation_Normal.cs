/*
 * Plays a death sequence at a given spot. It starts with an optional after-battle cinematic
 * hand-off, then shows a white screen flash at half speed and a chain of small explosions. It ends
 * with one large explosion that triggers the caller's two callbacks. Init places the object and,
 * for bosses, builds the small explosions once; Start builds two large explosions that Anim and
 * LastExp both reuse. Fire runs the full sequence, while LastExp plays a single large explosion at
 * most once per object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LastManAnimation_Normal : MonoBehaviour
{
    public Image imgWhite;

    public GameObject oriExplosion;
    public GameObject oriLastExplosion;

    private List<GameObject> liExplosions = new List<GameObject> ();
    private List<GameObject> LastExplosions = new List<GameObject> ();

    /// <summary>
    /// Lets LastExp start only one large explosion; the first one sets it to false, and only Start
    /// sets it back.
    /// </summary>
    private bool bOnce = true;
    /// <summary>
    /// Half-extent of the random scatter for small explosions; Init replaces it.
    /// </summary>
    private Vector2 vRange = new Vector2 (1.25f, 1.25f);

    bool bBoss;

    void Start (){
        bOnce = true;
        for (int i = 0 ; i < 2; i+=1)
        {
            // Two large explosions are parented to this object and kept hidden; Anim uses index 0,
            // and LastExp may take 0 or 1.
            GameObject tGlobj = Instantiate<GameObject> (oriLastExplosion,gameObject.transform);
            tGlobj.SetActive (false);
            LastExplosions.Add (tGlobj);
        }            
    }

    public void Init ( Vector2 _where, Vector2 _range , int _maxcount = 10, bool _boss = false)
    {
        transform.position = _where;
        bBoss = _boss;
        vRange = _range;

        // Small explosions are built only on the first Init and only for a boss. A non-boss gets
        // none, so Anim goes straight to the large one, and later calls keep the first count.
        if (liExplosions.Count == 0)
        {
            if (_boss)
            {
                for (int i = 0 ; i < _maxcount ; i += 1)
                {
                    GameObject obj = Instantiate<GameObject> (oriExplosion, gameObject.transform);
                    obj.SetActive (false);
                    liExplosions.Add (obj);
                }
            }
        }
    }

    public void Fire (System.Action _after, System.Action _popup)
    {
        // Stops any running camera shake before the sequence adds its own.
        Camera.main.GetComponent<CamCtrl> ().StopAllWave ();
        StartCoroutine (Anim (_after, _popup));
    }

    public void LastExp (int _idx , Vector2 _pos)
    {
        if (bOnce)
        {
            // Starting the coroutine runs it up to its first wait, so bOnce is already false when
            // this returns and a second call in the same frame is ignored.
            StartCoroutine (ProcLaseExp (_idx, _pos)); 
        }
    }

    IEnumerator ProcLaseExp (int _idx , Vector2 _pos)
    {
        bOnce = false;
        LastExplosions [_idx].SetActive (true);
        LastExplosions [_idx].transform.position = _pos;

        // The explosion is hidden after one length of its animator's current state on layer 0.
        var timeLeng = LastExplosions [_idx].GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).length;
        yield return new WaitForSeconds (timeLeng);

        LastExplosions [_idx].SetActive (false);
    }

    /// <summary>
    /// Moves the camera to the death spot over 1 s, then calls Stop on the same point.
    /// </summary>
    IEnumerator Walk(Vector2 center)
    {
        var CamNor = Camera.main.GetComponent<CamCtrl> ();
        CamNor.MoveTo(center , 1f , true);

        yield return new WaitForSeconds(1f);

        CamNor.Stop(center , 60.0f );
    }

    IEnumerator Anim (System.Action _after, System.Action _popup)
    {
        if (AppData.bBossAction)
        {
            // Reaches the current cinematic through the MainScene object's stage builder; if that
            // is null, no cinematic step runs.
            var cinemaCtrl = GameObject.Find("MainScene").GetComponent<MainSceneCtrl>().builder.GetComponent<StageBuilder>().CurrentCinematic;
            if (cinemaCtrl != null)
            {
                cinemaCtrl.ActionAfterBattle();

                if (cinemaCtrl.bStopAction_After)
                {
                    // Holds the sequence until other code sets AppData.bBossActionAfterBattle.
                    yield return new WaitUntil(()=> AppData.bBossActionAfterBattle);
                }
            }
        }


        float div;
        if (!AppData.bCancelBoomAction)
        {
            CamCtrl cam = Camera.main.GetComponent<CamCtrl>();
            Vector2 center = gameObject.transform.position;

            float timer = 0f;
            float mtimer = 0.25f;

            Color start = new Color(1, 1, 1, 0);
            Color end = new Color(1, 1, 1, 1);

            imgWhite.gameObject.SetActive (true);
            // A timeScale of 0.5 halves Time.deltaTime, so the 0.25 s fade-in and 0.5 s fade-out
            // take about 0.5 s and 1 s of real time.
            Time.timeScale = 0.5f;
            while (timer < mtimer)
            {
                imgWhite.color = Color.Lerp (start, end, timer / mtimer);
                yield return null;

                // Adding time after the yield means the first frame of the fade-in shows alpha 0
                // and the fade-out starts fully white.
                timer += Time.deltaTime;
            }

            timer = 0f;
            mtimer = 0.5f;
            while (timer < mtimer)
            {
                imgWhite.color = Color.Lerp (end, start, timer / mtimer);
                yield return null;

                timer += Time.deltaTime;
            }

            imgWhite.gameObject.SetActive (false);
            // Normal speed is restored before the explosions, so their waits run at full speed.
            Time.timeScale = 1;

            // The camera move runs alongside the explosion chain rather than before it.
            StartCoroutine(Walk(center));

            for (int i = 0 ; i < liExplosions.Count ; i += 1)
            {
                GameObject exp = liExplosions [i];
                Vector2 deg = Vector2.one * 0.5f;
                exp.SetActive (true);
                // Each axis offset is drawn between -vRange.x and vRange.y around center; with the
                // default of 1.25 for both, that is within ±1.25 units.
                exp.transform.position = new Vector3 (Random.Range (-vRange.x, vRange.y) + center.x, Random.Range (-vRange.x, vRange.y) + center.y, 0f);
                exp.transform.localScale = new Vector3 (deg.x, deg.y, 1);
                exp.GetComponent<Animator> ().Play ("AfterDieExplosion");
                cam.Wave (Vector2.left, 0.05f, 0.1f);
                SoundManager.Instance.Play ("sfx_mon_die_01");

                // Small explosions play one after another, each waiting the length of its
                // animator's current state before it is hidden.
                yield return new WaitForSeconds (exp.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).length);
                exp.SetActive (false);

            }
            LastExplosions [0].SetActive (true);
            LastExplosions [0].transform.position = gameObject.transform.position;
            cam.Wave (Vector2.left, 0.25f, 0.1f);

            // _after runs as the large explosion appears, before the half-way popup.
            if (_after != null)
            {
                _after ();
            }

            var timeLeng = LastExplosions [0].GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).length;
            // The large explosion's length is split in two: with a 1.2 s clip, _popup runs at 0.6
            // s and the sequence ends at 1.2 s.
            div = timeLeng / 2;

            SoundManager.Instance.Play ("sfx_boss_die_02");
            yield return new WaitForSeconds (div);

            if (_popup != null)
            {
                _popup ();
            }

            yield return new WaitForSeconds (div);
        }
        else
        {
            // With the boom cancelled, no flash or small explosions play, but _after, the half-way
            // _popup and the same total wait still follow.
            if (_after != null)
            {
                _after ();
            }
            var timeLeng = LastExplosions [0].GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).length;
            div = timeLeng / 2;

            yield return new WaitForSeconds (div);

            if (_popup != null)
            {
                _popup ();
            }

            yield return new WaitForSeconds (div);
        }

        // Both branches end by hiding the large explosion.
        LastExplosions [0].SetActive (false);
    }
}

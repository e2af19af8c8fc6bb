/*
 * Drives a lobby character automatically. Init adds a detector child if absent, binds the tilemap
 * navigator to this transform when a MemoryMap object exists, and starts an auto-fire loop and a
 * movement loop. The movement loop points the facing direction at Target each frame and opens the
 * box area near an active box. A path coroutine meanwhile walks the navigator through the children
 * of Ends in order. GoBox walks to TargetBox, then resumes the path at nPathIdx.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Navigation4Tilemap;

public class AutoPlayerInRoby : MonoBehaviour
{
    public GameObject Target;
    PlayerCtrl playerctrl;
    private GameObject roby;
    public int tarIdx;
    Coroutine procAI;
    Coroutine procPath;
    public GameObject TargetBox;
    
    Navigation4Tilemap.Navigation4Tilemap NavMap;
    private void Start()
    {
        Init();
    }
    /// <summary>
    /// Index of the waypoint currently being walked, so GoBox can resume the path from it.
    /// </summary>
    int nPathIdx = 0;
    public void Init()
    {
        playerctrl = this.GetComponent<PlayerCtrl>();

        roby = GameObject.Find("RobyScene");

        // Checking by name first keeps repeated Init calls from adding a second detector.
        if (transform.Find("RobyDetect") == null)
        {
            var d = Instantiate(Resources.Load<GameObject>("Prefabs/RobyDetect"), this.gameObject.transform);
            d.name = "RobyDetect";
            d.transform.localPosition = Vector3.zero;
        }
        GameObject map = GameObject.Find("MemoryMap");
        if (map != null)
        {
            NavMap = map.GetComponent<Navigation4Tilemap.Navigation4Tilemap>();
            NavMap.player = this.gameObject.transform;
        }
        StartCoroutine(AutoFire());
        AI();
    }
    [SerializeField]
    private GameObject Starts;
    [SerializeField]
    private GameObject Ends;
    public void AI()
    {
        // Stopping the previous loop keeps two movement coroutines from running at once.
        if (procAI != null)
        {
            StopCoroutine(procAI);
        }

        procAI = StartCoroutine(MoveToTarget());
    }


    //프로세스 캐쉬
    IEnumerator CachePathProc()
    {
        Starts = GameObject.Find("Starts");
        Ends = GameObject.Find("Ends");
        yield return null;
    }
    IEnumerator AutoFire()
    {
        // The wait is built once from fAttRatio, so later changes to the attack rate are not
        // picked up by this loop.
        WaitForSeconds fireratio = new WaitForSeconds((float)playerctrl.info.fAttRatio);
        while (true)
        {
            if (Target && Target.CompareTag("RobyMob") && Target.GetComponent<RobyGoblinWrrCtrl>().info.fHP > 0)
            {
                // Fires only while the character has a nonzero direction, in main lobby mode, and
                // before lobby state Lby_Dorker_Start.
                if (playerctrl.info.vDir != Vector2.zero && AppData.eMainMode == AppData.MAIN_MODE.Main_Lobby && AppData.eLobbyState < AppData.LOBBY_STATE.Lby_Dorker_Start)
                {
                    playerctrl.baseAttack.Fire();
                }
                yield return fireratio;
            }
            else
            {
                // Without a live target, the check repeats next frame instead of waiting a full
                // fire interval.
                yield return null;
            }
        }
    }
    IEnumerator MoveToTarget()
    {
        WaitForSeconds byTime = new WaitForSeconds(1.0f);
        playerctrl = GetComponent<PlayerCtrl>();
        playerctrl.bAuto = true;
        if (procPath != null)
            StopCoroutine(procPath);
        // StartCoroutine runs CachePathProc up to its first yield at once, so Starts and Ends are
        // assigned before MoveOnPath reads Ends.
        StartCoroutine(CachePathProc());
        procPath = StartCoroutine(MoveOnPath(0));
        RobySceneCtrl robyscene = roby.GetComponent<RobySceneCtrl>();
        while (true)
        {
            if (Target)
            {
                    // Unit vector from this character toward the target.
                    playerctrl.info.vDir = (Target.transform.position - this.transform.position).normalized;
            }
            if(TargetBox == null)
            {
                if (robyscene.boxs.Get(0) && robyscene.boxs.Get(0).activeSelf)
                    TargetBox = robyscene.boxs.Get(0);
            }

            // Opens the box area only at a box still out (a freed one is inactive) within 6 units,
            // outside the tutorial, when the area is closed and a video ad is available; clearing
            // TargetBox lets the next active box be picked.
            if (TargetBox && TargetBox.activeSelf && Vector2.Distance(TargetBox.transform.position, this.transform.position) < 6
                && !AppData.bTutorial && !robyscene.LobbyBoxArea.activeSelf && ZYAdAggregate.instance.IsVideoAvaliable("视频"))
            {
                robyscene.OnLobbyBoxArea();
                TargetBox = null;
            }
            yield return null;
        }
    }
    IEnumerator MoveOnPath(int _start)
    {

      
        int p = _start;
        while (true)
        {
            // Wraps the route: with 3 waypoints, p goes 0, 1, 2, then 3 resets to 0.
            if (p >= Ends.transform.childCount)
                p = 0;

            nPathIdx = p;
            NavMap.SetDest(Ends.transform.GetChild(p).position);
            // Half a second passes between setting the destination and starting to walk.
            yield return new WaitForSeconds(0.5f);
            NavMap.Walking();
            yield return new WaitUntil(() => NavMap.isDone == true);
            p++;
        }
    }

    IEnumerator GoBox()
    {
        NavMap.SetDest(TargetBox.transform.position);
        yield return new WaitForSeconds(0.5f);
        NavMap.Walking();
        yield return new WaitUntil(() => NavMap.isDone == true);
        if (procPath != null)
            StopCoroutine(procPath);
        // Restarting at nPathIdx retries the waypoint that was interrupted.
        procPath = StartCoroutine(MoveOnPath(nPathIdx));
    }
}

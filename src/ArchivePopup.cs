/*
 * Builds and shows an achievement list split into tabs, one scroll view per tab. Awake creates one
 * content object per achievement once, giving IDs that run on across tabs, and records each
 * object's starting position. Each tab switch re-sorts that tab's data by state onto the same
 * objects and hides entries whose prerequisite is not started or that are completed. It then
 * restacks the visible ones and saves. Claiming a reward marks the achievement completed, shows
 * its items and sends them to the local post box.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ArchivePopup : Popup
{
    public static ArchivePopup instance;

    /// <summary>
    /// nContentCount holds the number of achievements in each tab, in tab order, and drives both
    /// object creation and per-tab loops.
    /// </summary>
    public int[] nListCount;
    public int[] nContentCount;

    public GameObject[] btnTap;
    public GameObject[] sclArchive;

    public GameObject ori_Content;

    public GameObject presentpopup;
    public GameObject ori_PresentContent;


    public Sprite[] sprBtn;

    public ArchiveDatas.ArchiveData current_arc;

    public int[] news = new int[3];

    /// <summary>
    /// liArcs and sorted_poss are indexed by tab and then by slot, in creation order, so
    /// sorted_poss[tab][0] is the top slot used to restack that tab.
    /// </summary>
    public List<List<ArchiveContent>> liArcs = new List<List<ArchiveContent>>();
    public List<List<Vector2>> sorted_poss = new List<List<Vector2>>();

    public string[] keys;
    public int[] maxs;

    private int nTab = 0;

    private void Awake()
    {
        instance = this;
        Init();

        int idx = 0;

        // Content is built only when the first scroll view is empty, so an instance whose lists
        // already hold children skips filling liArcs and sorted_poss.
        if (sclArchive[0].GetComponent<ScrollRect>().content.childCount == 0)
        {

            for (int j = 0; j < nContentCount.Length; j++)
            {
                // The integer division runs first: with 7 entries, 7 / 2 = 3, so size is 360 and
                // startY is 360 / 2 - 50.5 = 129.5.
                float size = nContentCount[j] / 2 *120;
                float startY = size / 2 -50.5f;
                sclArchive[j].GetComponent<ScrollRect>().content.sizeDelta = new Vector2(0, size);

                //liArcs에 원본 값 생성

                List<ArchiveContent> liArc = new List<ArchiveContent>();
                List<Vector2> poss = new List<Vector2>();

                int countDisp = 0;

                for (int i = 0; i < nContentCount[j]; i++)
                {

                    GameObject arcs = Instantiate(ori_Content, sclArchive[j].GetComponent<ScrollRect>().content);
                    Vector2 pos = new Vector2(-0.0f, startY -countDisp * 109f);
                    arcs.GetComponent<RectTransform>().anchoredPosition = pos;
                    // idx is not reset per tab, so with 5 entries in tab 0, tab 1 starts at ID 6,
                    // and each achievement is tagged with its tab index.
                    ArchiveDatas.dicArchs[idx + 1].nCategori = j;
                    arcs.GetComponent<ArchiveContent>().Init(idx + 1);
                    liArc.Add(arcs.GetComponent<ArchiveContent>());
                    poss.Add(pos);

                    idx++;

                    // Entries that have a prerequisite start hidden and do not advance countDisp,
                    // so the next visible entry takes the same y position that was recorded for
                    // them.
                    if (arcs.GetComponent<ArchiveContent>().arc.nPrevID == -1)
                    {
                        countDisp++;
                    }
                    else
                    {
                        arcs.SetActive(false);
                    }
                }

                liArcs.Add(liArc);
                sorted_poss.Add(poss);

            }
        }

        // Three reward slots are created once under "area", which caps how many rewards
        // OnPresentPopup can display.
        if (presentpopup.transform.Find("area").childCount == 0)
        {
            for (int i = 0; i < 3; i++)
            {
                GameObject arcs = Instantiate(ori_PresentContent, presentpopup.transform.Find("area"));
                arcs.SetActive(false);
            }
        }
    }
    

    public override void Show()
    {
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Archive;
        base.Show();
        presentpopup.SetActive(false);
        OnBtnTab(0);
    }

    public void RefleshContent()
    {
        string[] arrKeys =
        {
            "Coin",
            "Loon",
            "PetStone",
            "CommonCloth",
            "UnCommonCloth",
            "RareCloth",
            "UniqueCloth",
            "LegendCloth",
            "StatusStoneLv1",
            "StatusStoneLv2",
            "StatusStoneLv3"
        };

        for (int i = 0; i < 3; ++i)
        {
            btnTap[i].transform.Find("alram").gameObject.SetActive(news[i] > 0);
        }
    }

    /// <summary>
    /// Adds 120 for every entry in the given list whose prerequisite achievement has a non-zero
    /// state, so the result grows by one row height for each follow-up entry that has been
    /// unlocked.
    /// </summary>
    public float GetThisContentsSizeY(int _idx, List<ArchiveContent> sorted)
    {
        float _minus = 0;

        for (int i = 0; i < nContentCount[_idx]; ++i)
        {
            ArchiveContent aCont = sorted[i].gameObject.GetComponent<ArchiveContent>();
            int idx = i + 1;

            if (aCont.arc.nPrevID != -1)
            {
                idx = aCont.arc.nPrevID;

                if (ArchiveDatas.dicArchs[idx].nState != 0)
                {
                    _minus += 120;
                }
            }
        }

        return _minus;
    }

    public void OnBtnTab(int _idx)
    {
        nTab = _idx;
        for (int i = 0; i < nContentCount.Length; ++i)
        {
            sclArchive[i].SetActive(i == nTab);
            btnTap[i].GetComponent<Button>().image.overrideSprite = sprBtn[(i == nTab) ? 1 : 0];
        }

        // Objects keep their slots, but they are re-initialised with IDs sorted by descending
        // nState, so higher-state achievements fill the first slots.
        List<int> sorted = liArcs[nTab].OrderByDescending(a => a.GetComponent<ArchiveContent>().arc.nState)
                .Select(a => a.GetComponent<ArchiveContent>().arc.nID).ToList();
        int countDisp = 0;
        for (int i = 0; i < nContentCount[nTab]; ++i)
        {
            GameObject gobj = liArcs[nTab][i].gameObject;
            ArchiveContent aCont = gobj.GetComponent<ArchiveContent>();
            int idx = i + 1;
            gobj.SetActive(true);
            aCont.Init(sorted[i]);

            // A follow-up achievement stays hidden while its prerequisite's state is 0, and a
            // completed one (state 2) is hidden as well.
            if (aCont.arc.nPrevID != -1)
            {
                idx = aCont.arc.nPrevID;
                if (ArchiveDatas.dicArchs[idx].nState == 0)
                {
                    gobj.SetActive(false);
                }
            }
            //완료 된 업적은 리스트에서 사라짐
            if (aCont.arc.nState == 2)
            {
                gobj.SetActive(false);
            }

            // Visible entries are packed from the first recorded slot at 109 units apart, so the
            // third visible entry sits at first.y - 218.
            if (gobj.activeSelf)
            {
                Vector2 first = sorted_poss[nTab][0];
                gobj.GetComponent<RectTransform>().anchoredPosition = new Vector2(first.x, first.y - countDisp * 109f);
                countDisp++;
            }
        }

        RefleshContent();
        AppData.SaveArch();
    }

    public void OnPresentPopup()
    {
        if (current_arc != null)
        {
            // The state is set to 2 before the list is rebuilt, so OffPresentPopup's call to
            // OnBtnTab hides this achievement.
            current_arc.nState = 2;
            presentpopup.SetActive(true);
            // Slots sit 80 units apart starting at -80 times one less than the reward count, so 3
            // rewards land at x = -160, -80 and 0.
            float startX = -80 * (current_arc.liProductIDs.Count - 1);
            SoundManager.Instance.Play("sfx_reward&achieve_01");


            string _items = "";
            for (int i = 0; i < presentpopup.transform.Find("area").childCount; i++)
            {

                // 꺼낸 담에 셋팅한다.
                if (i < current_arc.liProductIDs.Count)
                {
                    GameObject obj = presentpopup.transform.Find("area").GetChild(i).gameObject;

                    if (obj != null)
                    {
                        int id = current_arc.liProductIDs[i];
                        int count = current_arc.liProductCounts[i];

                        obj.SetActive(true);

                        // Only IDs outside the nRnd_Common to nRnd_Legend range are written into
                        // the post string, as "id+count/" pairs, but every reward gets an icon and
                        // a count label.
                        if (id < ItemData.nRnd_Common || ItemData.nRnd_Legend < id)
                        {
                            _items += string.Format("{0}+{1}/", id, count);
                        }
                        obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(startX + 80 * i, 0);
                        obj.transform.Find("icon").gameObject.GetComponent<Image>().overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(id.ToString());
                        obj.GetComponentInChildren<Text>().text = string.Format("{0}", count);
                    }
                }


            }

            // The collected items are sent as a local post under a localized title, and the post
            // box is saved right away.
            AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_ArcReward_Title"), _items);
            GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
        }

    }

    public void OffPresentPopup()
    {
        presentpopup.SetActive(false);

        // Rebuilding the current tab applies the state change made when the reward was claimed.
        OnBtnTab(nTab);
    }

    public override void Close()
    {
        base.Close();
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
    }
}

/*
 * Shows a four-slot reward box, then on close flies effect icons toward the coin or ruby counter
 * and pays out every slot multiplied by awardTime. Callers fill nCodes and nCounts before Show,
 * and OnVideoComplete may raise awardTime to 5 from a stored video counter. Close starts
 * ProcClose, which waits one second, adds slot 0 to coins and slot 1 to rubies, and posts slots 2
 * and 3 as a message. It then clears all slot state and invokes actClose before hiding. bClosing
 * stops a second payout while the coroutine runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class LobbyBoxPopup : Popup
{
    public static LobbyBoxPopup instance;
    public GameObject Coin_Goal;
    public GameObject Ruby_Goal;

    public GameObject[] Frames;

    /// <summary>
    /// Slot item codes; -1 marks an empty slot that shows no icon or count, and ProcClose resets
    /// all four slots to -1.
    /// </summary>
    public int[] nCodes = new int[] { -1, -1, -1, -1 };
    /// <summary>
    /// Amount per slot. Index 0 is paid as coins, 1 as rubies, and 2 and 3 go into the posted
    /// message, whatever code nCodes holds for that slot.
    /// </summary>
    public int[] nCounts = new int[4];
    /// <summary>
    /// Reward multiplier. It is 1 by default, becomes 5 after a qualifying video, and goes back to
    /// 1 after each payout.
    /// </summary>
    int awardTime = 1;
    bool bClosing = false;
    public System.Action actClose;
    public Text videoAwardTimeTipText;

    void Awake()
    {
        instance = this;    // Nhận popup vào instance

        Init(); // Khởi tạo ban đầu Canvas
    }

    public override void Show()
    {
        base.Show();
        bClosing = false;

        // Assumes Frames has at least four entries, each with "icon" and "count" children.
        for (int i = 0; i < 4; i++)
        {
            GameObject icon = Frames[i].transform.Find("icon").gameObject;
            GameObject count = Frames[i].transform.Find("count").gameObject;

            // A filled slot shows its count as "30X5" when awardTime is 5, or as plain "30" when
            // it is 1.
            if (nCodes[i] != -1)
            {
                icon.SetActive(true);
                count.SetActive(true);

                // V0.9827 아이템 업데이트 - 커스텀 아이템 아이콘
                icon.GetComponent<Image>().overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(nCodes[i].ToString());
                // V0.9827 아이템 업데이트 - 아이템 가격 증폭 대응
                count.GetComponent<Text>().text = (awardTime > 1) ? string.Format("{0}X{1}", nCounts[i], awardTime) : string.Format("{0}", nCounts[i]);
            }
            else
            {
                icon.SetActive(false);
                count.SetActive(false);
            }

            // Hides the effect group and rewinds its first ten children so the next fly animation
            // starts from the beginning; the group needs at least ten children.
            if (Frames[i].transform.Find("effect_icons") != null)
            {
                Frames[i].transform.Find("effect_icons").gameObject.SetActive(false);
                GameObject icons = Frames[i].transform.Find("effect_icons").gameObject;

                for (int j = 0; j < 10; j++)
                {
                    GameObject eitem = icons.transform.GetChild(j).gameObject;
                    eitem.GetComponent<UIPositionAction>().ReSet();
					eitem.GetComponent<UIColorAction>().ReSet();
                }
            }
        }
    }

    public void OnVideoComplete()
    {
        // The counter is only read or reset here, never incremented. At 10 or more the multiplier
        // becomes 5 and the counter returns to 0; below 10 the tip shows progress toward 10.
        if (ObscuredPrefs.GetInt("LobbyBoxVideoCount") >= 10)
        {
            awardTime = 5;
            ObscuredPrefs.SetInt("LobbyBoxVideoCount", 0);
            videoAwardTimeTipText.text = string.Format(LocalizedDiscription.GetDiscript("disc_LobbyBoxGetVideoAwardTime"), 5);
        }
        else
        {
            awardTime = 1;
            videoAwardTimeTipText.text = string.Format(LocalizedDiscription.GetDiscript("disc_LobbyBoxVideoAwardTime"), ObscuredPrefs.GetInt("LobbyBoxVideoCount"), 10, 5);
        }

    }

    public override void Close()
    {
        // Ignored while a payout coroutine is already running.
        if (bClosing)
            return;
        bClosing = true;
        StartCoroutine(ProcClose());
    }

    /// <summary>
    /// Plays the fly animation, waits one second, then pays out; the slots are only reset after
    /// paying, so a second Close while one is running is ignored.
    /// </summary>
    IEnumerator ProcClose()
    {
        for (int i = 0; i < 4; i++)
        {
            if (nCodes[i] != -1)
            {
                GameObject icons = null;

                if (Frames[i].transform.Find("effect_icons") != null)
                {
                    icons = Frames[i].transform.Find("effect_icons").gameObject;
                }

                if (icons != null)
                {
                    icons.SetActive(true);

                    for (int j = 0; j < 10; j++)
                    {
                        GameObject eitem = icons.transform.GetChild(j).gameObject;

						if(eitem)
						{
							// Each icon flies from its own anchored position to the coin or ruby
							// target; for any other code End keeps its previous value.
							eitem.GetComponent<UIPositionAction>().Start = (Vector3)eitem.GetComponent<RectTransform>().anchoredPosition;

							if(nCodes[i] == ItemData.nCoinID)
							{
		                        eitem.GetComponent<UIPositionAction>().End = (Vector3)Coin_Goal.GetComponent<RectTransform>().anchoredPosition;
							}
							else if(nCodes[i] == ItemData.nRubyID)
							{
								eitem.GetComponent<UIPositionAction>().End = (Vector3)Ruby_Goal.GetComponent<RectTransform>().anchoredPosition;
							}                       

							// The random delay (0 to 0.1 s) and duration (0.35 to 0.55 s) spread
							// the icons out. Even the longest flight, 0.65 s, fits inside the
							// one-second wait below.
							eitem.GetComponent<UIPositionAction>().Delay = UnityEngine.Random.Range(0f, 0.1f);
		                    eitem.GetComponent<UIPositionAction>().During = UnityEngine.Random.Range(0.35f, 0.55f);
		                    eitem.GetComponent<UIPositionAction>().Play(true);
							eitem.GetComponent<UIColorAction>().Play(true);	
						}
                    }
                }
            }
        }

        yield return new WaitForSeconds(1);
        // Example: with nCounts {100, 5, 0, 0} and awardTime 5, this adds 500 coins and 25 rubies.
        AppData.nCoin += nCounts[0] * awardTime;
        AppData.nRuby += nCounts[1] * awardTime;
        AppData.Save();

        string sSkill = "";

        // Each non-zero count appends a "code+amount/" entry; for example, nCounts[2] = 2 with
        // awardTime 5 gives "9002+10/".
        if (nCounts[2] > 0)
        {
            sSkill += string.Format("9002+{0}/", nCounts[2] * awardTime);
        }
        if (nCounts[3] > 0)
        {
            sSkill += string.Format("9003+{0}/", nCounts[3] * awardTime);
        }
        // The message is sent and the postbox saved only when slot 2 or 3 holds something; the
        // save relies on a scene object named "postbox".
        if (nCounts[2] > 0 || nCounts[3] > 0)
        {
            AppData.SendPost_LocalToLocal(LocalizedDiscription.GetDiscript("disc_LobbyBoxTitle"), sSkill);
            GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
        }

        // State is cleared before actClose runs, so the callback sees an empty box.
        nCodes = new int[] { -1, -1, -1, -1 };
        nCounts = new int[4];
        awardTime = 1;

        actClose?.Invoke();
        bClosing = false;
        base.Close();
    }
}

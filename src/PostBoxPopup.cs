/*
 * Mail box panel: Show loads post data from the lobby's PostBox, and Reflesh rebuilds one row per
 * unreceived post in AppData.liPosts. OnAllGet walks the rows and adds the listed rewards of each
 * claimable post to AppData totals. It then saves AppData and the post box and rebuilds the rows.
 * dicIDName maps item id strings to localized names. Awake stores the instance for static access
 * and hides the panel through Init.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PostBoxPopup : Popup {
    /// <summary>
    /// Set in Awake, so it holds whichever instance ran Awake last.
    /// </summary>
    public static PostBoxPopup instance;
    public GameObject contents;
    /// <summary>
    /// Row template, cloned once per unreceived post in Reflesh.
    /// </summary>
    public GameObject ori;
    public Dictionary<string, string> dicIDName = new Dictionary<string, string>();

    void Awake()
    {
        instance = this;

        Init();

        // Rebuilt in Awake, so the names come from LocalizedDiscription as it stands at that
        // moment; the keys run from 9001 to 9023 without 9021.
        dicIDName = new Dictionary<string, string>()
        {
            { "9001",LocalizedDiscription.GetDiscript("disc_Coin")},
            { "9002",LocalizedDiscription.GetDiscript("disc_Loon")},
            { "9003",LocalizedDiscription.GetDiscript("disc_PetStone")},
            { "9004",LocalizedDiscription.GetDiscript("disc_Common_C_Card")},
            { "9005",LocalizedDiscription.GetDiscript("disc_UnCommon_C_Card")},
            { "9006",LocalizedDiscription.GetDiscript("disc_Rear_C_Card")},
            { "9007",LocalizedDiscription.GetDiscript("disc_Unique_C_Card")},
            { "9008",LocalizedDiscription.GetDiscript("disc_Legend_C_Card")},
            { "9009",LocalizedDiscription.GetDiscript("disc_StatusLoon1")},
            { "9010",LocalizedDiscription.GetDiscript("disc_StatusLoon2")},
            { "9011",LocalizedDiscription.GetDiscript("disc_StatusLoon3")},
            { "9012",LocalizedDiscription.GetDiscript("disc_Common_W_Card")},
            { "9013",LocalizedDiscription.GetDiscript("disc_UnCommon_W_Card")},
            { "9014",LocalizedDiscription.GetDiscript("disc_Rear_W_Card")},
            { "9015",LocalizedDiscription.GetDiscript("disc_Unique_W_Card")},
            { "9016",LocalizedDiscription.GetDiscript("disc_Legend_W_Card")},
            { "9017",LocalizedDiscription.GetDiscript("disc_Primium_C_Card")},
            { "9018",LocalizedDiscription.GetDiscript("disc_Primium_W_Card")},
            { "9019",LocalizedDiscription.GetDiscript("disc_Ruby")},
            { "9020",LocalizedDiscription.GetDiscript("disc_StatusPoint")},
            { "9022",LocalizedDiscription.GetDiscript("disc_Normal_C_Card")},
            { "9023",LocalizedDiscription.GetDiscript("disc_Normal_W_Card")},
        };
    }

    override public void Show()
    {
        base.Show();

        // Loading before Reflesh means the rows are built from freshly read post data; this needs
        // an object named RobyScene with a RobySceneCtrl in the scene.
        GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>().postbox.GetComponent<PostBox>().Load_Bin();

        Reflesh();
    }

    public void Reflesh()
    {
        // The children are copied into a list first, because detaching a child while looping over
        // GetChild indices would shift the remaining indices.
        int nCount = contents.transform.childCount;
        List<GameObject> liForRemove = new List<GameObject>();
        for(int i = 0; i < nCount; i++)
        {
            liForRemove.Add(contents.transform.GetChild(i).gameObject);
        }

        for(int i = 0; i < liForRemove.Count; i++)
        {
            // Detaching is needed because Destroy only takes effect later in the frame; without
            // it, childCount below would still count the old rows.
            liForRemove[i].transform.SetParent(null);
            Destroy(liForRemove[i]);
        }

        // The height allows 150 per post in liPosts, received ones included, while only unreceived
        // posts get rows.
        contents.GetComponent<RectTransform>().sizeDelta = new Vector2(0, AppData.liPosts.Count * 150);

        // Rows start near the top: with 4 posts the height is 600 and init_y is 250, so rows sit
        // at 250, 125, 0 and -125, 125 apart.
        float init_y = contents.GetComponent<RectTransform>().sizeDelta.y / 2 - 50;
        int nCurIndex = 0;
        // Old rows were detached above, so this count excludes them.
        int nChildCount = contents.transform.childCount;

        foreach (KeyValuePair<DateTime, PostBox.PostDatas.PostData> data in AppData.liPosts)
        {
            GameObject obj = null;
            if (!data.Value.bRecv)
            {
                // True because old rows were detached, so a fresh row is
                // instantiated per unreceived post.
                if (AppData.liPosts.Count >= nChildCount)
                {
                    obj = Instantiate(ori, contents.transform);
                }
                else
                {
                    obj = contents.transform.GetChild(nCurIndex).gameObject;
                }

                obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, init_y - (125 * nCurIndex));
                // The row gets its 1-based position among the shown rows, not its index in
                // liPosts.
                obj.GetComponent<PostContent>().Init(nCurIndex + 1, data.Value);
                nCurIndex++;
            }
        }
    }

    /// <summary>
    /// Rows whose post is already received, or that hold an equipment item, are skipped here and
    /// keep their labels.
    /// </summary>
    public void OnAllGet()
    {
        for (int i = 0; i < contents.transform.childCount; i++)
        {
            GameObject obj = contents.transform.GetChild(i).gameObject;
            if (obj != null)
            {
                PostContent postContent = obj.GetComponent<PostContent>();
                PostBox.PostDatas.PostData post = postContent.post;
                if (!post.bRecv && !postContent.IsHaveEquipmentItem())
                {
                    for (int j = 0; j < postContent.liIdCounts.Count; j++)
                    {
                        // Each entry is an id/count pair; entries with fewer than two fields are
                        // ignored.
                        if (postContent.liIdCounts[j].Length > 1)
                        {
                            int nItemId = -1;
                            int nCount = 0;

                            // An unparsable id becomes -1 and an unparsable count becomes 0, so a
                            // bad count adds nothing to any total.
                            if (int.TryParse(postContent.liIdCounts[j][0], out nItemId) == false)
                            {
                                nItemId = -1;
                            }

                            if (int.TryParse(postContent.liIdCounts[j][1], out nCount) == false)
                            {
                                nCount = 0;
                            }

                            // Only ids at or above nCoinID are handled; a pair with a smaller id
                            // neither credits nor marks the post.
                            if (nItemId >= (int)ItemData.nCoinID)
                            {
                                if (nItemId == (int)ItemData.nCoinID)
                                {
                                    AppData.nCoin = (int)AppData.nCoin + nCount;
                                }
                                else if (nItemId == (int)ItemData.nLoonID)
                                {
                                    AppData.nRoon = (int)AppData.nRoon + nCount;
                                }
                                else if (nItemId == (int)ItemData.nPetRStone)
                                {
                                    AppData.nRevolutionStone = (int)AppData.nRevolutionStone + nCount;
                                }
                                else if (nItemId != (int)ItemData.nStatusLoon_Lv1 && nItemId != (int)ItemData.nStatusLoon_Lv2 && nItemId != (int)ItemData.nStatusLoon_Lv3)
                                {
                                    // Reached only for ids other than the three nStatusLoon ids,
                                    // so those ids credit nothing but still mark the post received
                                    // below.
                                    if (nItemId == (int)ItemData.nRnd_Weapon)
                                    {
                                        AppData.nWeaponCard = (int)AppData.nWeaponCard + nCount;
                                    }
                                    else if (nItemId == (int)ItemData.nRnd_Cloth)
                                    {
                                        AppData.nClothCard = (int)AppData.nClothCard + nCount;
                                    }
                                    else if (nItemId == (int)ItemData.nRubyID)
                                    {
                                        AppData.nRuby = (int)AppData.nRuby + nCount;
                                    }
                                    else if (nItemId == (int)ItemData.nStatusPointID)
                                    {
                                        AppData.nStatusPoint = (int)AppData.nStatusPoint + nCount;
                                    }
                                    else if (nItemId == (int)ItemData.nRnd_Cloth_Normal)
                                    {
                                        AppData.nClothNormalCard = (int)AppData.nClothNormalCard + nCount;
                                    }
                                    else if (nItemId == (int)ItemData.nRnd_Weapon_Normal)
                                    {
                                        AppData.nWeaponNormalCard = (int)AppData.nWeaponNormalCard + nCount;
                                    }
                                }
                                // Any id at or above nCoinID sets bRecv, including ids that match
                                // no branch, and the sound plays once for each such pair.
                                post.bRecv = true;
                                SoundManager.Instance.Play("sfx_reward&achieve_01");
                            }
                        }
                    }
                    // The label follows bRecv, so a post whose pairs all failed the checks still
                    // shows the unclaimed text.
                    postContent.btnRecv.GetComponentInChildren<Text>().text = String.Format("{0}", post.bRecv ? LocalizedDiscription.GetDiscript("disc_Geted") : LocalizedDiscription.GetDiscript("disc_Get"));
                }
            }
        }

        // Both saves happen once, after every row is processed and before the rows are rebuilt.
        AppData.Save();
        GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>().postbox.GetComponent<PostBox>().Save_Bin();
        Reflesh();
    }

    override public void Close()
    {
        base.Close();
    }
}

/*
 * Drives one mail entry in the post box UI. It shows the mail's body, its remaining time and up to
 * three reward icons, and it claims the rewards when the receive button is used. Init stores the
 * PostData and calls SplitForm, which parses the present string into id/count pairs in liIdCounts;
 * Init, CheckThis and IsHaveEquipmentItem all read that list. Ids at or above ItemData.nCoinID
 * raise AppData counters, and lower ids become inventory cells through NormalPost. CheckThis marks
 * the mail as received, saves the post box, grants the rewards, saves AppData and refreshes the
 * popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static PostBox;
using static PostBox.PostDatas;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class PostContent : MonoBehaviour
{
    public Text txtBody;
    public Text txtMax;
    public Button btnRecv;
    public GameObject[] icons;

    /// <summary>
    /// Shared by every NormalPost grant, so the "got it" message shows once for each inventory item
    /// that is granted.
    /// </summary>
    private ActionAfterSuccessConvertData afterrecv = new ActionAfterSuccessConvertData(() =>
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_YouGotIt"));
        });

    private ActionAfterFailed failed_recv_update_server = new ActionAfterFailed(() =>
    {
        MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_YouGotIt"));
    });

    /// <summary>
    /// Each entry is the '+' split of one present segment: [0] is the item id and [1] the count,
    /// both still strings.
    /// </summary>
    public List<string[]> liIdCounts = new List<string[]>();

    public PostBox.PostDatas.PostData post;

    // Use this for initialization
    public void Init(int _num, PostData _post)
    {
        if (_post != null)
        {
            post = _post;
            var txt = post.present;
            // SplitForm must run before the icon loop below, because that loop reads liIdCounts.
            SplitForm();

            // Remaining time is MaxTime minus RecvTime. For example, two times 2 days and 3 hours
            // apart display as 2, 3 and 0 with the localized day, hour and minute units.
            var tsMax = DateTime.Parse(post.MaxTime) - DateTime.Parse(post.RecvTime);
            string itemDetail = "";
            // Three icon slots are filled: pairs past the third get no icon, and slots past the
            // number of pairs are hidden.
            for (int i = 0; i < 3; i++)
            {
                var go = icons[i];
                var image = go.transform.Find("icon").gameObject.GetComponent<Image>();
                var topTxt = go.transform.Find("Text").gameObject.GetComponent<Text>();

                if (i < liIdCounts.Count)
                {
                    var id_cnt = liIdCounts[i];

                    int iD = int.Parse(id_cnt[0]);

                    // Ids at or above nCoinID take their display name from the popup's dicIDName
                    // table. Lower ids use the item's strName with a "disc_" prefix as a
                    // localization key.
                    if (iD>=ItemData.nCoinID)
                    {
                        itemDetail += string.Format("{0} {1}{2} ", PostBoxPopup.instance.dicIDName[id_cnt[0]], id_cnt[1], LocalizedDiscription.GetDiscript("disc_Count"));
                    }
                    else
                    {
                        var nn = AppData.GetItemData(iD);
                        itemDetail += string.Format("{0} {1}{2} ", LocalizedDiscription.GetDiscript(string.Format("disc_{0}", nn.strName)), id_cnt[1], LocalizedDiscription.GetDiscript("disc_Count"));
                    }
                    image.gameObject.SetActive(true);
                    image.overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(id_cnt[0]);
                    topTxt.gameObject.SetActive(true);
                    topTxt.text = id_cnt[1];
                }
                else
                {
                    image.gameObject.SetActive(false);
                    topTxt.gameObject.SetActive(false);
                }
            }
            txtBody.text = string.Format("{0}", post.strBody);
            txtMax.text = string.Format("{0}{1} {2}{3} {4}{5}",tsMax.Days, LocalizedDiscription.GetDiscript("disc_Timer_Days"), tsMax.Hours, LocalizedDiscription.GetDiscript("disc_Timer_Hour2"), tsMax.Minutes, LocalizedDiscription.GetDiscript("disc_Timer_Minute"));
            // The button label follows bRecv, so an entry that was already claimed shows the
            // received text.
            btnRecv.GetComponentInChildren<Text>().text = string.Format("{0}", post.bRecv ? LocalizedDiscription.GetDiscript("disc_Geted") : LocalizedDiscription.GetDiscript("disc_Get"));
        }
        else
        {
            txtBody.text = string.Format("{0}", "null data");
            txtMax.text = string.Format("{0}", "null data");
            btnRecv.GetComponentInChildren<Text>().text = string.Format("{0}", "null data");

            // In this branch the icon's children are found by component type rather than by the
            // "icon" and "Text" child names used above.
            for (int i = 0; i < 3; i++)
            {
                var go = icons[i];
                var image = go.GetComponentInChildren<Image>();
                var topTxt = go.GetComponentInChildren<Text>();
                image.gameObject.SetActive(false);
                topTxt.gameObject.SetActive(false);
            }
        }

       

    }
    /// <summary>
    /// 패킷에 들어온 패키지 파일을 패키지의 정의에 맞게 분리
    /// </summary>
    public void SplitForm()
    {
        //예시 : 500+5/200+5
        if (post==null)
        {
            return;
        }
        liIdCounts.Clear();
        // For "500+5/200+5", the split on '/' gives "500+5" and "200+5", and each of these then
        // splits on '+' into ["500","5"] and ["200","5"].
        List<string> strs = new List<string>(post.present.Split('/'));
        for (int i=0;i<strs.Count;i++)
        {
            // Empty or one-character segments, such as the empty one left by a trailing '/', are
            // skipped. A segment without '+' still adds a one-element array, and the other loops
            // skip it through their Length > 1 check.
            if (strs[i].Length>1)
            {
                var id_count = strs[i].Split('+');
                liIdCounts.Add(id_count);
            }
        }
    }

    /// <summary>
    /// Claims the mail once. bRecv is set before any reward is granted, so a second tap while this
    /// runs does nothing. A mail whose items find no room in the bag stays unclaimed.
    /// </summary>
    public void CheckThis()
    {
        if (!post.bRecv)
        {
            // NormalPost's full-bag check, made for all of the mail's items before anything is granted.
            int nCells = 0;
            // Counts only the pairs that will become inventory cells; a pair whose id does not
            // parse is not counted.
            foreach (var spld in liIdCounts)
            {
                if (spld.Length > 1 && int.TryParse(spld[0], out int _id) && _id < ItemData.nCoinID)
                    nCells++;
            }
            // For example, with 48 used cells, 3 inventory pairs and a capacity of 50, 48 + 3 = 51
            // exceeds 50, so nothing is claimed and the caution message shows.
            if (nCells > 0 && ItemStates.Instance.GetDivCell_InventoryList(ItemStates.liInven).Count + nCells > AppData.nInventoryCapacity)
            {
                MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Inventory_Caution"));
                return;
            }

            // Set before the post box is saved and before any grant, so both the saved state and
            // the button label record the mail as received.
            post.bRecv = true;
            SoundManager.Instance.Play("sfx_reward&achieve_01");

            ActionAfterSuccessConvertData act = new ActionAfterSuccessConvertData(() =>
            {
                for (int i = 0; i < liIdCounts.Count; i++)
                {
                    if (liIdCounts[i].Length > 1)
                    {
                        var spld = liIdCounts[i];
                        string _strID = spld[0];
                        string _strCnt = spld[1];
                        int _id = -1;
                        int _cnt = 0;
                        // An id that does not parse becomes -1, which NormalPost skips if it
                        // reaches it. A count that does not parse grants 0.
                        if (!int.TryParse(_strID, out _id))
                        {
                            _id = -1;
                        }
                        if (!int.TryParse(_strCnt, out _cnt))
                        {
                            _cnt = 0;
                        }


                        if (_id >= ItemData.nCoinID)
                        {
                            if (_id.Equals(ItemData.nCoinID))
                            {
                                AppData.nCoin += _cnt;
                            }
                            else if (_id.Equals(ItemData.nLoonID))
                            {
                                AppData.nRoon += _cnt;
                            }
                            else if (_id.Equals(ItemData.nPetRStone))
                            {
                                AppData.nRevolutionStone += _cnt;
                            }
                            else if (_id.Equals(ItemData.nStatusLoon_Lv1)|| _id.Equals(ItemData.nStatusLoon_Lv2) || _id.Equals(ItemData.nStatusLoon_Lv3))
                            {
                                
                            }
                            else if (_id.Equals(ItemData.nRnd_Weapon))
                            {
                                AppData.nWeaponCard += _cnt;
                            }
                            else if (_id.Equals(ItemData.nRnd_Cloth))
                            {
                                AppData.nClothCard += _cnt;
                            }
                            else if (_id.Equals(ItemData.nRubyID))
                            {
                                AppData.nRuby += _cnt;
                            }
                            else if (_id.Equals(ItemData.nStatusPointID))
                            {
                                AppData.nStatusPoint += _cnt;
                            }
                            else if (_id.Equals(ItemData.nRnd_Cloth_Normal))
                            {
                                AppData.nClothNormalCard += _cnt;
                            }
                            else if (_id.Equals(ItemData.nRnd_Weapon_Normal))
                            {
                                AppData.nWeaponNormalCard += _cnt;
                            }

                        }
                        else
                        {
                            // Lower ids become inventory items; the bag's room was checked
                            // above.
                            NormalPost(_id, _cnt);
                        }
                    }
                }
                // Saved once, after all pairs are granted, so the counters and inventory changes
                // are stored together.
                AppData.Save();
                btnRecv.GetComponentInChildren<Text>().text = string.Format("{0}", post.bRecv ? LocalizedDiscription.GetDiscript("disc_Geted") : LocalizedDiscription.GetDiscript("disc_Get"));
            });

            // Needs a "RobyScene" object with a RobySceneCtrl in the loaded scene. The post box is
            // saved here, with bRecv already true, before the rewards are granted.
            var pb = GameObject.Find("RobyScene").GetComponent<RobySceneCtrl>().postbox.GetComponent<PostBox>();
            pb.Save_Bin();
            act();
            // Runs after the grant, so the list redraws with the updated state.
            PostBoxPopup.instance.Reflesh();
        }

    }

    /// <summary>
    /// Returns true as soon as any pair with both parts has an id below nCoinID, meaning that pair
    /// would go into the inventory rather than into a counter.
    /// </summary>
    public bool IsHaveEquipmentItem()
    {
        bool rt = false;
        for (int i = 0; i < liIdCounts.Count; i++)
        {
            if (liIdCounts[i].Length > 1)
            {
                var spld = liIdCounts[i];
                string _strID = spld[0];
                string _strCnt = spld[1];
                int _id = -1;
                int _cnt = 0;
                if (!int.TryParse(_strID, out _id))
                {
                    _id = -1;
                }
                if (!int.TryParse(_strCnt, out _cnt))
                {
                    _cnt = 0;
                }
                if (_id<ItemData.nCoinID)
                {
                    rt = true;
                    break;
                }
                
            }
        }
        return rt;


    }

    private void NormalPost(int _id, int _count)
    {
        // A grant takes at most one cell, whatever its count, so one free cell is needed.
        if (ItemStates.Instance.GetDivCell_InventoryList(ItemStates.liInven).Count + 1 > AppData.nInventoryCapacity)
        {
            MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Inventory_Caution"));
            return;
        }

        if (_id != -1)
        {
            var item = AppData.GetItemData(_id);

            if (item != null)
            {
                // Stacking happens only when an existing cell has the same id and that id is
                // nEtcID or at or above nCoinID. Any other id, such as an equipment id, always
                // gets a new cell.
                var ic = ItemStates.liInven.Find(c => c.nID == _id);
                if (ic != null)
                {
                    if (ic.nID == ItemData.nEtcID || ic.nID>=ItemData.nCoinID)
                    {
                        ic.nCount += _count;
                        // The grant time is stored as text in "yyyy-MM-dd HH:mm:ss" form.
                        ic.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        afterrecv();
                        return;
                    }
                }
                ic = new global::UserInventory.Inventory.InventoryCell();
                // The new cell's index is the list length before Add, which is its position in
                // liInven once it has been added.
                ic.nIdx = ItemStates.liInven.Count;
                ic.nID = _id;
                ic.Upgrade = 0;
                ic.nCount = _count;
                // The critical value comes from the item's level through
                // AppData.SetWeaponCritical.
                ic.Critical = AppData.SetWeaponCritical((int)AppData.GetItemData(ic.nID).nLevel);
                ic.UserID = AppData.strUserID;
                ic.dtGet = GameTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                ItemStates.liInven.Add(ic);
                // The pet setup and PetDB save run only for ids at or above nPetID, and only while
                // the pet's state reads 0, so SetItemState follows this check.
                if (ic.nID >= ItemData.nPetID)
                {
                    string petname = item.strName;
                    if (AppData.GetItemState(petname) == 0)
                    {
                        AppData.InitPetAddon(petname);
                        GameObject.Find("PetDB").GetComponent<PetDB>().Save_Bin();
                    }
                }
                AppData.SetItemState(item.strName, 1);

                // The message shows on both the stacking path and the new-cell path, but not when
                // the bag is full, the id is -1 or no item data is found.
                afterrecv();
            }
        }
    }


}

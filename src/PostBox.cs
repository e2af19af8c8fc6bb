/*
 * Keeps the player's mail between runs by copying it between AppData.liPosts, keyed by DateTime,
 * and the static datas, whose SortedList is keyed by formatted time strings. Each save first calls
 * GetDataFromPosts so that only unclaimed mail still before its deadline is written. The XML form
 * goes to a file, and the binary form goes to AppData.SaveString as Base64. Each load replaces
 * datas and then calls SetPostsFromData to rebuild AppData.liPosts from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class PostBox : MonoBehaviour
{
    /// <summary>
    /// Shared by every PostBox and replaced by each load, so a reference kept to an older instance
    /// no longer sees later changes.
    /// </summary>
    public static PostDatas datas = new PostDatas();

    // The only types that the stored mail may name.
    static readonly SaveDataBinder binder = new SaveDataBinder(typeof(PostDatas), typeof(PostDatas.PostData), typeof(SortedList<string, PostDatas.PostData>), Comparer<string>.Default.GetType());

    private void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void GetDataFromPosts()
    {
        datas.liPosts.Clear();

        foreach (var pair in AppData.liPosts)
        {
            PostDatas.PostData data = pair.Value;
            DateTime recvTime = DateTime.Parse(data.RecvTime);
            DateTime maxTime = DateTime.Parse(data.MaxTime);
            // The test is strict, so mail whose RecvTime equals its MaxTime is dropped along with
            // mail already received.
            if (recvTime < maxTime && !data.bRecv)
            {
                // Keys are formatted to the second, so two DateTime keys differing only in
                // milliseconds make the same string and Add throws.
                datas.liPosts.Add(pair.Key.ToString("yyyy-MM-dd HH:mm:ss"), data);
            }
        }
    }

    public void SetPostsFromData()
    {
        AppData.liPosts.Clear();

        foreach (var pair in datas.liPosts)
        {
            PostDatas.PostData data = pair.Value;

            DateTime keytime = DateTime.Parse(pair.Key);
            DateTime maxTime = DateTime.Parse(data.MaxTime);

            // A taken key moves forward one minute at a time, and the mail's times are rewritten
            // to match. For example, a second mail at 10:00 becomes 10:01 with a deadline seven
            // days later. The rewrite changes the shared PostData, so datas sees it too.
            while (AppData.liPosts.ContainsKey(keytime))
            {
                keytime = keytime.AddMinutes(1);
                maxTime = keytime.AddDays(7);
                data.RecvTime = keytime.ToString("yyyy-MM-dd HH:mm:ss");
                data.MaxTime = maxTime.ToString("yyyy-MM-dd HH:mm:ss");
            }

            if (!AppData.liPosts.ContainsKey(keytime))
            {
                AppData.liPosts.Add(keytime, data);
            }

            // Times are parsed again because the loop above may have rewritten them. Mail that is
            // expired or already received is removed right after being added.
            DateTime recvTime = DateTime.Parse(data.RecvTime);
            DateTime maxt = DateTime.Parse(data.MaxTime);
            if (recvTime >= maxt || pair.Value.bRecv)
            {
                AppData.liPosts.Remove(keytime);
            }
        }
    }

    string strFile_xml = "/PostDatas.xml";
    /// <summary>
    /// PostDatas를 XML로 저장
    /// </summary>
    public void Save_XML()
    {
        // Refreshes datas from AppData first, so the file reflects current mail rather than the
        // last load.
        GetDataFromPosts();

        XmlSerializer serializer = new XmlSerializer(typeof(PostDatas));
        // FileMode.Create replaces any earlier file.
        FileStream stream = new FileStream(Application.persistentDataPath + strFile_xml, FileMode.Create);
        StreamWriter wr = new StreamWriter(stream, System.Text.Encoding.UTF8);
        serializer.Serialize(wr, datas);
        stream.Close();
    }

    /// <summary>
    /// XML로부터 PostDatas로 읽기
    /// </summary>
    public void Load_XML()
    {
        // With no file, both datas and AppData.liPosts stay as they are.
        if (!File.Exists(Application.persistentDataPath + strFile_xml))
            return;

        XmlSerializer serializer = new XmlSerializer(typeof(PostDatas));
        FileStream stream = new FileStream(Application.persistentDataPath + strFile_xml, FileMode.Open);
        StreamReader rd = new StreamReader(stream, System.Text.Encoding.UTF8);
        datas = serializer.Deserialize(rd) as PostDatas;
        stream.Close();


        SetPostsFromData();
    }



    string strFile_bin = "/PostDatas.pst";
    /// <summary>
    /// PostDatas를 Binary로 저장
    /// </summary>
    public void Save_Bin()
    {
        GetDataFromPosts();

        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        formatter.Serialize(stream, datas);

        // Nothing is written to disk here; the Base64 text is handed to AppData under a string
        // key.
        AppData.SaveString("LittleMageUserPost", Convert.ToBase64String(stream.GetBuffer()));
    }

    /// <summary>
    /// Binary로부터 PostDatas로 읽기
    /// </summary>
    public void Load_Bin()
    {
        string mydatas = AppData.LoadString("LittleMageUserPost");
        // A missing or empty stored string leaves the current mail untouched.
        if (!string.IsNullOrEmpty(mydatas))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // The binder limits deserialization to the types listed in its field.
            formatter.Binder = binder;
            MemoryStream stream = new MemoryStream(Convert.FromBase64String(mydatas));
            datas = formatter.Deserialize(stream) as PostDatas;

            SetPostsFromData();
        }
    }

    /// <summary>
    /// 예전 Binary로부터 PostDatas로 읽기
    /// </summary>
    public void Load_PrevBin()
    {
        if (!File.Exists(string.Format("{0}/{1}", Application.persistentDataPath, strFile_bin)))
            return;

        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = binder;
        FileStream stream = new FileStream(string.Format("{0}/{1}", Application.persistentDataPath, strFile_bin), FileMode.Open);
        datas = formatter.Deserialize(stream) as PostDatas;
        stream.Close();

        SetPostsFromData();
    }

    /// <summary>
    /// Only the stored string and AppData.liPosts are cleared. datas keeps its contents until the
    /// next GetDataFromPosts or load.
    /// </summary>
    public static void Clear(string _filename)
    {
        AppData.ReSetString("LittleMageUserPost");
        AppData.liPosts.Clear();
    }

    /// <summary>
    /// 일반적으로 말하는 데이터.
    /// </summary>
    [System.Serializable]
    [XmlRoot("PostDatas")]
    public class PostDatas
    {
        [System.Serializable]
        public class PostData
        {
            public int nIdx;
            public bool bRecv;
            public string RecvTime;     // 도착날짜
            public string strSender;    //보낸사람
            public string strReciver;   // 받는사람
            public string strBody;      // 메우제용
            public string MaxTime;      //최대 Revc날짜로부터 7일후 까지 받을수있음

            public string present;

            public PostData()
            {
                // A new DateTime is DateTime.MinValue, so a default mail has equal RecvTime and
                // MaxTime and is filtered out on save unless both are set.
                DateTime d = new DateTime();
                RecvTime = d.ToString("yyyy-MM-dd HH:mm:ss");
                strSender = "";
                strReciver = "";
                strBody = "";
                d = new DateTime();
                MaxTime = d.ToString("yyyy-MM-dd HH:mm:ss");
                present = "";
            }
        }

        /// <summary>
        /// Hidden from XmlSerializer; xmlPosts carries the same entries in the XML file.
        /// </summary>
        [XmlIgnore]
        public SortedList<string, PostData> liPosts = new SortedList<string, PostData>();

        /// <summary>
        /// XmlSerializer can't write a SortedList, so the XML file holds liPosts as key and mail pairs.
        /// </summary>
        [XmlArray("liPosts")]
        public PostEntry[] xmlPosts
        {
            // Builds a new array on each read, so changes made to the returned array do not reach
            // liPosts.
            get { return liPosts.Select(post => new PostEntry { strKey = post.Key, data = post.Value }).ToArray(); }
            // Replaces the whole list. Duplicate keys in the file make ToDictionary throw.
            set { liPosts = new SortedList<string, PostData>(value.ToDictionary(post => post.strKey, post => post.data)); }
        }

        public class PostEntry
        {
            public string strKey;
            public PostData data;
        }
    }
}

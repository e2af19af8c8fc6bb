/*
 * Serializable mail record with sender, receiver, body, present, RecvDate and MaxDate, all as
 * strings, and IsRecv as an int flag.
 */
using UnityEngine;
using Utility;


[System.Serializable]
public class Post_Cell
{
    [SerializeField]
    public int IsRecv = 0;
    [SerializeField]
    public string Sender = "";
    [SerializeField]
    public string Reciver = "";
    [SerializeField]
    public string Body = "";
    [SerializeField]
    public string Present = "";
    [SerializeField]
    public string RecvDate = "";
    [SerializeField]
    public string MaxDate = "";
}

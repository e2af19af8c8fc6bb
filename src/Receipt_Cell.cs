/*
 * Serializable purchase receipt linking a user to a product id, purchase date and transaction id,
 * all stored as strings.
 */
using UnityEngine;
using Utility;


[System.Serializable]
public class Receipt_Cell
{
    [SerializeField]
    public string UserID = "";
    [SerializeField]
    public string ProductID = "";
    [SerializeField]
    public string PurchaseDate = "";
    [SerializeField]
    public string TransactionID = "";
}

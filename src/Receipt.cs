/*
 * Serializable purchase records: a Receipt holds a product id, a purchase type, and the signed
 * data with its signature, and ReceiptContainer wraps them in one list so JsonUtility can write
 * and read them as a single object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ReceiptContainer 
{
    public List<Receipt> receipts = new List<Receipt>();
}

[Serializable]
public class Receipt
{
    public int id;
    public ReceiptPurchaseType type;
    public string signed_data;
    public string signature;

	public Receipt(int _id, ReceiptPurchaseType _type, string _data, string _sign)
    {
        id = _id;
        type = _type;
        signed_data = _data;
        signature = _sign;
    }

    public void Log()
    {
        Debug.LogFormat("[Receipt] id:{0} type:{1} signed_data:{2} signature:{3}", id, type.ToString(), signed_data, signature);
    }
}

/*
 * Parses a purchase receipt into the two strings sent to the server. SignedData is the store's
 * inner "json" payload, and Receipt is that payload with its signature and transaction id added.
 * Any exception is logged and ends parsing, leaving the fields as set so far.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using SimpleJSON;

public class PurchaseVO
{

    private ObscuredString receipt;
    private ObscuredString signedData;

    public void parse(string purchaseData)
    {
        try
        {
            var N = JSON.Parse(purchaseData);
            // Used when the receipt has no TransactionID.
            string transactionId = "unknown";
            string receiptString = (string)N["Payload"];
            receipt = receiptString;
      
            if (N["TransactionID"] != null)
            {
                transactionId = (string)N["TransactionID"];
            }

            string sData = String.Empty;
            var jsonNode = JSON.Parse((string) receipt);
            var rawString = jsonNode["json"].ToString();
            // ToString gives the quoted, escaped form, e.g. "{\"a\":1}"; unescaping and dropping
            // the outer quotes leaves {"a":1}.
            sData = rawString.Replace("\\\"", "\"");
            sData = sData.Remove(0, 1);
            sData = sData.Remove(sData.Length - 1, 1);
            signedData = sData;

            // Removes the closing brace and quote, then the opening quote and every backslash. The
            // example becomes {"a":1 and then {"a":1,"signature":"…","transactionId":"…"}.
            rawString = rawString.Remove(rawString.LastIndexOf("}"), 2);
            rawString = rawString.Remove(0, 1);
            rawString = rawString.Replace("\\", string.Empty);

            receipt = (ObscuredString)(rawString + ",\"signature\":" + jsonNode["signature"].ToString() 
                + ",\"transactionId\":\"" + transactionId + "\"}");
        }
        catch (Exception)
        {
            ServerController.Instance.DebugOut((int)DebugColor.red, "Exception in buy parsing");
        }
    }

    public string Receipt { get { return receipt; } }
    public string SignedData { get { return signedData; } }
}

/*
 * Dashboard client that answers only ServerReady, by starting the token check on GameManager;
 * every other action is logged as unrecognised.
 */
using UnityEngine;
using System.Text;

public class WS_Dashboard : WS_Client
{
    protected override void Start()
    {
        base.Start();
    }

    public override void ReceiveServerMessage(byte[] bytes)
    {
        // Empty frames are skipped before any decoding.
        if (bytes.Length != 0)
        {
            DataEmit dataReceive = JsonUtility.FromJson<DataEmit>(Encoding.Default.GetString(bytes));
            Debug.Log("data received : " + dataReceive.action + " : " + dataReceive.properties);
            if (dataReceive.action == "ServerReady")
            {
                gameManager.CheckToken();
            }
            else
            {
                Debug.LogWarning(dataReceive.action + " ACTION NOT RECOGNIZED on WS_Connection");
                UserLogManager.Instance.AddLog("Action not recognized : " + dataReceive.action);
            }
        }
    }
}

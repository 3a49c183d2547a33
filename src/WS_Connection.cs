/*
 * Connection-scene client that handles two server actions: ServerReady starts the token check, and
 * "new id" stores the member id sent by the server.
 */
using UnityEngine;
using TMPro;
using System;
using System.Text;

public class WS_Connection : WS_Client
{
    protected override void Start()
    {
        base.Start();
    }

    void Update()
    {
    }

    public override void ReceiveServerMessage(byte[] bytes)
    {
        // Empty frames are ignored; anything else must decode to a DataEmit, and unknown actions
        // are only logged.
        if (bytes.Length != 0)
        {
            DataEmit dataReceive = JsonUtility.FromJson<DataEmit>(Encoding.Default.GetString(bytes));
            Debug.Log("Receive message : " + dataReceive.action);
            switch (dataReceive.action)
            {
                case "ServerReady":
                    gameManager.CheckToken();
                    break;
                case "new id":
                    gameManager.idMember = dataReceive.properties;
                    break;
                default:
                    UserLogManager.Instance.AddLog("Action not recognized : " + dataReceive.action);
                    break;
            }
        }
    }
}

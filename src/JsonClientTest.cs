/*
 * Opens a JSON TCP client to port 11500 on localhost and logs its debug messages, its errors and
 * each received OpModel as serialized text. Every frame Update pumps the client, and every 30th
 * frame it sends a fixed test OpModel; OnDestroy disconnects.
 */
using System;
using UnityEngine;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Client.TCP;
using Norvelia.Core.Shared.Models.Client;

public class JsonClientTest : MonoBehaviour
{
    #region Unity Methods

    private JsonTCPClient<OpModel> client;

    private void Start()
    {
        client = new JsonTCPClient<OpModel>();
        client.Connect("localhost", 11500);
        client.OnDebugMessage += Debug.Log;
        client.OnError += Debug.LogException;
        client.OnMessageRecieved += Client_OnMessageRecieved;
    }

    private void Client_OnMessageRecieved(OpModel message)
    {
        Debug.Log(Manager.Serialize(message));
    }

    private void Update()
    {
        client.Update();
        // At 60 frames per second, this sends about two messages per second.
        if (Time.frameCount % 30 == 0)
        {
            client.SendMessage(new OpModel()
            {
                Action = "123213",
                ApplicationId = "qweqwedf",
                Data = "qweqwe",
                OrganizationId = "asdasdasd",
                Token = "token",
                UserId = "userId",
            });
        }
    }

    private void OnDestroy()
    {
        client.Disconnect();
    }

    #endregion
}

/*
 * What Lua drives on Game around a scene change, the channel's reward and the server list. While a
 * scene loads, a loading screen (the root object named LOADING_OBJECT, kept across the load) covers it;
 * once Lua has set up for the new scene, it wakes the scene's own objects (the children of its root
 * SCENE_INIT_OBJECT, saved inactive so that nothing starts before Lua) and takes the loading screen away.
 */
using System;
using System.Collections;
using UnityEngine;
using VALSANEX;
using VALSANEX.Core;

public partial class Game
{
    private const string LOADING_OBJECT = "Loading";
    private const string SCENE_INIT_OBJECT = "SceneInit";

    public void ClearLoadingObject()
    {
        GameObject loading = GameObject.Find("/" + LOADING_OBJECT);
        if (loading != null)
        {
            Destroy(loading);
        }
    }

    public void ActivateSceneInitObject()
    {
        GameObject init = GameObject.Find("/" + SCENE_INIT_OBJECT);
        if (init == null)
        {
            return;
        }
        for (int i = 0; i < init.transform.childCount; i++)
        {
            init.transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    // The channel's reward for its players: the SDK claims it for the player in game; what it gives
    // comes back from the game server.
    public void ApplyChannelAward()
    {
        m_sdk.CallSdkMethod("ApplyChannelAward", m_iUID);
    }

    // Asks the entrance again for the server list, in that language, as the init step does; at ip
    // instead of the configured host when given (a test server on the local network). Once parsed, the
    // client counts as connected to that network (SYSServerSystem.BeConnectLan: no maintenance stop).
    public IEnumerator ReloadServerList(string lang, string ip)
    {
        string url = m_data.EntranceUrl;
        if (!string.IsNullOrEmpty(ip))
        {
            UriBuilder entrance = new UriBuilder(url);
            entrance.Host = ip;
            url = entrance.Uri.ToString();
        }
        Hashtable body = new Hashtable
        {
            { "channeltype", m_sdk.Data.ChannelType },
            { "version", m_data.GameVersion.VersionString },
            { "os", ((int)Application.platform).ToString() },
            { "pkg", m_data.BuildInVersion },
            { "release", "true" },
            { "lang", lang },
        };
        using (HttpRequest request = new HttpRequest(url, HttpRequest.RequestMethod.Post, MiniJSON.jsonEncode(body)))
        {
            yield return request.Send();
            if (request.Success && ParseServerInfo(request.Text))
            {
                SYSServerSystem.Instance().BeConnectLan = true;
            }
            else
            {
                Debug.LogError("server list from " + url + " not read");
            }
        }
    }
}

/*
 * Builds the startup settings once, at construction, by decoding the bundled LocalData text as
 * JSON and copying six keys into the inherited properties; StatisticsUrl and SvnVersion feed
 * differently named properties.
 */
using System;
using System.Collections;

public class GameData : VALSANEX.Game.IGameData
{
    public GameData()
    {
        Hashtable Table = VALSANEX.MiniJSON.jsonDecode(VALSANEX.ResourceMgr.SyncLoadTextFromResourcesFolder("LocalData")) as Hashtable;

        EntranceUrl = (string)Table["EntranceUrl"];
        ClientLogUrl = (string)Table["StatisticsUrl"];
        // Convert turns a missing key into 0 or false.
        BuildInVersion = Convert.ToInt32(Table["SvnVersion"]);
        ShowDownloadConfirmDialog = Convert.ToBoolean(Table["ShowDownloadConfirmDialog"]);
        UpdateUab = Convert.ToBoolean(Table["UpdateUab"]);
        AssetBundleUrl = Convert.ToString(Table["AssetBundleUrl"]);
    }

    public bool CheckFlag
    {
        get;
        set;
    }
}

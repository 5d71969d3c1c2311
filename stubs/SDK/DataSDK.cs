// Stand-in for the analytics SDK (DataSDK): keeps the events it is given and a device id; sends nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALSANEX.Game
{
    public static class DataSDK
    {
        private const string LOCAL_ID_KEY = "datasdk_local_id";

        // Each event as its name and values, oldest first.
        public static readonly List<object[]> Events = new List<object[]>();

        // The id the SDK gives this device, kept across runs.
        public static string LocalId
        {
            get
            {
                string id = PlayerPrefs.GetString(LOCAL_ID_KEY, string.Empty);
                if (id.Length == 0)
                {
                    id = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString(LOCAL_ID_KEY, id);
                }
                return id;
            }
        }

        // Nothing is queued, so there is nothing to send.
        public static void Tick()
        {
        }

        public static void OnEvent(string name, params object[] values)
        {
            object[] e = new object[values.Length + 1];
            e[0] = name;
            values.CopyTo(e, 1);
            Events.Add(e);
        }
    }
}

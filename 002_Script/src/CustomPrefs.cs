/*
 * A static key/value preference store that keeps values in memory and mirrors them to a text
 * config file, one "key*value" line per entry. Every Set rewrites the whole file, and ReadFromFile
 * reloads it, replacing what is in memory. Values read back from the file are strings, so the
 * typed getters convert them. For example, SetBool("a", true) writes "a*True", and after a reload
 * GetBool parses "True" back to true.
 */
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;
using UnityEngine;

public class CustomPrefs
{
    /// <summary>
    /// Resolves to two directory levels above Application.dataPath, so the file sits outside the
    /// project's data folder.
    /// </summary>
    public readonly static string prefsFilePath = Application.dataPath + "/../../Tools/PrefabToolbar/PrefsConfig.config";

	/// <summary>
	/// Separates key from value on each line, so a key containing it cannot round-trip.
	/// </summary>
	public readonly static char seprator = '*';
	
	//config
	private static Dictionary<string, object> config = new Dictionary<string,object>();
	
	#region public method
	public static void SetBool(string name, bool val)
	{
		Set(name, val);
	}
	
	public static void SetInt(string name, int val)
	{
		Set(name, val);
	}
	
	public static void SetString(string name, string val)
	{
		Set(name, val);	
	}
	
	public static bool GetBool(string name, bool defaultValue)
	{
		object val = Get(name);
		bool ret =  val == null ? defaultValue : Convert.ToBoolean(val);
		return ret;
	}
	
	public static int GetInt(string name, int defaultValue)
	{
		object val = Get(name);
		int ret = val == null ? defaultValue : Convert.ToInt32(val);
		return ret;
	}
	
	public static string GetString(string name, string defaultValue)
	{
		object val = Get(name);
		string ret = val == null ? defaultValue : (string)val;
		return ret;
	}
	#endregion public method
	
	#region private method
	/// <summary>
	/// Empty or null names are rejected with an error and nothing is saved; otherwise the value is
	/// inserted or overwritten, then the full dictionary is flushed.
	/// </summary>
	private static void Set(string name, object val)
	{
		if(!string.IsNullOrEmpty(name))
		{
			//exit
			if(config.ContainsKey(name))
			{
				config[name] = val;
			}
			else
			{
				config.Add(name, val);
			}
		
			//save to file
			SaveToFile();
		}
		else
		{
			Debug.LogError("KeyName is invalid!");
		}
	}
	
	/// <summary>
	/// Returns null both for an unknown key and for an invalid name, which makes the public getters
	/// fall back to their default.
	/// </summary>
	private static object Get(string name)
	{
		object val = null;
		if(!string.IsNullOrEmpty(name))
		{
			if(config.ContainsKey(name))
			{
				val = config[name];
			}
			else
			{
				val = null;
			}
		}
		else
		{
			Debug.LogError("KeyName is invalid!");
			val = null;
		}
		
		return val;
	}
	
	private static void SaveToFile()
	{
		// The false argument truncates the file, so the dictionary is always written out in full.
		using(StreamWriter sw = new StreamWriter(prefsFilePath, false, Encoding.UTF8))
		{
			foreach(var pair in config)
			{
				sw.WriteLine(pair.Key + seprator + pair.Value.ToString());
			}
		}
	}

    /// <summary>
    /// Clears first, so values set before the call are dropped. Only the text between the first and
    /// second separator becomes the value. A key repeated in the file makes Dictionary.Add throw.
    /// </summary>
    public static void ReadFromFile()
    {
        config.Clear();
        string[] text = File.ReadAllLines(prefsFilePath);
        for (int i = 0; i < text.Length; i++) {
            string[] strs = text[i].Split(seprator);
            config.Add(strs[0], strs[1]);
        }
    }

	#endregion private method
}

/*
 * Static key-value settings store kept in six typed dictionaries and written as JSON with Json.NET
 * under Application.persistentDataPath. The store loads once at type initialization; if the file
 * cannot be read or parsed, known keys are copied from Unity PlayerPrefs and the file is written.
 * Every setter, DeleteKey, DeleteAll and each getter that inserts a default rewrites the whole
 * file through Save. Save's target file depends on whether a gitSaveId key is present. LoadByGit
 * and LoadLocal swap in whole dictionaries, then push saved areas, map lists, language and toggle
 * states into scene singletons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PlayerPref
{
	/// <summary>
	/// Serialized shape of the store. Each typed dictionary holds its keys separately, so the same
	/// key may hold an int and a bool at once.
	/// </summary>
	private class PlayerPrefsSave
	{
		public Dictionary<string, int> DicInt = new Dictionary<string, int>();

		public Dictionary<string, float> DicFloat = new Dictionary<string, float>();

		public Dictionary<string, bool> DicBool = new Dictionary<string, bool>();

		public Dictionary<string, string> DicString = new Dictionary<string, string>();

		/// <summary>
		/// Per-key maps from Area to string, read back for BXSwitch and TypeChoose.
		/// </summary>
		public Dictionary<string, Dictionary<Area, string>> DicAreaString = new Dictionary<string, Dictionary<Area, string>>();

		/// <summary>
		/// Per-key maps from Map to string lists; the MapList entry feeds MapSelect.IdleSave.
		/// </summary>
		public Dictionary<string, Dictionary<Map, List<string>>> DicMapListString = new Dictionary<string, Dictionary<Map, List<string>>>();

		/// <summary>
		/// Parameterless constructor with empty dictionaries, used when Json.NET deserializes this
		/// type.
		/// </summary>
		public PlayerPrefsSave()
		{
		}

		public PlayerPrefsSave(bool Init)
		{
			string path = Application.persistentDataPath + "/PlayerPrefs.json";
			// A missing file, unreadable text or a failed parse all throw here and fall into the
			// migration branch. A parse that returns null throws on loaded.DicInt.
			try
			{
				PlayerPrefsSave loaded = JsonConvert.DeserializeObject<PlayerPrefsSave>(File.ReadAllText(path));
				DicInt = loaded.DicInt;
				DicFloat = loaded.DicFloat;
				DicBool = loaded.DicBool;
				DicString = loaded.DicString;
				DicAreaString = loaded.DicAreaString;
				DicMapListString = loaded.DicMapListString;
			}
			catch
			{
				// Integer PlayerPrefs flags become bools, with any nonzero value reading as true:
				// 2 gives true and 0 gives false.
				if (PlayerPrefs.HasKey("AutoMapMode"))
				{
					DicBool.Add("AutoMapMode", PlayerPrefs.GetInt("AutoMapMode") != 0);
				}
				if (PlayerPrefs.HasKey("poiVisible"))
				{
					DicBool.Add("poiVisible", PlayerPrefs.GetInt("poiVisible") != 0);
				}
				if (PlayerPrefs.HasKey("runInBackground"))
				{
					DicBool.Add("runInBackground", PlayerPrefs.GetInt("runInBackground") != 0);
				}
				if (PlayerPrefs.HasKey("soundVisible"))
				{
					DicBool.Add("soundVisible", PlayerPrefs.GetInt("soundVisible") != 0);
				}
				if (PlayerPrefs.HasKey("telVisible"))
				{
					DicBool.Add("telVisible", PlayerPrefs.GetInt("telVisible") != 0);
				}
				if (PlayerPrefs.HasKey("WinMode"))
				{
					DicBool.Add("WinMode", PlayerPrefs.GetInt("WinMode") != 0);
				}
				if (PlayerPrefs.HasKey("CurrentDate"))
				{
					DicString.Add("CurrentDate", PlayerPrefs.GetString("CurrentDate"));
				}
				if (PlayerPrefs.HasKey("CurrentFileId"))
				{
					DicString.Add("CurrentFileId", PlayerPrefs.GetString("CurrentFileId"));
				}
				if (PlayerPrefs.HasKey("CurrentTime"))
				{
					DicString.Add("CurrentTime", PlayerPrefs.GetString("CurrentTime"));
				}
				if (PlayerPrefs.HasKey("ACCOUNT"))
				{
					// The stored account string is kept unchanged if it decrypts and splits on a
					// comma into at least two parts. Otherwise, when Decrypt throws or fewer than
					// two parts come back, the raw value is encrypted before storing and the
					// PlayerPrefs key is deleted.
					try
					{
						string[] parts = EncryptHelper.Decrypt(PlayerPrefs.GetString("ACCOUNT")).Split(',');
						string account = parts[0];
						string password = parts[1];
						DicString.Add("ACCOUNT", PlayerPrefs.GetString("ACCOUNT"));
					}
					catch
					{
						DicString.Add("ACCOUNT", EncryptHelper.Encrypt(PlayerPrefs.GetString("ACCOUNT")));
						PlayerPrefs.DeleteKey("ACCOUNT");
					}
				}
				if (PlayerPrefs.HasKey("Language"))
				{
					DicString.Add("Language", PlayerPrefs.GetString("Language"));
				}
				if (!File.Exists(path))
				{
					File.Create(path).Dispose();
				}
				// Writes the migrated values so the next start takes the file branch; keys absent
				// from PlayerPrefs are simply missing.
				File.WriteAllText(path, JsonConvert.SerializeObject(this));
			}
		}
	}

	/// <summary>
	/// Built at type initialization, so the file is read or created no later than the first access
	/// to a PlayerPref member.
	/// </summary>
	private static PlayerPrefsSave playerPrefsSave = new PlayerPrefsSave(true);

	/// <summary>
	/// Raised by LoadByGit and LoadLocal only in the YSDT scene, after the toggles have been
	/// synced.
	/// </summary>
	public static System.Action loadSaveComplate;

	public static void LoadByGit(string jsonText)
	{
		// The parsed dictionaries replace the current ones wholesale, so keys missing from
		// jsonText are dropped, not merged.
		PlayerPrefsSave loaded = JsonConvert.DeserializeObject<PlayerPrefsSave>(jsonText);
		playerPrefsSave.DicInt = loaded.DicInt;
		playerPrefsSave.DicFloat = loaded.DicFloat;
		playerPrefsSave.DicBool = loaded.DicBool;
		playerPrefsSave.DicString = loaded.DicString;
		playerPrefsSave.DicAreaString = loaded.DicAreaString;
		playerPrefsSave.DicMapListString = loaded.DicMapListString;
		// Without a saved entry, the singletons get fresh empty dictionaries that are not stored
		// back.
		if (HasKey("BXSwitch"))
		{
			BXSwitch.Instance.AreaOpen = GetAreaString("BXSwitch");
		}
		else
		{
			BXSwitch.Instance.AreaOpen = new Dictionary<Area, string>();
		}
		if (HasKey("TypeChoose"))
		{
			TypeChoose.Instance.AreaType = GetAreaString("TypeChoose");
		}
		else
		{
			TypeChoose.Instance.AreaType = new Dictionary<Area, string>();
		}
		if (HasKey("MapList"))
		{
			MapSelect.Instance.IdleSave = GetMapListString("MapList");
			// IdleSave is the same dictionary object held in the store. The empty lists added here
			// for Map values missing from the save therefore land in the store and are written by
			// the next Save.
			foreach (Map map in Enum.GetValues(typeof(Map)))
			{
				if (!MapSelect.Instance.IdleSave.ContainsKey(map))
				{
					MapSelect.Instance.IdleSave.Add(map, new List<string>());
				}
			}
		}
		else
		{
			MapSelect.Instance.IdleSave = new Dictionary<Map, List<string>>();
			foreach (Map map in Enum.GetValues(typeof(Map)))
			{
				MapSelect.Instance.IdleSave.Add(map, new List<string>());
			}
		}
		LanguageManager.Ins.SetShowLanguage(GetString("Language"));
		// Each toggle's Switch runs only when its state differs from the saved bool. An absent key
		// reads as false, so it switches an open toggle off.
		if (SceneManager.GetActiveScene().name == "YSDT")
		{
			if (POIVisible.Instance.isVisible != GetBool("poiVisible"))
			{
				POIVisible.Instance.Switch();
			}
			if (TeleportSwitch.Instance.isOpen != GetBool("telVisible"))
			{
				TeleportSwitch.Instance.Switch();
			}
			if (MouseTipSwitch.Instance.isOpen != GetBool("mouthTipVisible"))
			{
				MouseTipSwitch.Instance.Switch();
			}
			if (UndergroundSwitch.Instance.isOpen != GetBool("UndergroundSwitch"))
			{
				UndergroundSwitch.Instance.Switch();
			}
			if (SoundSwitch.Instance.isOpen != GetBool("soundVisible"))
			{
				SoundSwitch.Instance.Switch();
			}
			if (AutoMapEx1.Instance.isOpen != GetBool("AutoMapEx1"))
			{
				AutoMapEx1.Instance.Switch();
			}
			if (WinTopSwitch.Instance.isOpen != GetBool("WinTopSwitch"))
			{
				WinTopSwitch.Instance.Switch();
			}
			// For runInBackground the stored value is kept as the inverse of
			// BackgroundSwitch.isOpen: isOpen true with a saved true rewrites it to false.
			if (BackgroundSwitch.Instance.isOpen == GetBool("runInBackground"))
			{
				SetBool("runInBackground", !BackgroundSwitch.Instance.isOpen);
			}
			// WinMode and AutoMapMode go the other way: the switch state is written into the store
			// rather than applied from it.
			if (WinSwitch.Instance.isOpen != GetBool("WinMode"))
			{
				SetBool("WinMode", WinSwitch.Instance.isOpen);
			}
			if (AutoMapSwitch.Instance.isOpen != GetBool("AutoMapMode"))
			{
				SetBool("AutoMapMode", AutoMapSwitch.Instance.isOpen);
			}
			if (loadSaveComplate != null)
			{
				loadSaveComplate();
			}
		}
		// The target file follows the freshly loaded data: if it contains gitSaveId, this writes
		// webPlayerPrefs.json.
		Save();
		Debug.Log("LoadedGitSave");
	}

	public static void LoadLocal()
	{
		// Reads PlayerPrefs.json directly with no fallback, so a missing or invalid file throws
		// out of this method.
		PlayerPrefsSave loaded = JsonConvert.DeserializeObject<PlayerPrefsSave>(File.ReadAllText(Application.persistentDataPath + "/PlayerPrefs.json"));
		playerPrefsSave.DicInt = loaded.DicInt;
		playerPrefsSave.DicFloat = loaded.DicFloat;
		playerPrefsSave.DicBool = loaded.DicBool;
		playerPrefsSave.DicString = loaded.DicString;
		playerPrefsSave.DicAreaString = loaded.DicAreaString;
		playerPrefsSave.DicMapListString = loaded.DicMapListString;
		if (HasKey("BXSwitch"))
		{
			BXSwitch.Instance.AreaOpen = GetAreaString("BXSwitch");
		}
		else
		{
			BXSwitch.Instance.AreaOpen = new Dictionary<Area, string>();
		}
		if (HasKey("TypeChoose"))
		{
			TypeChoose.Instance.AreaType = GetAreaString("TypeChoose");
		}
		else
		{
			TypeChoose.Instance.AreaType = new Dictionary<Area, string>();
		}
		if (HasKey("MapList"))
		{
			MapSelect.Instance.IdleSave = GetMapListString("MapList");
			foreach (Map map in Enum.GetValues(typeof(Map)))
			{
				if (!MapSelect.Instance.IdleSave.ContainsKey(map))
				{
					MapSelect.Instance.IdleSave.Add(map, new List<string>());
				}
			}
		}
		else
		{
			MapSelect.Instance.IdleSave = new Dictionary<Map, List<string>>();
			foreach (Map map in Enum.GetValues(typeof(Map)))
			{
				MapSelect.Instance.IdleSave.Add(map, new List<string>());
			}
		}
		LanguageManager.Ins.SetShowLanguage(GetString("Language"));
		if (SceneManager.GetActiveScene().name == "YSDT")
		{
			if (POIVisible.Instance.isVisible != GetBool("poiVisible"))
			{
				POIVisible.Instance.Switch();
			}
			if (TeleportSwitch.Instance.isOpen != GetBool("telVisible"))
			{
				TeleportSwitch.Instance.Switch();
			}
			if (SoundSwitch.Instance.isOpen != GetBool("soundVisible"))
			{
				SoundSwitch.Instance.Switch();
			}
			if (MouseTipSwitch.Instance.isOpen != GetBool("mouthTipVisible"))
			{
				MouseTipSwitch.Instance.Switch();
			}
			if (UndergroundSwitch.Instance.isOpen != GetBool("UndergroundSwitch"))
			{
				UndergroundSwitch.Instance.Switch();
			}
			if (AutoMapEx1.Instance.isOpen != GetBool("AutoMapEx1"))
			{
				AutoMapEx1.Instance.Switch();
			}
			if (WinTopSwitch.Instance.isOpen != GetBool("WinTopSwitch"))
			{
				WinTopSwitch.Instance.Switch();
			}
			if (BackgroundSwitch.Instance.isOpen == GetBool("runInBackground"))
			{
				SetBool("runInBackground", !BackgroundSwitch.Instance.isOpen);
			}
			if (WinSwitch.Instance.isOpen != GetBool("WinMode"))
			{
				SetBool("WinMode", WinSwitch.Instance.isOpen);
			}
			if (AutoMapSwitch.Instance.isOpen != GetBool("AutoMapMode"))
			{
				SetBool("AutoMapMode", AutoMapSwitch.Instance.isOpen);
			}
			if (loadSaveComplate != null)
			{
				loadSaveComplate();
			}
		}
		// Removing gitSaveId makes Save, which DeleteKey calls, write back to PlayerPrefs.json.
		DeleteKey("gitSaveId");
		Debug.Log("LoadedLocalSave");
	}

	public static void DeleteAll()
	{
		// Clearing also removes gitSaveId, so the following Save targets PlayerPrefs.json.
		playerPrefsSave.DicInt.Clear();
		playerPrefsSave.DicFloat.Clear();
		playerPrefsSave.DicBool.Clear();
		playerPrefsSave.DicString.Clear();
		playerPrefsSave.DicAreaString.Clear();
		playerPrefsSave.DicMapListString.Clear();
		Save();
	}

	public static bool DeleteKey(string key)
	{
		// Remove is the left operand of each ||, so it runs on every dictionary even after an
		// earlier hit. The result is true if any dictionary held the key, and the file is saved
		// either way.
		bool removed = playerPrefsSave.DicInt.Remove(key);
		removed = (playerPrefsSave.DicFloat.Remove(key) || removed);
		removed = (playerPrefsSave.DicBool.Remove(key) || removed);
		removed = (playerPrefsSave.DicString.Remove(key) || removed);
		removed = (playerPrefsSave.DicAreaString.Remove(key) || removed);
		removed = (playerPrefsSave.DicMapListString.Remove(key) || removed);
		Save();
		return removed;
	}

	/// <summary>
	/// A missing key gets defaultValue stored and saved, so GetFloat("a", 5) followed by
	/// GetFloat("a", 7) returns 5 both times. Each overload taking a default behaves the same way.
	/// </summary>
	public static float GetFloat(string key, float defaultValue)
	{
		if (playerPrefsSave.DicFloat.ContainsKey(key))
		{
			return playerPrefsSave.DicFloat[key];
		}
		playerPrefsSave.DicFloat.Add(key, defaultValue);
		Save();
		return defaultValue;
	}

	/// <summary>
	/// Reads without writing; a missing key yields 0 and is not stored.
	/// </summary>
	public static float GetFloat(string key)
	{
		if (playerPrefsSave.DicFloat.ContainsKey(key))
		{
			return playerPrefsSave.DicFloat[key];
		}
		return 0f;
	}

	public static int GetInt(string key, int defaultValue)
	{
		if (playerPrefsSave.DicInt.ContainsKey(key))
		{
			return playerPrefsSave.DicInt[key];
		}
		playerPrefsSave.DicInt.Add(key, defaultValue);
		Save();
		return defaultValue;
	}

	public static int GetInt(string key)
	{
		if (playerPrefsSave.DicInt.ContainsKey(key))
		{
			return playerPrefsSave.DicInt[key];
		}
		return 0;
	}

	public static bool GetBool(string key, bool defaultValue)
	{
		if (playerPrefsSave.DicBool.ContainsKey(key))
		{
			return playerPrefsSave.DicBool[key];
		}
		playerPrefsSave.DicBool.Add(key, defaultValue);
		Save();
		return defaultValue;
	}

	public static bool GetBool(string key)
	{
		if (playerPrefsSave.DicBool.ContainsKey(key))
		{
			return playerPrefsSave.DicBool[key];
		}
		return false;
	}

	public static string GetString(string key, string defaultValue)
	{
		if (playerPrefsSave.DicString.ContainsKey(key))
		{
			return playerPrefsSave.DicString[key];
		}
		playerPrefsSave.DicString.Add(key, defaultValue);
		Save();
		return defaultValue;
	}

	public static string GetString(string key)
	{
		if (playerPrefsSave.DicString.ContainsKey(key))
		{
			return playerPrefsSave.DicString[key];
		}
		return "";
	}

	/// <summary>
	/// The defaultValue reference itself is stored, so later changes the caller makes to that
	/// dictionary show up in the store.
	/// </summary>
	public static Dictionary<Area, string> GetAreaString(string key, Dictionary<Area, string> defaultValue)
	{
		if (playerPrefsSave.DicAreaString.ContainsKey(key))
		{
			return playerPrefsSave.DicAreaString[key];
		}
		playerPrefsSave.DicAreaString.Add(key, defaultValue);
		Save();
		return defaultValue;
	}

	/// <summary>
	/// Returns null for a missing key, not an empty dictionary.
	/// </summary>
	public static Dictionary<Area, string> GetAreaString(string key)
	{
		if (playerPrefsSave.DicAreaString.ContainsKey(key))
		{
			return playerPrefsSave.DicAreaString[key];
		}
		return null;
	}

	public static Dictionary<Map, List<string>> GetMapListString(string key, Dictionary<Map, List<string>> defaultValue)
	{
		if (playerPrefsSave.DicMapListString.ContainsKey(key))
		{
			return playerPrefsSave.DicMapListString[key];
		}
		playerPrefsSave.DicMapListString.Add(key, defaultValue);
		Save();
		return defaultValue;
	}

	public static Dictionary<Map, List<string>> GetMapListString(string key)
	{
		if (playerPrefsSave.DicMapListString.ContainsKey(key))
		{
			return playerPrefsSave.DicMapListString[key];
		}
		return null;
	}

	/// <summary>
	/// True if any of the six dictionaries holds the key, whatever its type.
	/// </summary>
	public static bool HasKey(string key)
	{
		bool found = playerPrefsSave.DicInt.ContainsKey(key);
		found = (playerPrefsSave.DicFloat.ContainsKey(key) || found);
		found = (playerPrefsSave.DicBool.ContainsKey(key) || found);
		found = (playerPrefsSave.DicString.ContainsKey(key) || found);
		found = (playerPrefsSave.DicAreaString.ContainsKey(key) || found);
		return found | playerPrefsSave.DicMapListString.ContainsKey(key);
	}

	public static void Save()
	{
		// The whole store is serialized on every call. A gitSaveId key of any type sends the write
		// to webPlayerPrefs.json; otherwise PlayerPrefs.json is used.
		string path = Application.persistentDataPath + ((!HasKey("gitSaveId")) ? "/PlayerPrefs.json" : "/webPlayerPrefs.json");
		if (!File.Exists(path))
		{
			File.Create(path).Dispose();
		}
		File.WriteAllText(path, JsonConvert.SerializeObject(playerPrefsSave));
	}

	/// <summary>
	/// Inserts or overwrites, then rewrites the whole file. Each Set overload follows this pattern,
	/// so a batch of sets costs one file write per call.
	/// </summary>
	public static void SetFloat(string key, float value)
	{
		if (playerPrefsSave.DicFloat.ContainsKey(key))
		{
			playerPrefsSave.DicFloat[key] = value;
		}
		else
		{
			playerPrefsSave.DicFloat.Add(key, value);
		}
		Save();
	}

	public static void SetInt(string key, int value)
	{
		if (playerPrefsSave.DicInt.ContainsKey(key))
		{
			playerPrefsSave.DicInt[key] = value;
		}
		else
		{
			playerPrefsSave.DicInt.Add(key, value);
		}
		Save();
	}

	public static void SetBool(string key, bool value)
	{
		if (playerPrefsSave.DicBool.ContainsKey(key))
		{
			playerPrefsSave.DicBool[key] = value;
		}
		else
		{
			playerPrefsSave.DicBool.Add(key, value);
		}
		Save();
	}

	public static void SetString(string key, string value)
	{
		if (playerPrefsSave.DicString.ContainsKey(key))
		{
			playerPrefsSave.DicString[key] = value;
		}
		else
		{
			playerPrefsSave.DicString.Add(key, value);
		}
		Save();
	}

	public static void SetAreaString(string key, Dictionary<Area, string> value)
	{
		if (playerPrefsSave.DicAreaString.ContainsKey(key))
		{
			playerPrefsSave.DicAreaString[key] = value;
		}
		else
		{
			playerPrefsSave.DicAreaString.Add(key, value);
		}
		Save();
	}

	public static void SetMapListString(string key, Dictionary<Map, List<string>> value)
	{
		if (playerPrefsSave.DicMapListString.ContainsKey(key))
		{
			playerPrefsSave.DicMapListString[key] = value;
		}
		else
		{
			playerPrefsSave.DicMapListString.Add(key, value);
		}
		Save();
	}
}

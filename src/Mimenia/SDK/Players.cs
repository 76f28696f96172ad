using System;
using System.Collections;
using System.IO;
using Mimenia.SDK.SocialPlatforms;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Mimenia.SDK
{
	// The players of a session: the user's own, loaded from its save in Application.persistentDataPath (a new
	// game when there is none), and the friends whose cities could be visited.
	public static class Players
	{
		private const string SaveName = "data_0";

		public static string SavePath
		{
			get { return Path.Combine(Application.persistentDataPath, SaveName + ".json"); }
		}

		public static Player ActiveOrLoading
		{
			get { return Player.Active != null ? Player.Active : Player.Current; }
		}

		// Waits one frame, so that every scene object has woken and subscribed, then loads the user's game.
		internal static IEnumerator StartGame(Player _home)
		{
			yield return null;
			Player.MakeActive(_home);
			_home.Load(Read(), true);
		}

		// A friend's city comes from the game server once SocialManager has its status Available; the server
		// keeps no cities (SocialManager.DownLoadProfile answers NotLoaded), so the user stays at home.
		public static void LoadFriend(SocialManager.SocialData _friend)
		{
			if (_friend == null || Player.Current == null || _friend.id == Player.Current.UserId)
				return;
			if (_friend.Status != SocialManager.SocialData.SaveStatus.Available)
			{
				Debug.Log("Players: no city of " + _friend.name + " to visit");
				return;
			}
			Debug.Log("Players: the server handed over no city of " + _friend.name);
		}

		public static void ReturnHome()
		{
			var home = Player.Current;
			if (home == null || Player.Active == home)
				return;
			var guest = Player.Active;
			Player.MakeActive(home);
			if (guest != null)
				Object.Destroy(guest.gameObject);
		}

		// The help report (UISettingsInterface.MakeReport) attaches the save it finds in PlayerPrefs under
		// SaveName, so the save is copied there too.
		internal static void Write(JsonObject _save)
		{
			string text = _save.ToString();
			string temp = SavePath + ".tmp";
			File.WriteAllText(temp, text);
			File.Move(temp, SavePath, true);
			PlayerPrefs.SetString(SaveName, text);
		}

		// Null when there is no save. A save that cannot be read is kept aside as .bad, and a new game starts.
		private static JsonObject Read()
		{
			string path = SavePath;
			if (!File.Exists(path))
				return null;
			try
			{
				return JsonObject.Parse(File.ReadAllText(path));
			}
			catch (Exception e)
			{
				Debug.LogError("Players: the save " + path + " cannot be read (" + e.Message + "), a new game starts");
				File.Copy(path, path + ".bad", true);
				return null;
			}
		}
	}
}

/*
 * Holds, in one object found through the static instance, the reward amounts, rooms, balls and
 * photos, the choices of the match being played and flags passed between scripts. Awake points
 * instance at itself and keeps the object across loads. It reads the saved user from UserData.json
 * under the persistent data path, or starts a new UserData when that file is absent. SaveUserData
 * writes it back.
 */
using System;
using System.IO;
using UnityEngine;


/// <summary>
/// Shared state and settings, one instance kept across scene loads; holds the user's saved data.
/// </summary>
public class GameData : MonoBehaviour {

	public static GameData instance;

	public enum GameModes { SINGLE, VSCPU }

	[Serializable]
	public class Room {
		public string SceneName;
		public string SceneTitle;
		public Sprite SceneImage;
		public int SceneCashPrize;
		public int ScenePointsPrize;
		public int SceneEntryFee;
	}

	[Serializable]
	public class Ball {
		public Texture Texture;
	}

	[Header("Rewards")]
	public int DailyBonus;
	public int RewardedVideoBonus;
	public int FacebookConnectBonus;
	public int FacebookShareBonus;
	public int InviteBonusPerFriend;

	[Header("Settings")]
	public string AndroidMoreGamesURL;
	public Room[] ScenesList;
	public Ball[] Balls;
	public Sprite PlayerPhoto;
	public Sprite RivalPhoto;
	public string RivalName;

	[Header("Match")]
	public GameModes GameMode;
	public int SelectedScene;
	public int PlayerScore;
	public int RivalScore;

	[Header("Flags")]
	public bool UpdateGui;
	public bool isFBConnected;
	public bool FBFirstLogin;
	public int videoRewarded;

	public UserData UserData;

	private static string UserDataPath { get { return Path.Combine(Application.persistentDataPath, "UserData.json"); } }

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		UserData = File.Exists(UserDataPath) ? JsonUtility.FromJson<UserData>(File.ReadAllText(UserDataPath)) : new UserData();
	}

	public void SaveUserData()
	{
		// Each save rewrites the whole file from what is in memory.
		File.WriteAllText(UserDataPath, JsonUtility.ToJson(UserData));
	}
}

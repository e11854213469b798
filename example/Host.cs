// The host's part of the engine: lays out what the preloader, menu and result scenes hold, runs the frames and feeds
// the player's clicks and keys, read one command a line from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// Laid-out objects keyed by full path from the root, such as Canvas/TopPanel/CashText. Add
	/// looks parents up here and Wire searches it. Start and each layout clear it first, so only
	/// the current scene's objects are found.
	/// </summary>
	static readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();

	static void Main()
	{
		Start();
		// Reads until standard input ends, when ReadLine gives null; blank lines go to Run too.
		for (string line; (line = Console.ReadLine()) != null;) Run(line);
	}

	/// <summary>
	/// Builds the two objects that outlive scene loads, GameData and AudioManager, then asks for
	/// MenuScene and runs the frames in which the menu gets laid out.
	/// </summary>
	public static void Start()
	{
		// Ends every earlier object and drops routines, tweens and keys, so calling Start again
		// begins from nothing.
		Engine.Reset();
		Objects.Clear();
		// These fields are set before GameData's Awake runs on the first frame. Awake only sets
		// instance and UserData, so the values stay.
		var data = Add("GameData", typeof(GameData)).GetComponent<GameData>();
		data.DailyBonus = 1000;
		data.RewardedVideoBonus = 300;
		data.FacebookConnectBonus = 2500;
		data.FacebookShareBonus = 750;
		data.InviteBonusPerFriend = 500;
		data.AndroidMoreGamesURL = "https://example.com/more-games";
		// Index 0 is Park (cash prize 500, points 50, fee 100) and index 1 is Stadium (2500, 250,
		// 1000). The match command's ROOM picks one by this index.
		data.ScenesList = new[] { Room("ParkScene", "Park", 500, 50, 100), Room("StadiumScene", "Stadium", 2500, 250, 1000) };
		// Textures named Ball0 to Ball2, so ball n shows as Balln.
		data.Balls = Enumerable.Range(0, 3).Select(i => new GameData.Ball { Texture = new Texture { name = "Ball" + i } }).ToArray();
		data.PlayerPhoto = new Sprite { name = "PlayerPhoto" };
		data.RivalPhoto = new Sprite { name = "RivalPhoto" };
		data.RivalName = "Rival";
		var audio = Add("AudioManager", typeof(AudioManager)).GetComponent<AudioManager>();
		Add("AudioManager/MusicSource", typeof(AudioSource));
		Add("AudioManager/EffectsSource", typeof(AudioSource));
		// Wire finds MusicSource and EffectsSource by name. Music and Effects match no object, so
		// they are set by hand below.
		Wire(audio);
		audio.Music = Clips(typeof(AudioManager.AmbientMusic));
		audio.Effects = Clips(typeof(AudioManager.SoundEffects));
		// The load happens at the end of the first frame, after that frame's Awake calls have
		// marked GameData and AudioManager to be kept, so only those two roots survive it.
		SceneManager.LoadScene("MenuScene");
		Frames();
	}

	/// <summary>
	/// Carries out one command, then always runs 250 frames, so its effects, loads and tweens have
	/// played out before the next line. An empty or unknown command prints the list of commands.
	/// </summary>
	public static void Run(string line)
	{
		// Runs of spaces give no empty words.
		var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var data = GameData.instance;
		switch (word.FirstOrDefault())
		{
			case "click":
				// A path that is missing, inactive or without a Button, or a disabled button, is
				// refused with "can't press".
				var button = GameObject.Find(word[1])?.GetComponent<Button>();
				if (button?.interactable == true) button.onClick.Invoke();
				else Console.WriteLine("can't press " + word[1]);
				break;
			// The key counts as pressed only in the first frame that follows, since every frame
			// clears pressed keys at its end.
			case "key": Engine.Press(Enum.Parse<KeyCode>(word[1])); break;
			case "video": data.videoRewarded = int.Parse(word[1]); break;
			case "facebook":
				// The menu is reloaded so that a fresh one is built with both flags already set.
				data.isFBConnected = data.FBFirstLogin = true;
				SceneManager.LoadScene("MenuScene");
				break;
			case "match":
				// "match 1 3 1" picks Stadium with the player on 3 and the rival on 1.
				data.SelectedScene = int.Parse(word[1]);
				data.PlayerScore = int.Parse(word[2]);
				data.RivalScore = int.Parse(word[3]);
				SceneManager.LoadScene("GameOverScene");
				break;
			case "show": Show(); break;
			default: Console.WriteLine("commands: click PATH, key KEY, video N, facebook, match ROOM PLAYER RIVAL, show"); break;
		}
		Frames();
	}

	/// <summary>
	/// 250 frames of 0.02 seconds each is five seconds of game time per call.
	/// </summary>
	static void Frames()
	{
		for (int frame = 0; frame < 250; frame++)
		{
			Engine.Frame();
			// A scene load removes the old Canvas in the frame that handles it, so the check after
			// that frame finds none and lays out the new scene. An inactive Canvas also counts as
			// missing. Scenes other than the menu and result get nothing and keep being checked.
			if (GameObject.Find("Canvas") != null) continue;
			if (SceneManager.GetActiveScene().name == "MenuScene") LayOutMenu();
			if (SceneManager.GetActiveScene().name == "GameOverScene") LayOutResult();
		}
	}

	/// <summary>
	/// Wire fills the scripts' fields by object name, so each name here must equal the field it
	/// feeds. A name used more than once, such as Collect or Text, gives the first match Objects
	/// yields.
	/// </summary>
	static void LayOutMenu()
	{
		Objects.Clear();
		var menu = Add("MenuManager", typeof(MenuManager)).GetComponent<MenuManager>();
		Add("ObjectCamera", typeof(Camera));
		Add("ObjectCamera/GuiBall", typeof(Renderer));
		Add("Canvas");
		Add("Canvas/TopPanel");
		Add("Canvas/TopPanel/PointsText", typeof(Text));
		Add("Canvas/TopPanel/CashText", typeof(Text));
		Add("Canvas/TopPanel/FreeCashButton", typeof(Button));
		Add("Canvas/TopPanel/FreeCashButton/Rays");
		Add("Canvas/TopPanel/FreeCashButton/MoneyIcon");
		Add("Canvas/TopPanel/FBConnectButton", typeof(Button));
		Add("Canvas/BottomPanel");
		Add("Canvas/BottomPanel/MoreGamesButton", typeof(Button));
		Add("Canvas/MainMenu");
		foreach (var name in new[] { "Settings", "Profile", "Shop", "OneToOne", "Practice" }) Add("Canvas/MainMenu/" + name, typeof(Button));
		// Hidden until a script activates it.
		Add("Canvas/ChangeBallPanel").SetActive(false);
		Add("Canvas/ChangeBallPanel/Next", typeof(Button));
		Add("Canvas/ChangeBallPanel/Previous", typeof(Button));
		Add("Canvas/FBInfoDialog").SetActive(false);
		Objects["Canvas/FBInfoDialog"].transform.localScale = Vector3.zero;
		Add("Canvas/FBInfoDialog/LaterButton", typeof(Button));
		Add("Canvas/FBInfoDialog/FBConnect", typeof(Button));
		// Templates sit under an inactive root, so Find, FindObjectsOfType and the frame calls
		// skip them and their scripts never run. A copy placed under Canvas is live, since only
		// this root is switched off.
		Add("Prefabs").SetActive(false);
		Add("Prefabs/SettingsDialog");
		Add("Prefabs/ProfileDialog");
		Add("Prefabs/ShopDialog");
		var panel = Add("Prefabs/FreeCashDialog", typeof(FreeCashController)).GetComponent<FreeCashController>();
		foreach (var item in new[] { "DailyBonus", "WatchVideo", "ConnectFB", "ShareFB", "InviteFB" })
		{
			Add("Prefabs/FreeCashDialog/" + item);
			Add("Prefabs/FreeCashDialog/" + item + "/ItemIcon");
			Add("Prefabs/FreeCashDialog/" + item + "/ItemIcon/Reward", typeof(Text));
			Add("Prefabs/FreeCashDialog/" + item + "/Collect", typeof(Button));
			Add("Prefabs/FreeCashDialog/" + item + "/Collect/Text", typeof(Text));
		}
		Add("Prefabs/FreeCashDialog/MoneyEffect", typeof(ParticleSystem));
		Add("Prefabs/FreeCashDialog/Back", typeof(Button));
		Add("Prefabs/CollectDialog");
		Add("Prefabs/CollectDialog/CollectPanel");
		Add("Prefabs/CollectDialog/CollectPanel/CashEffect", typeof(ParticleSystem));
		Add("Prefabs/CollectDialog/CollectPanel/CollectButton", typeof(Button));
		Add("Prefabs/CollectDialog/CollectPanel/CollectButton/Text", typeof(Text));
		Add("Prefabs/CollectDialog/CollectPanel/CollectButton/Rays");
		Wire(menu);
		Wire(panel);
		// Set by hand because the object is named Canvas, not MainCanvas. The cast holds because
		// Add gives every object a RectTransform.
		menu.MainCanvas = (RectTransform)Objects["Canvas"].transform;
		// Stands in for inspector hookups; buttons not listed get no listener from the host.
		On("Canvas/TopPanel/FreeCashButton", menu.ShowFreeCashPanel);
		On("Canvas/MainMenu/Settings", menu.ShowSettings);
		On("Canvas/MainMenu/Profile", menu.ShowProfile);
		On("Canvas/MainMenu/Shop", menu.ShowShop);
		On("Canvas/MainMenu/OneToOne", menu.StartOneToOne);
		On("Canvas/MainMenu/Practice", menu.StartPractice);
		On("Canvas/ChangeBallPanel/Next", () => menu.ChangeBall(true));
		On("Canvas/ChangeBallPanel/Previous", () => menu.ChangeBall(false));
	}

	static void LayOutResult()
	{
		Objects.Clear();
		var result = Add("GameOverController", typeof(GameOverController)).GetComponent<GameOverController>();
		Add("Canvas");
		Add("Canvas/SceneImage", typeof(Image));
		Add("Canvas/SceneImage/Title", typeof(Text));
		Add("Canvas/PlayerPanel");
		Add("Canvas/PlayerPanel/UserPhoto", typeof(Image));
		Add("Canvas/PlayerPanel/PlayerName", typeof(Text));
		Add("Canvas/PlayerPanel/PlayerScore", typeof(Text));
		Add("Canvas/RivalPanel");
		Add("Canvas/RivalPanel/RivalPhoto", typeof(Image));
		Add("Canvas/RivalPanel/RivalName", typeof(Text));
		Add("Canvas/RivalPanel/RivalScore", typeof(Text));
		Add("Canvas/AwardsPanel");
		Add("Canvas/AwardsPanel/Awards", typeof(Text));
		Add("Canvas/AwardsPanel/Awards/MoneyParticlePlayer", typeof(ParticleSystem));
		Add("Canvas/AwardsPanel/Awards/MoneyParticleRival", typeof(ParticleSystem));
		Add("Canvas/AwardsPanel/Text", typeof(Text)).GetComponent<Text>().text = "Prize";
		Add("Canvas/AwardsPanel/Buttons").SetActive(false);
		Add("Canvas/AwardsPanel/Buttons/Menu", typeof(Button));
		Add("Canvas/AwardsPanel/Buttons/PlayAgain", typeof(Button));
		Add("Canvas/WinnerText", typeof(Text)).GetComponent<Text>().text = "WINNER";
		// Opaque, since Color's alpha defaults to 1.
		Add("Canvas/BlackEffect", typeof(Image)).GetComponent<Image>().color = new Color(0, 0, 0);
		Wire(result);
		On("Canvas/AwardsPanel/Buttons/Menu", result.GoToMenu);
		On("Canvas/AwardsPanel/Buttons/PlayAgain", result.PlayAgain);
	}

	// Makes the object named by the path's last part, under the object laid out at the rest of the path.
	static GameObject Add(string path, params Type[] components)
	{
		int cut = path.LastIndexOf('/');
		// For Canvas/TopPanel/PointsText the cut is 15, giving the name PointsText and the parent
		// Canvas/TopPanel, which must already be in Objects. With no slash the cut is -1: the
		// whole path is the name and there is no parent.
		var made = new GameObject(path.Substring(cut + 1), components.Prepend(typeof(RectTransform)).ToArray());
		if (cut > 0) made.transform.parent = Objects[path.Substring(0, cut)].transform;
		return Objects[path] = made;
	}

	// Points each of the script's public fields at the laid-out object of the same name, as the inspector does.
	static void Wire(MonoBehaviour script)
	{
		foreach (var field in script.GetType().GetFields())
		{
			var found = Objects.Values.FirstOrDefault(o => o.name == field.Name);
			// A GameObject field takes the object itself. Any other type takes the first matching
			// component, or null when there is none. Public static fields are listed too. Fields
			// whose name matches no object keep their value.
			if (found != null) field.SetValue(script, field.FieldType == typeof(GameObject) ? found : found.GetComponent(field.FieldType));
		}
	}

	static void On(string path, UnityAction action) { Objects[path].GetComponent<Button>().onClick.AddListener(action); }

	/// <summary>
	/// The sprite takes the title as its name.
	/// </summary>
	static GameData.Room Room(string scene, string title, int cash, int points, int fee) =>
		new GameData.Room { SceneName = scene, SceneTitle = title, SceneImage = new Sprite { name = title }, SceneCashPrize = cash, ScenePointsPrize = points, SceneEntryFee = fee };

	/// <summary>
	/// One clip per enum name in declaration order. For SoundEffects, Click, Dialog and Money sit
	/// at 0, 1 and 2, so AudioManager's lookup by (int)effect finds the clip with that name.
	/// </summary>
	static AudioClip[] Clips(Type names) => Enum.GetNames(names).Select(name => new AudioClip { name = name }).ToArray();

	static string PathOf(Transform t) => t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;

	static void Show()
	{
		Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
		// Only active objects, sorted by path with ordinal comparison so the order does not depend
		// on culture.
		foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>().OrderBy(PathOf, StringComparer.Ordinal))
		{
			var line = PathOf(t);
			if (t.localPosition.x != 0 || t.localPosition.y != 0) line += " at " + t.localPosition.x + "," + t.localPosition.y;
			// Line breaks are escaped so each object stays on one line.
			if (t.GetComponent<Text>() is Text text) line += " \"" + text.text.Replace("\n", "\\n").Replace("\r", "\\r") + "\"";
			if (t.GetComponent<Button>() is Button button) line += button.interactable ? " [button]" : " [disabled]";
			// A missing sprite prints as an empty name.
			if (t.GetComponent<Image>() is Image image) line += " image " + image.sprite?.name + " alpha " + image.color.a;
			if (t.GetComponent<Renderer>() is Renderer renderer) line += " texture " + renderer.materials[0].GetTexture("_MainTex")?.name;
			if (t.GetComponent<ParticleSystem>()?.isPlaying == true) line += " particles";
			Console.WriteLine(line);
		}
		var audio = AudioManager.instance;
		// The effects source's clip reads as the last effect because PlayOneShot here stores its
		// clip.
		Console.WriteLine("music " + audio.MusicSource.clip?.name + ", last effect " + audio.EffectsSource.clip?.name);
		Console.WriteLine("user " + JsonUtility.ToJson(GameData.instance.UserData));
	}
}

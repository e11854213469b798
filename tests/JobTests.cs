/*
 * Runs the Host under xUnit and checks what the scripts do to the laid-out objects, to
 * UserData.json and to the console. The constructor gives each test a fresh temp working
 * directory, which serves as the persistent data path, and captures the console. Play may write a
 * saved user, then starts the host and runs commands. Parallel runs are off because the engine,
 * the host's object table, the working directory and the console are process-wide.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the program in a folder of its own and drives it by the example's commands.
public class JobTests
{
	const string OpenPanel = "click Canvas/TopPanel/FreeCashButton", Panel = "Canvas/FreeCashDialog(Clone)/";
	readonly StringWriter output = new StringWriter();

	public JobTests()
	{
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		Console.SetOut(output);
	}

	/// <summary>
	/// The writer is never cleared, so this returns all output since the test began. A second Play
	/// restarts the engine in the same folder, keeping the saved file.
	/// </summary>
	string Play(string savedUser, params string[] commands)
	{
		if (savedUser != null) File.WriteAllText("UserData.json", savedUser);
		Host.Start();
		foreach (var command in commands) Host.Run(command);
		return output.ToString();
	}

	static string Collect(string item) => "click " + Panel + item + "/Collect";
	static UserData User => GameData.instance.UserData;
	/// <summary>
	/// Saved reads the file and User the memory, so Saved shows only what some SaveUserData call
	/// wrote.
	/// </summary>
	static UserData Saved => JsonUtility.FromJson<UserData>(File.ReadAllText("UserData.json"));
	static T Get<T>(string path) => GameObject.Find(path).GetComponent<T>();
	static string Text(string path) => Get<Text>(path).text;
	static string Ball => Get<Renderer>("ObjectCamera/GuiBall").materials[0].GetTexture("_MainTex").name;
	static string Scene => SceneManager.GetActiveScene().name;
	static string Effect => AudioManager.instance.EffectsSource.clip.name;

	[Fact]
	public void SavedUserDataIsReadBackAtTheNextStart()
	{
		Play(null);
		User.OpenBalls = "0,2";
		GameData.instance.SaveUserData();
		Play(null);
		Assert.Equal("0,2", User.OpenBalls);
	}

	[Fact]
	public void OpenMenu()
	{
		// Cash 12500 shows as 12,500 and UserBall 2 as texture Ball2. The printed text is what
		// Call prints on an object taken from GetStatic("currentActivity").
		var printed = Play("{\"Cash\":12500,\"Points\":0,\"UserBall\":2,\"OpenBalls\":\"0,2\"}");
		Assert.True(AudioManager.instance.MusicSource.isPlaying);
		Assert.Equal("MenuMusic Ball2 12,500 0", AudioManager.instance.MusicSource.clip.name + " " + Ball + " " + Text("Canvas/TopPanel/CashText") + " " + Text("Canvas/TopPanel/PointsText"));
		Assert.NotNull(GameObject.Find("Canvas/ChangeBallPanel"));
		Assert.Contains("currentActivity.OneVideo_OnClick()", printed);
	}

	[Fact]
	public void ChangeBallStepsAndWrapsAtBothEnds()
	{
		// With balls 0, 1 and 2 open, Next goes 0 to 1 with a Click sound, then to 2, then wraps
		// to 0; Previous from 0 wraps to 2.
		Play("{\"OpenBalls\":\"0,1,2\"}", "click Canvas/ChangeBallPanel/Next");
		Assert.Equal("Ball1 Click", Ball + " " + Effect);
		Host.Run("click Canvas/ChangeBallPanel/Next");
		Host.Run("click Canvas/ChangeBallPanel/Next");
		Assert.Equal(0, User.UserBall);
		Host.Run("click Canvas/ChangeBallPanel/Previous");
		Assert.Equal("Ball2", Ball);
	}

	[Fact]
	public void ChangeBallFromABallNotInTheList()
	{
		Play("{\"UserBall\":1,\"OpenBalls\":\"0,2\"}", "click Canvas/ChangeBallPanel/Next");
		Assert.Equal(0, User.UserBall);
		User.UserBall = 1;
		Host.Run("click Canvas/ChangeBallPanel/Previous");
		Assert.Equal(2, User.UserBall);
	}

	[Fact]
	public void SettingsProfileAndShopOpenTheirDialogs()
	{
		Play(null, "click Canvas/MainMenu/Settings", "click Canvas/MainMenu/Profile", "click Canvas/MainMenu/Shop");
		Assert.All(new[] { "Settings", "Profile", "Shop" }, dialog => Assert.NotNull(GameObject.Find("Canvas/" + dialog + "Dialog(Clone)")));
		Assert.Null(GameObject.Find("ObjectCamera"));
	}

	[Fact]
	public void FreeCashOpensThePanel()
	{
		Play(null, OpenPanel);
		Assert.NotNull(GameObject.Find(Panel + "Back"));
	}

	[Fact]
	public void OneToOneAndPracticeLoadTheirScenes()
	{
		Assert.Contains("LoadScene RoomSelectorScene", Play(null, "click Canvas/MainMenu/OneToOne"));
		Assert.Equal(GameData.GameModes.VSCPU, GameData.instance.GameMode);
		Play(null, "click Canvas/MainMenu/Practice");
		Assert.Equal("SINGLE ParkScene", GameData.instance.GameMode + " " + Scene);
	}

	[Fact]
	public void MoreGamesOpensTheURL()
	{
		Assert.Contains("OpenURL https://example.com/more-games", Play(null, "click Canvas/BottomPanel/MoreGamesButton"));
	}

	[Fact]
	public void FirstFacebookLoginCollectsTheBonusOnce()
	{
		const string collect = "click Canvas/CollectDialog(Clone)/CollectPanel/CollectButton";
		Play(null, "facebook");
		Assert.Equal("2,500", Text(collect.Substring(6) + "/Text"));
		// No frames run between this direct Invoke and the click below. So the first press alone
		// must disable or hide the button for the second to be refused and 2500 credited once.
		Get<Button>(collect.Substring(6)).onClick.Invoke();
		Host.Run(collect);
		Assert.Contains("can't press", output.ToString());
		Assert.Equal(2500, Saved.Cash);
		Assert.Equal("2,500", Text("Canvas/TopPanel/CashText"));
	}

	[Fact]
	public void FacebookConnectButtonOpensTheInfoDialog()
	{
		Play(null, "click Canvas/TopPanel/FBConnectButton");
		Assert.Null(GameObject.Find("ObjectCamera"));
		Host.Run("click Canvas/FBInfoDialog/LaterButton");
		Assert.Null(GameObject.Find("Canvas/FBInfoDialog"));
		Assert.NotNull(GameObject.Find("ObjectCamera"));
		Host.Run("click Canvas/TopPanel/FBConnectButton");
		Host.Run("click Canvas/FBInfoDialog/FBConnect");
		Assert.Equal("PreloaderScene", Scene);
	}

	[Fact]
	public void UpdateGuiRefreshesTheMenuOnce()
	{
		Play(null, "click Canvas/MainMenu/Settings");
		User.Cash = 700;
		GameData.instance.UpdateGui = true;
		Host.Run("show");
		Assert.Equal("700", Text("Canvas/TopPanel/CashText"));
		Assert.NotNull(GameObject.Find("ObjectCamera"));
		Assert.Single(output.ToString().Split('\n'), line => line == "111");
	}

	[Fact]
	public void PanelShowsTheRewardsAndHidesConnectWhenConnected()
	{
		Play(null, "facebook", OpenPanel);
		var rewards = new[] { "DailyBonus", "WatchVideo", "ShareFB", "InviteFB" }.Select(item => Text(Panel + item + "/ItemIcon/Reward"));
		// 500x1 is the per-friend invite bonus. ConnectFB is gone because the facebook command
		// connected.
		Assert.Equal(new[] { "1,000", "300", "750", "500x1" }, rewards);
		Assert.Null(GameObject.Find(Panel + "ConnectFB"));
	}

	[Fact]
	public void DailyBonusIsCollectedAndStamped()
	{
		Assert.Contains("can't press", Play(null, OpenPanel, Collect("DailyBonus"), Collect("DailyBonus")));
		Assert.Equal(1000, Saved.Cash);
		Assert.StartsWith(DateTime.Now.ToString("dd-MM-yyyy"), Saved.DailyRewarded);
	}

	/// <summary>
	/// The loop in the body waits while the second is past 55, so the stamp and the panel's reading
	/// of the clock fall in the same minute. 1440 minutes ago is collectable with empty text; 1248
	/// ago leaves 192 minutes, shown as 3h 12 min.; 1410 ago leaves 30 min.
	/// </summary>
	[Theory]
	[InlineData(24 * 60, true, "")]
	[InlineData(20 * 60 + 48, false, "3h 12 min.")]
	[InlineData(23 * 60 + 30, false, "30 min.")]
	public void DailyTimerWaitsTwentyFourHours(int minutesAgo, bool collectable, string shown)
	{
		while (DateTime.Now.Second > 55) Thread.Sleep(1000);
		Play("{\"DailyRewarded\":\"" + DateTime.Now.AddMinutes(-minutesAgo).ToString("dd-MM-yyyy HH:mm") + "\"}", OpenPanel);
		Assert.Equal(collectable, Get<Button>(Panel + "DailyBonus/Collect").interactable);
		Assert.Equal(shown, Text(Panel + "DailyBonus/Collect/Text"));
	}

	[Fact]
	public void RewardedVideoIsAddedOnce()
	{
		Play(null, OpenPanel, Collect("WatchVideo"), "video 300");
		Assert.Null(GameObject.Find(Panel + "WatchVideo"));
		Assert.Equal(300, Saved.Cash);
	}

	[Fact]
	public void ShareAndInviteAddTheirBonuses()
	{
		// Share 750 plus one invite 500 make 1250, so the second InviteFB press adds nothing.
		Play(null, OpenPanel, Collect("ShareFB"), Collect("InviteFB"), Collect("InviteFB"));
		Assert.Equal(1250, Saved.Cash);
	}

	[Fact]
	public void ConnectLoadsThePreloader()
	{
		Play(null, OpenPanel, Collect("ConnectFB"));
		Assert.Equal("PreloaderScene", Scene);
	}

	[Fact]
	public void BackAndEscapeCloseThePanel()
	{
		Play(null, OpenPanel, "click " + Panel + "Back");
		Assert.Null(GameObject.Find(Panel + "Back"));
		Assert.NotNull(GameObject.Find("ObjectCamera"));
		Host.Run(OpenPanel);
		Host.Run("key Escape");
		Assert.Null(GameObject.Find(Panel + "Back"));
	}

	[Fact]
	public void ResultShowsThePracticeMatch()
	{
		// The clip is cleared so the check proves the result scene starts MenuMusic itself. Saved
		// Cash 40 and Played 0 stay as written, so the practice match changes neither on disk.
		Play("{\"Cash\":40}", "click Canvas/MainMenu/Practice");
		AudioManager.instance.MusicSource.clip = null;
		Host.Run("match 0 1 2");
		Assert.Equal("MenuMusic", AudioManager.instance.MusicSource.clip.name);
		Assert.Equal("Park Park", Get<Image>("Canvas/SceneImage").sprite.name + " " + Text("Canvas/SceneImage/Title"));
		Assert.Equal("Player 1", Text("Canvas/PlayerPanel/PlayerName") + " " + Text("Canvas/PlayerPanel/PlayerScore"));
		Assert.Equal("RivalPhoto Rival 2", Get<Image>("Canvas/RivalPanel/RivalPhoto").sprite.name + " " + Text("Canvas/RivalPanel/RivalName") + " " + Text("Canvas/RivalPanel/RivalScore"));
		Assert.Equal(0, Get<Image>("Canvas/BlackEffect").color.a);
		Assert.Equal(new[] { 40, 0 }, new[] { Saved.Cash, Saved.Played });
	}

	[Fact]
	public void OneToOneWinAddsThePrizes()
	{
		// Stadium win: 40 + 2500 cash, 250 points, one win, one game, and 3 beats the best of 2;
		// no fee is taken.
		Play("{\"Cash\":40,\"BestRecord\":2}", "click Canvas/MainMenu/OneToOne", "match 1 3 1");
		var saved = Saved;
		Assert.Equal(new[] { 2540, 250, 1, 1, 3 }, new[] { saved.Cash, saved.Points, saved.Winings, saved.Played, saved.BestRecord });
	}

	[Fact]
	public void DrawChargesTheEntryFee()
	{
		// A 2-2 draw takes the 1000 fee from 40, giving -960, and leaves the best at 2; the menu
		// then shows the cash as 0.
		Play("{\"Cash\":40}", "click Canvas/MainMenu/OneToOne", "match 1 2 2", "click Canvas/AwardsPanel/Buttons/Menu");
		var saved = Saved;
		Assert.Equal(new[] { -960, 0, 1, 2 }, new[] { saved.Cash, saved.Winings, saved.Played, saved.BestRecord });
		Assert.Equal("0", Text("Canvas/TopPanel/CashText"));
	}

	[Fact]
	public void AwardAnimationGivesWayToTheButtons()
	{
		// Awards is inactive by now, so GameObject.Find gives null, while Transform.Find, which
		// ignores active state, still reaches its particles.
		Play(null, "click Canvas/MainMenu/OneToOne", "match 1 3 1");
		Assert.Equal(-112, GameObject.Find("Canvas/WinnerText").transform.localPosition.x);
		Assert.True(GameObject.Find("Canvas").transform.Find("AwardsPanel/Awards/MoneyParticlePlayer").GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal("Money", Effect);
		Assert.Null(GameObject.Find("Canvas/AwardsPanel/Awards"));
		Assert.NotNull(GameObject.Find("Canvas/AwardsPanel/Buttons/Menu"));
	}

	[Fact]
	public void ResultButtonsClearTheScoresAndLeave()
	{
		// PlayAgain after one-to-one goes to the room selector with both scores at 0; after
		// practice it goes straight to ParkScene.
		Play(null, "click Canvas/MainMenu/OneToOne", "match 1 3 1", "click Canvas/AwardsPanel/Buttons/PlayAgain");
		Assert.Equal("RoomSelectorScene", Scene);
		Assert.Equal(0, GameData.instance.PlayerScore + GameData.instance.RivalScore);
		Host.Run("match 1 3 1");
		Host.Run("click Canvas/AwardsPanel/Buttons/Menu");
		Assert.NotNull(GameObject.Find("Canvas/TopPanel/CashText"));
		Play(null, "click Canvas/MainMenu/Practice", "match 0 1 2", "click Canvas/AwardsPanel/Buttons/PlayAgain");
		Assert.Equal("ParkScene", Scene);
	}
}

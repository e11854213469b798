/*
 * Runs the free cash panel. On start it slides in from the right edge, fills each reward row with
 * its amount from the shared GameData, wires each row's Collect button, and greys out the daily
 * bonus until 24 hours have passed since the stored claim time. Collecting adds cash to
 * GameData.UserData, plays the money effect and sound, and saves at once. Closing with the Back
 * button or Escape slides the panel out, sets GameData.UpdateGui so the menu refreshes its totals,
 * then destroys the panel. Video rewards arrive through GameData.videoRewarded and are banked in
 * Update.
 */
using System;
using System.Globalization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class FreeCashController : MonoBehaviour {

	private GameData GameData;


	[Header("Reward Items")]
	public RectTransform DailyBonus;
	public RectTransform WatchVideo;
	public RectTransform ConnectFB;
	public RectTransform ShareFB;
	public RectTransform InviteFB;

	public GameObject MoneyEffect;


	/// <summary>
	/// Hours since the last daily claim, filled in by CheckDailyTimer.
	/// </summary>
	private double DailytimeDiference;



	void Start()
	{
		GameData = GameData.instance;

		// Starts one screen width to the right, so the tween at the end of Start slides it to 0
		// after a 0.2 s delay.
		GetComponent<RectTransform>().localPosition = new Vector3(Screen.width, 0);

		//Assign values
		DailyBonus.Find("ItemIcon").Find("Reward").GetComponent<Text>().text = GameData.DailyBonus.ToString("#,##");
		WatchVideo.Find("ItemIcon").Find("Reward").GetComponent<Text>().text = GameData.RewardedVideoBonus.ToString("#,##");
		ConnectFB.Find("ItemIcon").Find("Reward").GetComponent<Text>().text = GameData.FacebookConnectBonus.ToString("#,##");
		ShareFB.Find("ItemIcon").Find("Reward").GetComponent<Text>().text = GameData.FacebookShareBonus.ToString("#,##");
		InviteFB.Find("ItemIcon").Find("Reward").GetComponent<Text>().text = GameData.InviteBonusPerFriend.ToString("#,##x1");

		//Events
		ConnectFB.Find("Collect").GetComponent<Button>().onClick.AddListener(() => { CollectConnectBonus();});
		DailyBonus.Find("Collect").GetComponent<Button>().onClick.AddListener(() => { CollectDailyBonus();});
		WatchVideo.Find("Collect").GetComponent<Button>().onClick.AddListener(() => { CollectVideoBonus();});
		ShareFB.Find("Collect").GetComponent<Button>().onClick.AddListener(() => { CollectShareBonus();});
		InviteFB.Find("Collect").GetComponent<Button>().onClick.AddListener(() => { InviteAFriendBonus();});
		// The connect row shows only while the account is not linked; its bonus is paid by the
		// menu's collect dialog, not here.
		ConnectFB.gameObject.SetActive(!GameData.isFBConnected);

		CheckDailyTimer();

		transform.Find("Back").GetComponent<Button>().onClick.AddListener(() => 
			{
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundEffects.Dialog);
				GetComponent<RectTransform>().DOAnchorPosX(Screen.width, 0.3f).OnComplete(() => {GameData.UpdateGui = true; Destroy(gameObject);});
			});

		//Show the panel from the right
		GetComponent<RectTransform>().DOAnchorPosX(0, 0.15f).SetDelay(0.2f);
	}

	void Update(){

		if (Input.GetKeyDown(KeyCode.Escape)){
			AudioManager.instance.PlaySoundEffect (AudioManager.SoundEffects.Dialog);
			GetComponent<RectTransform> ().DOAnchorPosX (Screen.width, 0.3f).OnComplete (() => {
				GameData.UpdateGui = true;
				Destroy (gameObject);
			});
		}		

		// A reward that the ad service reports is added once, then cleared.
		if (GameData.videoRewarded > 0) {

			MoneyEffect.GetComponent<ParticleSystem> ().Play ();
			GameData.UserData.Cash += GameData.videoRewarded;
			GameData.videoRewarded = 0;
			GameData.SaveUserData ();
		}

	}

	public void InviteAFriendBonus()
	{
		CollectBonus(InviteFB, GameData.InviteBonusPerFriend);
	}

	public void CollectDailyBonus()
	{

		// Stored in the same dd-MM-yyyy HH:mm format that CheckDailyTimer parses. The button is
		// disabled now, but its countdown text only appears the next time the panel opens.
		GameData.UserData.DailyRewarded = DateTime.Now.ToString("dd-MM-yyyy HH:mm");
		GameData.UserData.Cash += GameData.DailyBonus;
		DailyBonus.Find("Collect").GetComponent<Button>().interactable = false;
		MoneyEffect.GetComponent<ParticleSystem>().Play();
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundEffects.Money);
		GameData.SaveUserData();

	}

	public void CollectVideoBonus()
	{
		WatchVideo.gameObject.SetActive(false);
	}

	public void CollectConnectBonus()
	{
		SceneManager.LoadScene("PreloaderScene");
	}

	public void CollectShareBonus()
	{
		CollectBonus(ShareFB, GameData.FacebookShareBonus);
	}

	/// <summary>
	/// Shared by the share and invite rows; the button is disabled right after the amount is added.
	/// </summary>
	private void CollectBonus(RectTransform item, int bonus)
	{
		GameData.UserData.Cash += bonus;
		item.Find("Collect").GetComponent<Button>().interactable = false;
		MoneyEffect.GetComponent<ParticleSystem>().Play();
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundEffects.Money);
		GameData.SaveUserData();
	}



	/// <summary>
	/// Compares now with GameData.UserData.DailyRewarded, with both cut to whole minutes by
	/// formatting and then parsing. ParseExact throws a FormatException if the stored string
	/// doesn't match dd-MM-yyyy HH:mm.
	/// </summary>
	private void CheckDailyTimer()
	{


		//CHECK IF A DAY HAS PASSED TO COLLECT THE DAILY BONUS
		DailytimeDiference = DateTime.ParseExact(DateTime.Now.ToString("dd-MM-yyyy HH:mm"), "dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture).Subtract( 
			DateTime.ParseExact(GameData.UserData.DailyRewarded, "dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture)).TotalHours;

		if (DailytimeDiference < 24) 
		{

			// Remaining time is rounded to whole minutes. Example: claimed at 10:00 and now 20:30
			// the same day gives 10.5 hours passed, so 810 minutes remain and the label reads 13h
			// 30 min; with 23.5 hours passed it reads 30 min.
			TimeSpan timeLeft = TimeSpan.FromMinutes(Math.Round((24 - DailytimeDiference) * 60));

			DailyBonus.Find("Collect").GetComponent<Button>().interactable = false;
			DailyBonus.Find("Collect").Find("Text").GetComponent<Text>().color = Color.gray;
			DailyBonus.Find("Collect").Find("Text").GetComponent<Text>().text = string.Format((timeLeft.Hours > 0) ? "{0}h {1} min." : "{1} min.", timeLeft.Hours, timeLeft.Minutes);

		} 
		else 
		{
			DailyBonus.Find("Collect").GetComponent<Button>().interactable = true;
		}
	}
}

/*
 * Drives the main menu. On start it slides the top, bottom and main panels in, shows the player's
 * points, cash and selected ball, and offers buttons that open dialogs, start a match or practice,
 * or begin Facebook connection. Dialogs are instantiated on MainCanvas and hide ObjectCamera while
 * open. When they close they set GameData.UpdateGui, which FixedUpdate picks up to rerun
 * UpdateGui, refreshing the totals and turning the camera back on. The static instance is set in
 * Awake, before any Start runs.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class MenuManager : MonoBehaviour {

	public static MenuManager instance;
	private GameData GameData;
	public RectTransform MainCanvas;
	public Camera ObjectCamera;

	[Header("UI Text")]
	public Text PointsText;
	public Text CashText;

	[Header ("UI Panels")]
	public RectTransform TopPanel;
	public RectTransform BottomPanel;
	public RectTransform MainMenu;
	public RectTransform ChangeBallPanel;

	[Header("Menu Buttons")]
	public RectTransform FreeCashButton;
	public RectTransform MoreGamesButton;
	public Button FBConnectButton;

	[Header("Dialogs")]
	public GameObject ShopDialog;
	public GameObject SettingsDialog;
	public GameObject FreeCashDialog;
	public GameObject ProfileDialog;
	public GameObject FBInfoDialog;
	public GameObject CollectDialog;

	[Header("Other Elemens")]
	public GameObject GuiBall;

	private AudioManager Audio;

	void Awake()
	{
		instance = this;
	}


	void Start()
	{


		// Calls the named Java method on the current Android activity; the using blocks dispose
		// the Java references afterwards.
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject o = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				o.Call("OneVideo_OnClick");
			}

		}



		GameData = GameData.instance;
		Audio = AudioManager.instance;

		Audio.PlayMusic(AudioManager.AmbientMusic.MenuMusic);

		GuiBall.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", GameData.Balls[GameData.UserData.UserBall].Texture);

		TopPanel.DOAnchorPosY(0, 0.3f);
		BottomPanel.DOAnchorPosY(0, 0.3f);
		// The totals are filled in, and the first-login collect dialog is shown, only after the
		// main menu finishes sliding in.
		MainMenu.DOAnchorPosX(0, 0.3f).OnComplete(()=>{UpdateGui(); if(GameData.FBFirstLogin){ShowCollectDialog();}});
		// SetLoops(-1) repeats forever. The rays turn a full circle every 5 s, and the icon scales
		// to one and back after a 3 s delay.
		FreeCashButton.Find("Rays").transform.DOLocalRotate(new Vector3(0, 0, -360), 5,RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
		FreeCashButton.Find("MoneyIcon").DOScale(Vector3.one, 0.25f).SetDelay(3).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

		//MOR GAMES
		BottomPanel.Find("MoreGamesButton").GetComponent<Button>().onClick.AddListener(()=>
			{
				Application.OpenURL(GameData.AndroidMoreGamesURL);
			});
	
		//Connect to FB
		if (GameData.isFBConnected == true) 
		{
			FBConnectButton.gameObject.SetActive (false);
				
		} 
		else 
		{
			FBConnectButton.gameObject.SetActive (true);

			FBConnectButton.onClick.AddListener(()=>
				{
					FBInfoDialog.SetActive(true);
					ObjectCamera.gameObject.SetActive(false);

					// The info dialog grows in with an overshoot; its Later and FBConnect
					// listeners are attached once this grow finishes.
					FBInfoDialog.transform.DOScale(Vector3.one, 0.35f).OnComplete(()=>
						{
							FBInfoDialog.transform.Find("LaterButton").GetComponent<Button>().onClick.AddListener(()=>
								{
									FBInfoDialog.transform.DOScale(Vector3.zero, 0.2f).OnComplete(()=>{FBInfoDialog.SetActive(false);
										ObjectCamera.gameObject.SetActive(true);
									});
								});

							FBInfoDialog.transform.Find("FBConnect").GetComponent<Button>().onClick.AddListener(()=>
								{
									SceneManager.LoadScene("PreloaderScene");
								});

						}).SetEase(Ease.OutBack);

				});
		}

	}

	void FixedUpdate()
	{
		if (GameData.UpdateGui) 
		{
			print("111");
			UpdateGui();

		}
	}

	private void UpdateGui()
	{


		// The #,## format turns zero into an empty string, hence the explicit 0 for non-positive
		// values.
		PointsText.text = (GameData.UserData.Points > 0) ? GameData.UserData.Points.ToString("#,##"): "0";
		CashText.text = (GameData.UserData.Cash  > 0) ? GameData.UserData.Cash.ToString("#,##") : "0";

		GuiBall.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", GameData.Balls[GameData.UserData.UserBall].Texture);


		ObjectCamera.gameObject.SetActive(true);
		GameData.UpdateGui = false; 

		// Ball switching is offered only when more than one comma-separated ball is unlocked;
		// nothing here hides the panel again.
		if (GameData.UserData.OpenBalls.Split(',').Length > 1)
			ChangeBallPanel.gameObject.SetActive (true);


	}


	/// <summary>
	/// Steps to the next or previous unlocked ball, wrapping at both ends. Example: with OpenBalls
	/// 0,3,5, ball 5 and next gives 0, and ball 0 and previous gives 5. If the current ball isn't
	/// in the list, IndexOf returns -1, so next picks the first ball and previous the last.
	/// </summary>
	public void ChangeBall(bool next)
	{

		string[] openBalls = GameData.UserData.OpenBalls.Split(',');
		int position = System.Array.IndexOf (openBalls, GameData.UserData.UserBall.ToString ());

		if (next) {
			if (position < openBalls.Length - 1) {
				position++;
			} else {
				position = 0;
			}
		} else {
			if (position > 0) {
				position--;
			} else {
				position = openBalls.Length - 1;
			}
		} 

		GameData.UserData.UserBall = int.Parse(openBalls[position]);

		GuiBall.GetComponent<Renderer>().materials[0].SetTexture("_MainTex", GameData.Balls[GameData.UserData.UserBall].Texture);

		Audio.PlaySoundEffect (AudioManager.SoundEffects.Click);

	}


	public void ShowSettings()
	{
		// Each dialog is created as a child of MainCanvas and keeps its local layout; the 3D ball
		// camera stays off until UpdateGui runs.
		Instantiate(SettingsDialog, MainCanvas, false);
		ObjectCamera.gameObject.SetActive(false);
		Audio.PlaySoundEffect (AudioManager.SoundEffects.Click);

	}



	public void ShowProfile()
	{
		Audio.PlaySoundEffect (AudioManager.SoundEffects.Click);
		Instantiate(ProfileDialog, MainCanvas, false);
		ObjectCamera.gameObject.SetActive(false);
	}

	public void ShowFreeCashPanel()
	{
		Audio.PlaySoundEffect (AudioManager.SoundEffects.Click);
		Instantiate(FreeCashDialog, MainCanvas, false);
		ObjectCamera.gameObject.SetActive(false);
	}

	public void ShowShop()
	{
		Audio.PlaySoundEffect (AudioManager.SoundEffects.Click);
		Instantiate(ShopDialog, MainCanvas, false);
		ObjectCamera.gameObject.SetActive(false);
	}

	public void StartOneToOne()
	{
		Audio.PlaySoundEffect (AudioManager.SoundEffects.Click);
		GameData.GameMode = GameData.GameModes.VSCPU;
		SceneManager.LoadScene("RoomSelectorScene");
	}

	public void StartPractice()
	{
		Audio.PlaySoundEffect (AudioManager.SoundEffects.Click);
		GameData.GameMode = GameData.GameModes.SINGLE;
		// Practice always uses the first scene in the list, and GameOverController reloads that
		// scene for Play Again.
		GameData.SelectedScene = 0;
		SceneManager.LoadScene(GameData.ScenesList[0].SceneName);
	}

	public void ShowCollectDialog()
	{
		ObjectCamera.gameObject.SetActive(false);
        // Parented to the object named Canvas, which is found by name at call time.
        GameObject tmpPanel = Instantiate(CollectDialog, GameObject.Find("Canvas").transform, false);
		tmpPanel.transform.FindChild ("CollectPanel").DOScale (Vector3.one, 0.2f).SetEase (Ease.OutBack).SetDelay (0.5f);

		Transform CollectButton = tmpPanel.transform.FindChild ("CollectPanel").FindChild ("CollectButton");
		CollectButton.FindChild ("Text").GetComponent<Text>().text = GameData.FacebookConnectBonus.ToString ("#,##");

		CollectButton.parent.transform.DOScale (Vector3.one, 0.2f).SetDelay (0.5f).SetEase (Ease.OutBack).OnComplete (() => {

			CollectButton.FindChild ("Rays").transform.DOLocalRotate (new Vector3 (0, 0, -360), 5, RotateMode.LocalAxisAdd).SetEase (Ease.Linear).SetLoops (-1);

			CollectButton.GetComponent<Button>().onClick.AddListener(()=>{
				// Disabled first, so further clicks can't add the bonus again.
				CollectButton.GetComponent<Button>().interactable = false;
				GameData.UserData.Cash += GameData.FacebookConnectBonus;
				CollectButton.parent.transform.Find("CashEffect").GetComponent<ParticleSystem>().Play();

				AudioManager.instance.PlaySoundEffect(AudioManager.SoundEffects.Money);

				// Cleared so the menu doesn't show this dialog on its next start.
				GameData.FBFirstLogin = false;
				// After 1.1 s the panel shrinks away. Then the GUI refresh is flagged, the data is
				// saved, the whole dialog is hidden and the ball camera is restored.
				CollectButton.parent.transform.DOScale (Vector3.zero, 0.2f).SetDelay(1.1f).OnComplete (() => {
					GameData.UpdateGui = true;
					GameData.SaveUserData();
					CollectButton.parent.parent.gameObject.SetActive(false);
					ObjectCamera.gameObject.SetActive(true);
				});

			});

		});
	}
}

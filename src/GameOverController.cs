/*
 * Shows the end-of-match screen from the shared GameData: the scene picture and title, plus both
 * players' photos, names and scores. In VSCPU mode it settles the match once in Start, paying the
 * scene's cash and points prize on a win or taking the entry fee otherwise, then updating the
 * played count and best record and saving. Panels then slide in, the winner label shakes beside
 * the winning side, and AnimatePrizeText counts the prize display down before swapping it for the
 * buttons. GoToMenu and PlayAgain clear the scores kept in GameData before leaving the scene.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class GameOverController : MonoBehaviour
{

    public RectTransform Canvas;
    public Image SceneImage;
    public Image  UserPhoto;
    public Image RivalPhoto;
    public Text Awards;
    public Text PlayerName;
    public Text RivalName;
    public Text PlayerScore;
    public Text RivalScore;
    public Text WinnerText;

    private GameData GameData;

    void Start()
    {

        GameData = GameData.instance;

        Resources.UnloadUnusedAssets();

        // Fades the black overlay to fully transparent over one second.
        Canvas.FindChild("BlackEffect").GetComponent<Image>().DOColor(new Color(0, 0, 0, 0), 1).SetEase(Ease.Linear);

        AudioManager.instance.PlayMusic(AudioManager.AmbientMusic.MenuMusic);

        SceneImage.sprite = GameData.ScenesList[GameData.SelectedScene].SceneImage;
        SceneImage.transform.GetChild(0).GetComponent<Text>().text = GameData.ScenesList[GameData.SelectedScene].SceneTitle;

        RivalPhoto.sprite =  GameData.RivalPhoto;
        UserPhoto.sprite =  GameData.PlayerPhoto;

        PlayerName.GetComponent<Text>().text = GameData.UserData.UserName;
        RivalName.GetComponent<Text>().text = GameData.RivalName;

        PlayerScore.text = GameData.PlayerScore.ToString();
        RivalScore.text = GameData.RivalScore.ToString();


        // Only matches against the CPU change the saved stats. A tie fails the strict greater-than
        // test and is settled as a loss, charging the entry fee.
        if(GameData.GameMode == GameData.GameModes.VSCPU)
        {
            //The winner is the player
            if(GameData.PlayerScore > GameData.RivalScore)
            {                
                GameData.UserData.Cash += GameData.ScenesList[GameData.SelectedScene].SceneCashPrize;
                GameData.UserData.Points += GameData.ScenesList[GameData.SelectedScene].ScenePointsPrize;
                GameData.UserData.Winings ++ ;
                GameData.UserData.Played += 1;

                // The best record is raised on wins and losses alike whenever this score beats it.
                if(GameData.PlayerScore > GameData.UserData.BestRecord)
                {
                    GameData.UserData.BestRecord = GameData.PlayerScore;
                }

                GameData.SaveUserData();
            }

            else //The Rival wins
            {
                GameData.UserData.Cash -= GameData.ScenesList[GameData.SelectedScene].SceneEntryFee;
                GameData.UserData.Played += 1;

                if(GameData.PlayerScore > GameData.UserData.BestRecord)
                {
                    GameData.UserData.BestRecord = GameData.PlayerScore;
                }

                GameData.SaveUserData();
            }
        }

        if(GameData.GameMode == GameData.GameModes.VSCPU)
        {
            Awards.GetComponent<Text>().text = GameData.ScenesList[GameData.SelectedScene].SceneCashPrize.ToString() + "\n\r" + GameData.ScenesList[GameData.SelectedScene].ScenePointsPrize.ToString();
        }
        else
        {
            // Outside VSCPU no stats change here; the label shows the scene's cash prize over a
            // points line of 0.
            Awards.GetComponent<Text>().text = GameData.ScenesList[GameData.SelectedScene].SceneCashPrize.ToString() + "\n\r 0";
        }
            
        // Each panel starts off screen, with the photos to the left and right and the awards
        // below. The next three tweens bring them in over 0.3 s.
        UserPhoto.transform.parent.GetComponent<RectTransform>().localPosition = new Vector3(-Screen.width/2, 0);
        RivalPhoto.transform.parent.GetComponent<RectTransform>().localPosition = new Vector3(Screen.width/2, 0);
        Awards.transform.parent.GetComponent<RectTransform>().localPosition = new Vector3(0, - Screen.height/2);

        UserPhoto.transform.parent.GetComponent<RectTransform>().DOAnchorPosX(-40, 0.3f);
        RivalPhoto.transform.parent.GetComponent<RectTransform>().DOAnchorPosX(40, 0.3f);
        Awards.transform.parent.GetComponent<RectTransform>().DOAnchorPosY(0, 0.3f);

        //Winner Text Animation
        if(GameData.PlayerScore > GameData.RivalScore)
        {
            
            // The label goes on the player's side at x -112, or on the rival's side at 112 below,
            // using the same strict score test, so a tie is shown as the rival's win.
            WinnerText.GetComponent<RectTransform>().localPosition = new Vector3(-112,-80);

            // After a 0.5 s delay the label shakes for one second; only then do the money
            // particles, sound and prize countdown start.
            WinnerText.GetComponent<RectTransform>().DOShakeScale(1, 1, 10, 90, true).SetDelay(0.5f).OnComplete(()=> 
                {

                    Awards.transform.Find("MoneyParticlePlayer").GetComponent<ParticleSystem>().Play();
                    AudioManager.instance.PlaySoundEffect(AudioManager.SoundEffects.Money);

                    StartCoroutine(AnimatePrizeText());

                });
        }
        else
        {
            WinnerText.GetComponent<RectTransform>().localPosition = new Vector3(112,-80);

            WinnerText.GetComponent<RectTransform>().DOShakeScale(1, 1, 10, 90, true).SetDelay(0.5f).OnComplete(()=> {

                Awards.transform.Find("MoneyParticleRival").GetComponent<ParticleSystem>().Play();
                AudioManager.instance.PlaySoundEffect(AudioManager.SoundEffects.Money);
                StartCoroutine(AnimatePrizeText());

            });
        }



        

    }

    /// <summary>
    /// Counts the displayed prize down to zero over about 2.5 seconds, one step per frame. It then
    /// hides the amounts and their caption and shows the Buttons child.
    /// </summary>
    IEnumerator AnimatePrizeText()
    {
        
        float time = 2.5f;
        float maxCash = GameData.ScenesList[GameData.SelectedScene].SceneCashPrize;
        float maxPoints = GameData.ScenesList[GameData.SelectedScene].ScenePointsPrize;

        while(time > 0)
        {
            time -= Time.deltaTime;
            // Each frame removes cash/(time*8); as time nears zero the step grows, up to the whole
            // rest, so the shown number races toward zero and stops there.
            maxCash -= maxCash / Mathf.Max(time * 8, 1);
            // Example: at time 2.0 the divisor is 16, so 1/16 of what is left goes; at 0.5 the
            // divisor is 4. Once time drops to 0.125 or below, the divisor is 1 and the value hits
            // 0, where it stays.
            maxPoints -= maxPoints / Mathf.Max(time * 8, 1);
            if(GameData.GameMode == GameData.GameModes.VSCPU)
            {
                Awards.GetComponent<Text>().text = Mathf.RoundToInt(maxCash).ToString() + "\n\r" + Mathf.RoundToInt(maxPoints).ToString();
            }
            else
            {
                Awards.GetComponent<Text>().text = Mathf.RoundToInt(maxCash).ToString() + "\n\r0";
            }

            yield return null;
        }

        Awards.gameObject.SetActive(false);
        Awards.transform.parent.Find("Text").gameObject.SetActive(false);
        Awards.transform.parent.Find("Buttons").gameObject.SetActive(true);



    }


    public void GoToMenu()
    {
        // The scores live on the shared GameData, so they are cleared before leaving; otherwise
        // the next screen would start from these values.
        GameData.PlayerScore = 0;
        GameData.RivalScore = 0;

        SceneManager.LoadScene("MenuScene");

    }

    public void PlayAgain()
    {
        GameData.PlayerScore = 0;
        GameData.RivalScore = 0;

        // VSCPU returns to the room selector to pick a scene. Any other mode reloads the first
        // scene in the list directly, as StartPractice does.
        if(GameData.GameMode == GameData.GameModes.VSCPU)
        SceneManager.LoadScene("RoomSelectorScene");
        else
        SceneManager.LoadScene(GameData.ScenesList[0].SceneName);
    }

}

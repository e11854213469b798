using System;


/// <summary>
/// The user's saved totals and choices; a new user has ball 0 open and a daily stamp over 24 hours back.
/// </summary>
[Serializable]
public class UserData {

	public string UserName = "Player";
	public int Cash;
	public int Points;
	public int Winings;
	public int Played;
	public int BestRecord;
	public int UserBall;
	public string OpenBalls = "0";
	// Same "dd-MM-yyyy HH:mm" form that FreeCashController writes and parses.
	public string DailyRewarded = DateTime.Now.AddDays(-2).ToString("dd-MM-yyyy HH:mm");
}

using UnityEngine;



/// <summary>
/// Reports scores to the platform leaderboard through UnityEngine.Social.
/// </summary>
public static class NetworkCtr {

	public static void AddScoreToLeaderboard(string leaderboardId, long score)
	{
		Social.ReportScore(score, leaderboardId, success => Debug.Log(success ? "Score reported" : "Score not reported"));
	}
}

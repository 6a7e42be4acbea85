/*
 * Reports scores to the current mode's leaderboard through Unity's Social API and opens the Google
 * Play Games leaderboard UI. When enabled during a running game with a signed-in user, it posts
 * the score once. Submit and ShowLeaderboard sign the user in first when needed and retry after a
 * successful sign-in. _postedScore blocks a second report until the component is enabled again.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class Leaderboard : MonoBehaviour
{
	public Score Score;

	private bool _postedScore;

	void OnEnable()
	{
		_postedScore = false;
		if (GameMode.Instance != null && Game.Instance.IsPlaying && Social.localUser.authenticated)
			Submit(GetScore(), false);
	}

	public void Submit(int score, bool showLeaderboard)
	{
		if (Social.localUser.authenticated)
		{
			if (!_postedScore)
			{
				Social.ReportScore(score, GameMode.Instance.LeaderboardId, result =>
				{
					// Only a successful report sets the flag, so a failed one can be retried; the
					// board is shown either way.
					_postedScore = result;
					if (showLeaderboard)
						ShowLeaderboard();
				});
			}
			else
			{
				if (showLeaderboard)
					ShowLeaderboard();
			}
		}
		else
		{
			Social.localUser.Authenticate(result =>
			{
				if (result)
					Submit(score, showLeaderboard);
			});
		}
	}

    public void ShowLeaderboard()
	{
		if (Social.localUser.authenticated)
		{
			if (GameMode.Instance != null && Game.Instance.IsPlaying)
				GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(GameMode.Instance.LeaderboardId);
			else
				GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI();
		}
		else
		{
			Social.localUser.Authenticate(result =>
			{
				if (result)
					ShowLeaderboard();
			});
		}
	}

	public void SubmitFromCurrent()
	{
		Submit(GetScore(), true);
	}

	int GetScore()
	{
		if (GameMode.Instance.Id == GameModeId.TimeAttack)
			return (int)(Score.Instance.Value * 1000);
		
		return (int)Score.Instance.Value;
	}
}

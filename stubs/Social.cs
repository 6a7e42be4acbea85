// Stand-in for Unity's Social API and the Google Play Games plug-in: a plain sign-in and leaderboard
// service in memory. Sign-in succeeds when asked; reported scores are kept as the best per
// leaderboard id, and showing a leaderboard writes the kept scores to EngineLoop.Output.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>
	/// Only here so that the namespace exists; nothing in it is called.
	/// </summary>
	public static class GameCenterPlatform { }
}

namespace UnityEngine
{
	/// <summary>
	/// Goes through the active platform, which PlayGamesPlatform.Activate sets.
	/// </summary>
	public static class Social
	{
		internal static PlayGamesPlatform Active;

		public static ILocalUser localUser => Active;

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ILocalUser
	{
		readonly Dictionary<string, long> _best = new Dictionary<string, long>();

		public static PlayGamesPlatform Instance { get; private set; }

		public bool authenticated { get; private set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			Instance = new PlayGamesPlatform();
		}

		public static void Activate()
		{
			UnityEngine.Social.Active = Instance;
		}

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			callback(true);
		}

		internal void ReportScore(long score, string board, Action<bool> callback)
		{
			if (authenticated)
			{
				long best;
				_best[board] = _best.TryGetValue(board, out best) ? Math.Max(best, score) : score;
			}
			callback(authenticated);
		}

		public void ShowLeaderboardUI()
		{
			UnityEngine.EngineLoop.Output.Add("leaderboards: " + string.Join(", ", _best.Select(p => p.Key + " " + p.Value)));
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			long best;
			UnityEngine.EngineLoop.Output.Add("leaderboard " + leaderboardId + ": " + (_best.TryGetValue(leaderboardId, out best) ? best.ToString() : "no score"));
		}
	}
}

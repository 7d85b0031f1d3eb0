/*
 * Records one map's best result: score, trophy count, shield trophy, win flag and losses since the
 * last win. Setters keep bests, so score and trophies only rise and the shield and win flags only
 * go from false to true. A reported loss just adds to the counter. Each record converts to and
 * from a single "┴"-joined line, and PlayerStats joins these lines into its stored lists.
 */
using System;
using Util;

namespace Game
{
	public class PlayerMapStats
	{
		internal int mapId_;
		private int score_;
		private int trophies_;
		private bool shieldTrophy_;
		private bool won_;
		private int lossesSinceLastWin_;

		private static readonly string[] PLAYER_MAP_STATS_SEPERATOR = { "┴" };

		public static readonly PlayerMapStats UNPLAYED_MAP_STATS = new PlayerMapStats(-1, 0, 0, false, false, 0);

		public PlayerMapStats(int mapId, int score, int trophies, bool shieldTrophy, bool won, int lossesSinceLastWin)
		{
			mapId_ = mapId;
			score_ = score;
			trophies_ = trophies;
			shieldTrophy_ = shieldTrophy;
			won_ = won;
			lossesSinceLastWin_ = lossesSinceLastWin;
		}
		
		/// <summary>
		/// Resets the results but keeps mapId_.
		/// </summary>
		public void clear()
		{
			score_ = 0;
			trophies_ = 0;
			shieldTrophy_ = false;
			won_ = false;
			lossesSinceLastWin_ = 0;
		}
		
		public bool hasWon()
		{
			return won_;
		}
		
		/// <summary>
		/// A win sets won_ and zeros the loss count; false leaves won_ unchanged and calls addLoss.
		/// </summary>
		public void setHasWon(bool hasWon)
		{
			if(hasWon)
			{
				won_ = hasWon;
				lossesSinceLastWin_ = 0;
			}
			else
			{
				addLoss();
			}
		}
		
		public void setScore(int score)
		{
			if(score > score_)
			{
				score_ = score;
			}
		}
		
		public int getScore()
		{
			return score_;
		}
		
		public void setTrophyCount(int trophies)
		{
			if(trophies > trophies_)
			{
				trophies_ = trophies;
			}
		}
		
		public int getTrophyCount()
		{
			return trophies_;
		}
		
		public void setShieldTrophy(bool hasShieldTrophy)
		{
			if(hasShieldTrophy)
			{
				shieldTrophy_ = hasShieldTrophy;
			}
		}
		
		public bool hasShieldTrophy()
		{
			return shieldTrophy_;
		}
		
		public void addLoss()
		{
			++lossesSinceLastWin_;
		}
		
		public int getLosses()
		{
			return lossesSinceLastWin_;
		}

		internal static PlayerMapStats FromString(string data)
		{
			// Reads tokens in ToString's order, and a missing sixth token gives 0 losses; e.g.
			// "4┴900┴2┴True┴False" gives map 4, score 900, 2 trophies, shield, not won, 0 losses.
			// Fewer than five tokens, or unparsable ones, throw.
			string[] tokens = data.Split(PLAYER_MAP_STATS_SEPERATOR, StringSplitOptions.None);
			
			int mapId = int.Parse(tokens[0]);
			int score = int.Parse(tokens[1]);
			int trophies = int.Parse(tokens[2]);
			bool shield = bool.Parse(tokens[3]);
			bool won = bool.Parse(tokens[4]);
			int losses = tokens.Length >= 6 ? int.Parse(tokens[5]) : 0;

			PlayerMapStats playerMapStats = new PlayerMapStats(mapId, score, trophies, shield, won, losses);
			
			return playerMapStats;
		}

		public override string ToString()
		{
			string ret = mapId_.ToString();
			ret += PLAYER_MAP_STATS_SEPERATOR[0] + score_.ToString();
			ret += PLAYER_MAP_STATS_SEPERATOR[0] + trophies_.ToString();
			ret += PLAYER_MAP_STATS_SEPERATOR[0] + shieldTrophy_.ToString();
			ret += PLAYER_MAP_STATS_SEPERATOR[0] + won_.ToString();
			ret += PLAYER_MAP_STATS_SEPERATOR[0] + lossesSinceLastWin_.ToString();

			return ret;
		}
	}

}

/*
 * Holds one public string constant, LEAGUE_REMAIN_TICK, for other code to share.
 */
using UnityEngine;

public class KeyStrings {
	public const string LEAGUE_REMAIN_TICK = "LeagueRemainTick";
}

/*
 * Daily bonus popup that puts a gingerman in each weekday slot, indexed from Sunday as 0, showing
 * that day's reward-box progress from the player's history. Today's slot uses the effect variant
 * when fully completed.
 */
using System;

using UnityEngine;

public class PopupDailyBonusLevelEnd : Popup
{
	public GameObject Gingerman3WithEff;
	public GameObject[] ObjDayOfWeek = new GameObject[7];
	public GameObject[] GingermanLevel = new GameObject[3];

	public override void Start ()
	{
		base.Start();

		for(int i = 0; i < GingermanLevel.Length; ++i)
		{
			GingermanLevel[i].SetActive(false);
		}

		// The level chooses the prefab: 0 for zero boxes or an unrecorded past day, 1 for partial
		// progress below MaxRewardBox, 2 for exactly MaxRewardBox, and -1 leaves today or a later
		// unrecorded day empty. For example, on Wednesday (3) an unrecorded Monday (1) shows level
		// 0 and an unrecorded Thursday shows nothing.
		int nLevel = 0;
		for(int i = 0; i < ObjDayOfWeek.Length; ++i)
		{
			if(MonoSingleton<PlayerDataManager>.Instance.DailyBonusLevelHistory.ContainsKey((DayOfWeek)i) == true)
			{
				if(MonoSingleton<PlayerDataManager>.Instance.DailyBonusLevelHistory[(DayOfWeek)i] == 0)
				{
					nLevel = 0;
				}
				else if (MonoSingleton<PlayerDataManager>.Instance.DailyBonusLevelHistory[(DayOfWeek)i] > 0 
					&& MonoSingleton<PlayerDataManager>.Instance.DailyBonusLevelHistory[(DayOfWeek)i] < PopupDailyBonusLevelReward.MaxRewardBox)
				{
					nLevel = 1;
				}
				else if(MonoSingleton<PlayerDataManager>.Instance.DailyBonusLevelHistory[(DayOfWeek)i] == PopupDailyBonusLevelReward.MaxRewardBox)
				{
					nLevel = 2;
				}
			}
			else
			{
				if((int)System.DateTime.Now.DayOfWeek > i)
				{
					nLevel = 0;
				}
				else
				{
					nLevel = -1;
				}
			}


			if(nLevel != -1)
			{
				GameObject ObjGinger = null;
				if ((int)System.DateTime.Now.DayOfWeek == i && nLevel == 2)
				{
					ObjGinger = Instantiate(Gingerman3WithEff);
				}
				else
				{
					ObjGinger = Instantiate(GingermanLevel[nLevel]);
				}
					
				// SetParent keeps the world placement, so local position and scale are reset to
				// sit the instance at the slot's origin at unit scale.
				ObjGinger.transform.SetParent(ObjDayOfWeek[i].transform);
				ObjGinger.transform.localPosition = Vector3.zero;
				ObjGinger.transform.localScale = Vector3.one;
				ObjGinger.SetActive(true);
			}
		}
	}
}

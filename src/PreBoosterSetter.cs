/*
 * Builds the row of pre-game booster buttons under preBoosterRoot and restores their marked state
 * from player data. PreBoosterInit creates one booster per enabled index, then calls
 * SetLevelStart, which marks the boosters flagged in markPreBooster and refreshes their counts.
 * SetDisable unmarks every booster in preBoosterUI, so it needs PreBoosterInit to have filled the
 * array first.
 */
using UnityEngine;

public class PreBoosterSetter : MonoBehaviour
{
	public Transform preBoosterRoot;
	public Booster[] preBoosterUI;
	public GameObject chooseBoosterTextObj;


	public void PreBoosterInit()
	{
		preBoosterRoot.gameObject.SetActive (true);
		if (chooseBoosterTextObj != null) {
			chooseBoosterTextObj.SetActive(true);
		}
		// The array length follows enablePreBoosterIndexes, and SetLevelStart reads markPreBooster
		// at the same positions, so a non-null markPreBooster must be at least this long.
		preBoosterUI = new Booster[PlayerDataManager.Instance.enablePreBoosterIndexes.Length];
		for (int i=0; i<preBoosterUI.Length; i++)
		{
			// The prefab is loaded again on each pass, and the Booster kept is the one exposed by
			// the new ButtonBooster.
			var obj = Resources.Load("ButtonBooster") as GameObject;
			var booster = Instantiate(obj).GetComponent<ButtonBooster>();
			booster.ForceStart(PlayerDataManager.Instance.enablePreBoosterIndexes[i]);
			preBoosterUI[i] = booster.booster;
			
			preBoosterUI[i].transform.SetParent (preBoosterRoot);
			preBoosterUI[i].transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
			preBoosterUI[i].transform.localPosition = Vector3.zero;
			preBoosterUI[i].ForceStart();
			preBoosterUI[i].SetUiIndex(i);
		}
		// Both branches keep the root active; only the prompt text depends on whether the current
		// level has reached the PrePlusMove unlock level.
		if (PlayerDataManager.Instance.CurrentLevelNo >= ServerDataTable.Instance.GetBoosterUnlockLevel (Booster.BoosterType.PrePlusMove)) {
			// 부스터를 해금했음.
			preBoosterRoot.gameObject.SetActive (true);
			if (chooseBoosterTextObj != null) {
				chooseBoosterTextObj.SetActive(true);
			}
		} else {			
			// 부스터를 해금하지 않았음.
			preBoosterRoot.gameObject.SetActive (true);
			if (chooseBoosterTextObj != null) {
				chooseBoosterTextObj.SetActive(false);
			}
		}

		SetLevelStart ();

		// Outside the start step the row is still built and marked, then hidden.
		if(!PopupGameStart.isStartStep)
			preBoosterRoot.gameObject.SetActive(false);
	}

	public void SetLevelStart()
	{
		GetComponent<PreBoosterSetter>().preBoosterRoot.gameObject.SetActive(true);
		for (int i=0; i<preBoosterUI.Length; i++)
		{
			if (PlayerDataManager.Instance.markPreBooster != null && PlayerDataManager.Instance.markPreBooster[i])
			{
				preBoosterUI[i].MarkBooster();
				preBoosterUI[i].UpdateTextBoosterCount();
			}
		}
		if (PlayerDataManager.Instance.CurrentLevelNo >= ServerDataTable.Instance.GetBoosterUnlockLevel (Booster.BoosterType.PrePlusMove)) {
			// 부스터를 해금했음.
			if(chooseBoosterTextObj != null)
			{
				chooseBoosterTextObj.SetActive (true);
			}
			
			// The loop is bounded by the length of markPreBooster, and the inner check skips
			// positions with no created booster.
			for (int i=0; PlayerDataManager.Instance.markPreBooster != null && i<PlayerDataManager.Instance.markPreBooster.Length; i++)
			{
				if(GetComponent<PreBoosterSetter>().preBoosterUI != null && i < GetComponent<PreBoosterSetter>().preBoosterUI.Length)
				{
					GetComponent<PreBoosterSetter>().preBoosterUI[i].UpdateTextBoosterCount();
				}
			}
		}
	}

    public void SetDisable()
    {
        for (int i = 0; i < preBoosterUI.Length; i++)
        {
            // Passes true to UnMarkBooster for every created booster.
            preBoosterUI[i].UnMarkBooster(true);
        }
    }
}

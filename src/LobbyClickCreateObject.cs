/*
 * Spawns a copy of PrefabObject at createPosition on each tap outside the UI and destroys it after
 * playTime seconds, keeping at most one copy alive.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class LobbyClickCreateObject : MonoBehaviour {
	private GameObject createdObj;
	public Transform createPosition;
	public GameObject PrefabObject;
	public float playTime = 1f;

	private void Start() {
		// Falls back to this object's own transform as the spawn point.
		if (createPosition == null)
			createPosition = transform;
	}

	private void OnMouseUp() {
		if (Utils.IsUGUIHit(Input.mousePosition))
			return;

		if (createPosition != null && PrefabObject != null) {
			if (createdObj != null) {
				// A previous copy still alive is removed at once before the new one is made.
				DestroyImmediate(createdObj);
			}
			createdObj = Instantiate(PrefabObject);
			if (createdObj != null) {
				createdObj.transform.position = createPosition.position;
				createdObj.transform.parent = createPosition.transform;
				Destroy(createdObj, playTime);
			}
		}
	}
}

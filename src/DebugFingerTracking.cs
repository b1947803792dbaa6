/*
 * Shows a UI rect at the pointer while the left mouse button is held, and hides it otherwise.
 */
using UnityEngine;

public class DebugFingerTracking : MonoBehaviour {

	[SerializeField] private RectTransform rect;

	void Start () {
		
	}
	
	void Update () {
		if (Input.GetMouseButton(0)) {
			rect.gameObject.SetActive(true);
			// Normalized to 0–1 for anchors: 540 of 1080 gives 0.5.
			float x = Input.mousePosition.x / Screen.width;
			float y = Input.mousePosition.y / Screen.height;
			rect.anchorMin = new Vector2(x, y);
			rect.anchorMax = rect.anchorMin;
		} else {
			rect.gameObject.SetActive(false);
		}
	}
}

/*
 * Builds a vertically scrolling level map. Setup stores the app and the current player level, and
 * must run before Refresh. Refresh clears the container and scales it to the parent width. It then
 * stacks zone prefabs from the map definitions upward until the player level plus levelsAfter is
 * covered, adds one extra zone above, and sizes the container. After that it creates level buttons
 * inside each zone, adds clouds, and scrolls to the player's button. allButtons holds the buttons
 * from the latest Refresh for lookup by level. lastLevel decides whether the previous level plays
 * its transition animation.
 */
using OHM.UnityToolkit.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISagaMap : MonoBehaviour {

	[SerializeField] RectTransform container;
	[SerializeField] int levelsBefore;
	[SerializeField] int levelsAfter;
	[SerializeField] float gotoDeltaY;
	[SerializeField] UISagaMapButton buttonPrefab;
	[SerializeField] RectTransform clouds;
	[SerializeField] Vector2 topCloudsAnchor;
	[SerializeField] float refWidth;
	[SerializeField] float marginTop;

	AppController app;
	List<UISagaMapButton> allButtons = new List<UISagaMapButton>();
	/// <summary>
	/// Player level at the last Setup or Refresh. A difference on the next Refresh triggers the
	/// transition.
	/// </summary>
	int lastLevel = -1;

	void Start()
	{
	}

	public void Setup(AppController app)
	{
		this.app = app;
		lastLevel = app.GetPlayerLevel();
	}

	[ContextMenu("Refresh")]
	public void Refresh()
	{
		Cleanup();
		MatchWidth();

		int zoneIdx = 0;
		int playerLevel = app.GetPlayerLevel();
		int startLevel = Mathf.Max(0, playerLevel - levelsBefore);
		int endLevel = playerLevel + levelsAfter;
		// True only when the level changed since the last Setup or Refresh, so reopening at the
		// same level plays no transition.
		bool showTransition = playerLevel != lastLevel;

		float currentY = 0;
		List<UISagaMapZone> zones = new List<UISagaMapZone>();
		int lvlIdx = 0;
		// Example: player level 12, levelsAfter 5 and zones of 10 levels give endLevel 17. Zone 0
		// covers 0-9 and zone 1 covers 10-19, after which lvlIdx is 20 and the loop stops.
		while(lvlIdx <= endLevel)
		{
			SagaMapZoneDef zone = app.metaDef.mapZones[zoneIdx];
			UISagaMapZone uiZone = CreateZone(zone, lvlIdx, ref currentY);
			lvlIdx += zone.levelCount;
			zones.Add(uiZone);
			zoneIdx = (zoneIdx + 1) % app.metaDef.mapZones.Count; // loop on first zone if no more
		}

		// Add an infinite zone at the end, not counted in the container height
		{
			// Uses a copy of the Y so the extra zone's height is left out of currentY and the
			// container height.
			float infiniteY = currentY;
			SagaMapZoneDef zone = app.metaDef.mapZones[zoneIdx];
			UISagaMapZone uiZone = CreateZone(zone, lvlIdx, ref infiniteY);
			zones.Add(uiZone);
		}

		var rt = container.GetComponent<RectTransform>();
		// Container height is the total height of the counted zones plus the top margin.
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, currentY + marginTop);

		foreach(var zone in zones)
		{
			// Buttons are created only after every zone exists, so they are added as later
			// siblings and render above all zones.
			CreateZoneLevels(zone, showTransition);
		}
		CreateClouds();

		lastLevel = playerLevel;

		// Forces layout so the new buttons have valid world positions before the scroll below
		// reads them.
		Canvas.ForceUpdateCanvases();
		GotoToButton(app.GetPlayerLevel());
	}

	/// <summary>
	/// Moves the container so the button for this level sits at the parent's world Y, then shifts
	/// it by gotoDeltaY. Example: button at Y 500 and container at Y 100 give delta 400, so with
	/// the parent at 0 the container moves to -400. Does nothing when no button has that level.
	/// </summary>
	public void GotoToButton(int index)
	{
		UISagaMapButton button = allButtons.Find(b => b.LevelIndex == index);
		if(button != null)
		{
			Vector3 position = container.position;
			float delta = button.transform.position.y - container.position.y;
			position.y = container.parent.position.y - delta;
			container.position = position;
			container.localPosition += Vector3.up * gotoDeltaY;
		}
	}

	/// <summary>
	/// Places the zone at currentY and advances currentY by the zone's height, so consecutive calls
	/// stack zones upward.
	/// </summary>
	UISagaMapZone CreateZone(SagaMapZoneDef zone, int startLevelIdx, ref float currentY)
	{
		// Instantiate zone
		var uiZone = Instantiate(zone.prefab, container);

		// Setup as the first sibling to be first rendered
		uiZone.transform.SetAsFirstSibling();
		uiZone.Setup(zone, startLevelIdx);

		// Resize and move the instantiate zone
		var rt = uiZone.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(0, currentY);
		currentY += rt.sizeDelta.y;

		return uiZone;
	}

	void CreateZoneLevels(UISagaMapZone zone, bool showTransition)
	{
		for(int i = 0; i < zone.Def.levelCount; i++)
		{
			var button = zone.CreateButton(app, buttonPrefab, i, showTransition, container);
			allButtons.Add(button);
		}
	}

	/// <summary>
	/// One copy is pinned by its top edge to the container's bottom edge. The other is pinned by
	/// its bottom edge to the top edge and offset by topCloudsAnchor.
	/// </summary>
	void CreateClouds()
	{
		var topClouds = Instantiate(clouds, container);
		topClouds.pivot = new Vector2(.5f, 1f);
		topClouds.anchorMin = new Vector2(.5f, 0);
		topClouds.anchorMax = new Vector2(.5f, 0);

		var bottomClouds = Instantiate(clouds, container);
		bottomClouds.pivot = new Vector2(.5f, 0);
		bottomClouds.anchorMin = new Vector2(.5f, 1);
		bottomClouds.anchorMax = new Vector2(.5f, 1);

		bottomClouds.anchoredPosition = topCloudsAnchor;
	}

	void Cleanup()
	{
		foreach(Transform child in container)
		{
			// Destroy completes at the end of the frame, so old children still exist while Refresh
			// builds the new ones.
			Destroy(child.gameObject);
		}
		// Clearing the list keeps GotoToButton from finding buttons of the previous build.
		allButtons.Clear();
	}

	void MatchWidth()
	{
		float currentWidth = container.parent.GetComponent<RectTransform>().rect.width;
		// Example: a parent 540 wide with refWidth 1080 scales the container by 0.5.
		float ratio = currentWidth / refWidth;
		container.transform.localScale = new Vector3(ratio, ratio, 1);
	}

	[ContextMenu("Refresh")]
	public void DebugRefresh()
	{
		Refresh();
	}

	/// <summary>
	/// Editor context-menu shortcuts that scroll to fixed levels.
	/// </summary>
	[ContextMenu("GOTO 0")]
	public void GoTo0()
	{
		GotoToButton(0);
	}
	[ContextMenu("GOTO 50")]
	public void GoTo50()
	{
		GotoToButton(50);
	}

	[ContextMenu("GOTO 99")]
	public void GoTo99()
	{
		GotoToButton(99);
	}


}

/*
 * One map zone prefab. It records its definition and first level, and places level buttons at its
 * serialized marker positions.
 */
using OHM.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISagaMapZone : MonoBehaviour {

	public SagaMapZoneDef Def { get; private set; }
	public int StartLevelIdx { get; private set; }

	[SerializeField] RectTransform[] buttonsPositions;

	public void Setup(SagaMapZoneDef zoneDef, int startLevelIdx)
	{
		Def = zoneDef;
		StartLevelIdx = startLevelIdx;
	}

	public UISagaMapButton CreateButton(AppController app, UISagaMapButton prefab, int indexInZone, bool transition, Transform parent)
	{
		// Returns null and logs an error when the zone has fewer markers than the requested index.
		if(buttonsPositions.Length > indexInZone)
		{
			// Created under the zone so the marker's local position applies in the zone's space.
			// Reparenting with world position kept then leaves the button at that spot inside
			// parent.
			var button = Instantiate(prefab, transform);
			button.transform.localPosition = buttonsPositions[indexInZone].localPosition;
			button.transform.SetParent(parent, true);

			button.Setup(app, StartLevelIdx + indexInZone, transition);

			return button;
			
		}
		Debug.LogErrorFormat("Missing button position for index {0} in map zone {1}", indexInZone, name);

		return null;
	}
}

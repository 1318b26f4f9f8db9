/*
 * Subscribes SendYMAnalytics to the assigned UI item's click while this component is enabled and
 * removes it on disable. Both steps are skipped when no item is assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsButton : MonoBehaviour {
	[SerializeField] private tk2dUIItem uiItem;
	[SerializeField] private string category;
	[SerializeField] private List<string> steps;

	void OnEnable() {
		if (uiItem) {
			uiItem.OnClick += SendYMAnalytics;
		}
	}

	void OnDisable() {
		if (uiItem) {
			uiItem.OnClick -= SendYMAnalytics;
		}
	}

	void SendYMAnalytics () {
	}
}

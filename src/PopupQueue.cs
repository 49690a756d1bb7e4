using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one popup at a time: a popup asked for while another shows waits until that one is
/// removed.
/// </summary>
public static class PopupQueue {
	
	private class Popup {
		public MonoBehaviour target;
		public string method;
		public object param;
	}
	
	private static Queue<Popup> queue = new Queue<Popup>();
	private static bool isShowing = false;
	
	public static void addToQueue(MonoBehaviour target, string method, object param) {
		queue.Enqueue(new Popup { target = target, method = method, param = param });
		if (!isShowing) {
			ShowNext();
		}
	}
	
	public static void FireEventPopupRemoved() {
		isShowing = false;
		ShowNext();
	}
	
	private static void ShowNext() {
		if (queue.Count == 0) {
			return;
		}
		Popup popup = queue.Dequeue();
		isShowing = true;
		popup.target.gameObject.SendMessage(popup.method, popup.param);
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Session analytics: the screens visited and the tournament events. The analytics service itself
/// is not part of the game, so the events are logged.
/// </summary>
public class SessionStats {
	
	private static SessionStats instance;
	public static SessionStats Instance {
		get {
			if (instance == null) {
				instance = new SessionStats();
			}
			return instance;
		}
	}
	
	private List<string> gameFlow = new List<string>();
	
	public void UpdateGameFlow(string screen) {
		gameFlow.Add(screen);
	}
	
	public void ResetGameFlow() {
		gameFlow.Clear();
	}
	
	public void OnSkillzDashboardEntered(string source) {
		Debug.Log("SessionStats: Skillz dashboard entered " + source + " after " + string.Join(" > ", gameFlow.ToArray()));
	}
	
	public void OnSkillzRunEnd(int distance, int coins, long score) {
		Debug.Log("SessionStats: Skillz run ended, distance " + distance + ", coins " + coins + ", score " + score);
	}
}

using UnityEngine;

/// <summary>
/// The game over screen; its level path runs over the hill art.
/// </summary>
public class GameOverPanel : MonoBehaviour {
	
	// Placeholder points for the path over the hill art.
	public static Vector3[] LocalPathPoints = new Vector3[] {
		new Vector3(0f, 0f, 0f),
		new Vector3(2f, 1f, 0f),
		new Vector3(4f, 1.5f, 0f),
		new Vector3(6f, 3f, 0f),
		new Vector3(8f, 3.5f, 0f),
	};
}

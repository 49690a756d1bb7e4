using UnityEngine;

/// <summary>
/// The runner's world; it announces each distance marker the runner passes.
/// </summary>
public class GameWorld : MonoBehaviour {
	
	public delegate void DistanceMarkerHandler(float distance);
	public static event DistanceMarkerHandler DistanceMarkerHit;
	
	public static void FireEventDistanceMarkerHit(float distance) {
		if (DistanceMarkerHit != null) {
			DistanceMarkerHit(distance);
		}
	}
}

/*
 * Holds the runner's static events, each raised by a matching static FireEvent method that does
 * nothing when nobody subscribes. Awake stores the last runner to wake and its transform in static
 * fields. The two pivot events pass that transform, so Awake must run before they fire. A static
 * base-jump flag is set by the enter-start event and cleared by the enter-end event. Assigning a
 * mesh prefab places a copy under the runner, and DetatchObjects moves the mesh's children onto
 * the runner.
 */
using UnityEngine;

/// <summary>
/// The runner. Its gameplay raises these events through the FireEvent methods; the current mesh is
/// the character's model hanging under it.
/// </summary>
public class Adventurer : MonoBehaviour {
	
	public delegate void AdventurerEventHandler();
	public delegate void PivotEventHandler(Transform pivotTransform);
	
	public static event AdventurerEventHandler enterSlideBox;
	public static event AdventurerEventHandler beginCrash;
	public static event AdventurerEventHandler beginEaten;
	public static event AdventurerEventHandler beginFall;
	public static event PivotEventHandler exitBaseJumpStart;
	public static event PivotEventHandler enterBaseJumpEnd;
	public static event AdventurerEventHandler enterBaseJumpStart;
	public static event AdventurerEventHandler enterDivider;
	public static event AdventurerEventHandler exitDivider;
	public static event AdventurerEventHandler enterGully;
	public static event AdventurerEventHandler exitGully;
	public static event AdventurerEventHandler enterRiverStart;
	public static event AdventurerEventHandler enterRiverEnd;
	
	public static Adventurer Instance;
	public static Transform AdventurerTransform;
	
	public Transform CurrentAdventurerMesh;
	
	/// <summary>
	/// This flag is static, so every runner and the instance property see the same value.
	/// </summary>
	private static bool isInBaseJump;
	private GameObject adventurerMeshPrefab;
	
	public bool IsInBaseJump { get { return isInBaseJump; } }
	
	/// <summary>
	/// Setting the prefab hangs a copy of it under the runner as the current mesh.
	/// </summary>
	public GameObject AdventurerMeshPrefab {
		get { return adventurerMeshPrefab; }
		set {
			adventurerMeshPrefab = value;
			// Null is stored as the prefab but leaves CurrentAdventurerMesh unchanged.
			if (value == null) {
				return;
			}
			// The copy is placed at the runner's origin and becomes the current mesh.
			GameObject mesh = (GameObject)Instantiate(value);
			mesh.transform.parent = transform;
			mesh.transform.localPosition = Vector3.zero;
			CurrentAdventurerMesh = mesh.transform;
		}
	}
	
	private void Awake() {
		Instance = this;
		AdventurerTransform = transform;
	}
	
	/// <summary>
	/// Moves what hangs on the current mesh back under the runner, so it outlives the mesh.
	/// </summary>
	public void DetatchObjects() {
		// Child 0 is taken each time because reparenting it removes it from the mesh, and the loop
		// ends once the mesh has no children left.
		while (CurrentAdventurerMesh.GetChildCount() > 0) {
			CurrentAdventurerMesh.GetChild(0).parent = transform;
		}
	}
	
	public static void FireEventEnterSlideBox() { if (enterSlideBox != null) enterSlideBox(); }
	public static void FireEventBeginCrash() { if (beginCrash != null) beginCrash(); }
	public static void FireEventBeginEaten() { if (beginEaten != null) beginEaten(); }
	public static void FireEventBeginFall() { if (beginFall != null) beginFall(); }
	/// <summary>
	/// The flag changes before the handlers run, so handlers that read IsInBaseJump already see the
	/// new value. The same holds for the end event below.
	/// </summary>
	public static void FireEventEnterBaseJumpStart() { isInBaseJump = true; if (enterBaseJumpStart != null) enterBaseJumpStart(); }
	public static void FireEventExitBaseJumpStart() { if (exitBaseJumpStart != null) exitBaseJumpStart(AdventurerTransform); }
	public static void FireEventEnterBaseJumpEnd() { isInBaseJump = false; if (enterBaseJumpEnd != null) enterBaseJumpEnd(AdventurerTransform); }
	public static void FireEventEnterDivider() { if (enterDivider != null) enterDivider(); }
	public static void FireEventExitDivider() { if (exitDivider != null) exitDivider(); }
	public static void FireEventEnterGully() { if (enterGully != null) enterGully(); }
	public static void FireEventExitGully() { if (exitGully != null) exitGully(); }
	public static void FireEventEnterRiverStart() { if (enterRiverStart != null) enterRiverStart(); }
	public static void FireEventEnterRiverEnd() { if (enterRiverEnd != null) enterRiverEnd(); }
}

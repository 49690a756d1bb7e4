using UnityEngine;

/// <summary>
/// Scales its object's local x offset by the screen's shape against a 2:3 portrait reference.
/// </summary>
public class AspectRatioScaler : MonoBehaviour {
	
	public const float ReferenceAspectRatio = 0.6666667f;
	
	public void ApplyModifications() {
		float aspectRatio = (float)Screen.width / Screen.height;
		Vector3 pos = transform.localPosition;
		pos.x = pos.x * (aspectRatio / ReferenceAspectRatio);
		transform.localPosition = pos;
	}
}

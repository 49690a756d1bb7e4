using UnityEngine;

public class Scrollbar : MonoBehaviour
{
    public UIScrollList ScrollList;
    
    private Transform scrollbarTransform;
    private Vector3 initialPosition;
    const float StartHeight = 3.67f;
    const float EndHeight = -4.1f;

    void Awake()
    {
        scrollbarTransform = transform;

        // Scales the parent's x offset by screen shape relative to a 2:3 portrait reference; at
        // 9:16 (0.5625) x shrinks to about 84%.
        float aspectRatio = (float)Screen.width / Screen.height;
        
        Vector3 pos = scrollbarTransform.parent.localPosition;
        pos.x = pos.x * (aspectRatio / AspectRatioScaler.ReferenceAspectRatio);
        initialPosition = pos;
        scrollbarTransform.parent.localPosition = pos;
    }
    
    /// <summary>
    /// Called when the associated scrollist's enabled state is changed.
    /// Disabling the scrollbar moves it offscreen; enabling it restores its position.
    /// </summary>
    /// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
    public void SetIsEnabled(bool isEnabled)
    {
        enabled = isEnabled;
        
        // Enabling restores the position captured in Awake, not any later one.
        Vector3 pos = initialPosition;
        if (!isEnabled)
        {
            pos = scrollbarTransform.parent.localPosition;
            // Parks the parent far off to the side and keeps its current y and z.
            pos.x = 1000;
        }
        scrollbarTransform.parent.localPosition = pos;
    }

    void Update()
    {        
        float scrollPos = ScrollList.ScrollPosition;
        
        Vector3 pos = scrollbarTransform.localPosition;
        // ScrollPosition 0 puts the thumb at y 3.67 and 1 at y -4.1; values in between interpolate
        // linearly.
        pos.y = StartHeight + (scrollPos * (EndHeight - StartHeight));
        scrollbarTransform.localPosition = pos;
    }
}

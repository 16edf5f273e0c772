/*
 * Copies the canvas object's local scale onto this transform at Start and again whenever the
 * screen width or height changes.
 */
using UnityEngine;

public class ScaleWorldByCanvas : MonoBehaviour 
{
    public Transform CanvasObject;
    /// <summary>
    /// The last seen screen size, used to notice a resize.
    /// </summary>
    private int CachedWidth;
    private int CachedHeight;

    void Refresh() 
    {
        CachedWidth = Screen.width;
        CachedHeight = Screen.height;
        
        transform.localScale = CanvasObject.localScale;
    }

    void Start() 
    {
        Refresh();
    }
    
    void Update() 
    {
        if(Screen.width == CachedWidth && Screen.height == CachedHeight) 
        {
            return;
        }
        Refresh();
    }
}

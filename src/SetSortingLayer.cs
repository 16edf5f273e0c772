/*
 * Applies the chosen sorting layer name and order to a renderer at Start. Because of
 * ExecuteInEditMode this also happens in the editor; if no renderer is assigned, the one on this
 * object is used.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetSortingLayer : MonoBehaviour {

    public Renderer MyRenderer;
    public string MySortingLayer;
    public int MySortingOrderInLayer;

    void Start() 
    {
        if(MyRenderer == null) 
        {
            MyRenderer = GetComponent<Renderer>();
        }

        SetLayer();
    }

    /// <summary>
    /// Public, so it can be called again to reapply the settings after the fields change.
    /// </summary>
    public void SetLayer() 
    {
        if(MyRenderer == null) 
        {
            MyRenderer = GetComponent<Renderer>();
        }

        MyRenderer.sortingLayerName = MySortingLayer;
        MyRenderer.sortingOrder = MySortingOrderInLayer;
    }
}

/*
 * Returns the horizontal change in ObjectSelector's input position since the previous call, scaled
 * by dragScale.
 */
using UnityEngine;

public class SwipeController{

	public GameObject worldPanelTemplate;
	public RectTransform worldPanelTransform;

	float _dragDelta;
	float dragDeltaOldPos;
	float dragDelta;
	float dragScale = 1f;

	public float GetDragDelta(){	

		_dragDelta = ObjectSelector.Instance.inputPosition.x - dragDeltaOldPos;
		dragDeltaOldPos = ObjectSelector.Instance.inputPosition.x;

		return _dragDelta * dragScale;
	}


}

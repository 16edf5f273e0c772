/*
 * Turns mouse input into block selection and drag targets for the running game. Each frame, Update
 * samples button 0 and the pointer, shifts the pointer so the screen centre is the origin, and,
 * while the button is held in game, finds the nearest draggable block. The selectedObject setter
 * makes a press into a selection only after the pointer has moved past a threshold, and on release
 * clears it and detects a double tap on the same block. While a block is selected, a ray cast just
 * above the pointer fills selectedStacks with the stacks under it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectSelector : MonoBehaviour
{
    public bool inputSelect;
    public Vector3 inputPosition;

    private Vector3 localPosition;
    private Vector3 screenSize;

    /// <summary>
    /// Time of the last release of a clicked block; together with oldSelectedObject it is the
    /// reference point for the double-tap check.
    /// </summary>
    float lastObjectSelect;
    BlockObject _selectedObject;
    BlockObject oldSelectedObject;
    /// <summary>
    /// Block under the pointer when the press began; it is kept until release and only becomes the
    /// selection once the drag threshold is passed.
    /// </summary>
    BlockObject clickedObject;

    Vector3 startTouchPosition;

    public BlockObject selectedObject
    {
        get{return _selectedObject;} 
        set 
        {
            if (value != null)
            {
                // Only the first non-null assignment of a press records the start point and block,
                // so later assignments during the same press keep the original block.
                if (!clickedObject)
                {
                    startTouchPosition = inputPosition;
                    clickedObject = value;
                }
                    
                // Threshold is 5 screen pixels: a press at (100,100) now at (103,104) is exactly 5
                // away and not selected yet, so a tap without movement never sets selected.
                if (Vector3.Distance(startTouchPosition, inputPosition) > 5)
                {
                    _selectedObject = clickedObject;
                    _selectedObject.selected = true;
                }
            }
            else
            {
                if (clickedObject != null)
                {
                    // A double tap is a second release of the same block within doubleTapTime of
                    // the previous one; clearing oldSelectedObject stops a third tap from pairing
                    // with the second.
                    if (clickedObject == oldSelectedObject && Time.time < lastObjectSelect + doubleTapTime)
                    {
                        clickedObject.DoubleClick();

                        oldSelectedObject = null;
                        return;
                    }
                }

                if (_selectedObject)
                {
                    _selectedObject.selected = false;
                }

                if (clickedObject)
                {
                    // Remembers when and which block was released so the next release can be
                    // compared against it.
                    lastObjectSelect = Time.time;
                    oldSelectedObject = clickedObject;

                    clickedObject = null;

                }

                _selectedObject = null;
            }
        }
    }

    private static ObjectSelector _instance;

    public static ObjectSelector Instance
    {
        get{ return _instance; }
    }

    public List<BaseStack> selectedStacks = new List<BaseStack>();

    public LayerMask blockMask;
    public LayerMask poleMask;

    public float selectTimeThreshold = 0.1f;

    /// <summary>
    /// Seconds between releases; with 0.25, releases at 2.0 and 2.2 count as a double tap.
    /// </summary>
    public float doubleTapTime = 0.25f;

    void Awake()
    {
        // Whichever ObjectSelector runs Awake last becomes the shared instance.
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Captured once at Start, so localPosition uses the resolution that was current then.
        screenSize = new Vector3(Screen.width, Screen.height, 0);
    }
	
	// Update is called once per frame
    void Update()
    {   
        inputSelect = Input.GetMouseButton(0);
        inputPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        
        // Moves the origin to the screen centre: on 1920x1080 a pointer at (960,540) becomes
        // (0,0), and this value is compared directly with block positions.
        localPosition = inputPosition - screenSize * 0.5F;
    
        // Input fields are sampled before this return, so they stay current even outside the
        // InGame state.
        if (GameHandler.Instance.gameState != GameHandler.GameState.InGame)
        {
            return;
        }
        
        if (inputSelect)
        {
            Ray ray = Camera.main.ScreenPointToRay(inputPosition);
            
            {
                BlockObject detectedBlockObject = null;

                // Only draggable blocks closer than 85 scaled units are candidates; strict
                // less-than means the first block found wins a tie.
                float detectedDist = 85 * ScreenManager.Instance.scale;

                foreach (BlockObject selectBlockObject in LevelHandler.Instance.gameBlocks)
                {
                    if (!selectBlockObject.dragable)
                    {
                        continue;
                    }

                    // The block's hit point is offset 25 scaled units to the left of its position,
                    // and z is ignored.
                    Vector3 objectPosition = new Vector3(selectBlockObject.transform.position.x - 25 * ScreenManager.Instance.scale, selectBlockObject.transform.position.y, 0);

                    float dist = Vector3.Distance(objectPosition, localPosition);

                    if (dist < detectedDist)
                    {
                        detectedDist = dist;
                        detectedBlockObject = selectBlockObject;
                    }
                }

                // The getter returns _selectedObject, which stays null until the drag threshold is
                // passed, so the setter is called again every frame of the press and the distance
                // check keeps running.
                if (detectedBlockObject && selectedObject == null)
                {
                    selectedObject = detectedBlockObject;
                }
                    
                
                if (selectedObject)
                {
                    // The ray starts 40 pixels above the pointer; selectedStacks is cleared only
                    // when something is hit, so the previous stacks remain when the ray hits
                    // nothing.
                    ray = Camera.main.ScreenPointToRay(inputPosition + Vector3.up * 40f);
                    RaycastHit[] hits = Physics.RaycastAll (ray, 5000f, poleMask.value);
                    
                    if (hits.Length > 0)
                    {
                        selectedStacks.Clear();
                        
                        foreach (RaycastHit stackHit in hits)
                        {
                            if (stackHit.transform.gameObject && stackHit.transform.GetComponent<BaseStack>() != null)
                            {
                                selectedStacks.Add(stackHit.transform.GetComponent<BaseStack>());   
                            }
                        }
                    }
                    
                    
                }
            }
        }
        else
        {
            // Runs every frame the button is up; after the first such frame clickedObject is null,
            // so only _selectedObject is cleared again.
            selectedObject = null;
        }
    
    }

    /// <summary>
    /// Draws a cross with arms 100 units long in each direction, using Debug lines.
    /// </summary>
    private void DrawCross(Vector3 position, Color color)
    {
        Debug.DrawLine(position - Vector3.right * 100, position + Vector3.right * 100, color);
        Debug.DrawLine(position - Vector3.up * 100, position + Vector3.up * 100, color);
    }
}

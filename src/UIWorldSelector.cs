/*
 * Drives a sideways-scrolling row of world panels, one per entry in DealHandler's world list, laid
 * out at multiples of the panel width inside one container. Arrow keys and ObjectSelector's
 * pointer drag change currentWorldpanelIndex, whose setter limits it to unlocked worlds and syncs
 * the page dots, background and GameHandler's current world; a coroutine then eases the container
 * until that panel is centred. After a level transition, OnTransitionDone chains highlight, deal
 * progress and world progress animations through callbacks and may unlock the next world, keeping
 * input off until the chain ends. Start builds the panels and navigator that Update and the index
 * setter use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class UIWorldSelector : UIScreenBase {
	public GameObject groundPlane;
	public GameObject worldPanelTemplate;
	public RectTransform worldPanelTransform;
	public Image bgImage;
	public RectTransform pageNavTransform;

	public AudioObject swipeStartAudioObject;
	public AudioObject swipeDoneAudioObject;
	public AudioObject worldUnlockAudioObject;
	public AudioObject[] swipeDoneAudioObjects;

	public List<UIWorldPanelHandler> worldPanels = new List<UIWorldPanelHandler>();

	/// <summary>
	/// Raw horizontal pointer movement measured by the latest GetDragDelta call, before dragScale
	/// is applied.
	/// </summary>
	private float _dragDelta = 0;
	private float dragScale = 1f;

	/// <summary>
	/// Pointer x at the previous GetDragDelta call; dragDelta below holds the scaled movement of
	/// the latest frame, which DragEnd reads.
	/// </summary>
	private float dragDeltaOldPos;
	private float dragDelta;

	private bool navigatorEnabled = false;
	private bool navigatorVisible = false;
	private Navigator navigator;

	public Sprite navigatorSprite;
	public World currentWorldObject;

	private int _curWorldIndex = 0;
	private int _oldWorldIndex = 0;
	private bool _isSwiping = false;
	private static UIWorldSelector _instance;

	//debug
	public Transform devTestUserPanel;
	public Transform unlockAllButton;

	/// <summary>
	/// Returns the pointer's horizontal movement since the previous call and stores the current x,
	/// so one call per Update gives a per-frame delta; e.g. old x 100, new x 130, dragScale 1 gives
	/// 30.
	/// </summary>
	private float GetDragDelta () {
		_dragDelta = ObjectSelector.Instance.inputPosition.x - dragDeltaOldPos;
		dragDeltaOldPos = ObjectSelector.Instance.inputPosition.x;
		return _dragDelta * dragScale;
	}

	public int currentWorldpanelIndex {
		get {
			return _curWorldIndex;
		}
		set {
			// Only the first GetNumWorldUnlocked panels are reachable; with 3 unlocked, setting 5
			// gives 2. An unchanged value returns early, so the dots, colours and game world are
			// not refreshed.
			value = Mathf.Clamp(value, 0, GetNumWorldUnlocked() - 1);
			if (value == _curWorldIndex) return;
			print("new world panel index " + value);
			worldPanels[_curWorldIndex].UnFocus();
			_curWorldIndex = value;
			navigator.UpdatePage(_curWorldIndex);
			worldPanels[_curWorldIndex].UnFocus();
			backgroundColor = worldPanels[_curWorldIndex].bgImage.color;
			bgImage.color = backgroundColor;
			currentWorldObject = worldPanels[_curWorldIndex].world;
			GameHandler.Instance.SetGameWorld(currentWorldObject);
		}
	}

	/// <summary>
	/// The start sound plays only when the flag goes from false to true; Update reassigns it every
	/// frame.
	/// </summary>
	public bool isSwiping {
		get {
			return _isSwiping;
		}
		set {
			//if changed
			if (value && !_isSwiping) {
				swipeStartAudioObject.PostAudioEvent();
			}
			_isSwiping = value;
		}
	}

	public static UIWorldSelector Instance {
		get {
			return _instance;
		}
	}

	private void Awake () {
		_instance = this;
		//hide se templates
		
		foreach (var worldPanelTemplate in worldPanelTransform.GetComponentsInChildren<UIWorldPanelHandler>()) {
			Destroy(worldPanelTemplate.gameObject);
		}
	}

	void Start () {
		GameHandler.Instance.updateCurrentWorld.AddListener(UpdateBackgroundColor);
		
		//hide navigator templates
		foreach (var navigatorPageTemplate in pageNavTransform.GetComponentsInChildren<Image>()) {
			// GetComponentsInChildren also returns the container's own Image, which must survive.
			if (navigatorPageTemplate.transform == pageNavTransform) continue;
			Destroy(navigatorPageTemplate.gameObject);
		}

		//create panels ui
		CreateWorldPanels();

		//create pagenavigator after world has initiated
		navigator = new Navigator(pageNavTransform, navigatorSprite, GetNumWorldUnlocked(), 0, this);
		// _curWorldIndex is already 0 here, so the setter returns early and the background colour
		// and current world object are set below instead.
		currentWorldpanelIndex = 0;
		// Page dots appear only when more than one world is unlocked and the first panel is not in
		// tutorial view.
		if (!worldPanels[currentWorldpanelIndex].tutorialView && GetNumWorldUnlocked() > 1) {
			navigator.Show(2f);
		}
		inputEnabled = true;
		backgroundColor = worldPanels[_curWorldIndex].bgImage.color;
		bgImage.color = backgroundColor;
		currentWorldObject = worldPanels[_curWorldIndex].world;
		worldPanels[0].Focus();
	}

	/// <summary>
	/// Rebuilds panels and dots. DestroyImmediate removes the old children at once, before new
	/// panels are added under the same parents. _curWorldIndex is kept, so setting 0 refreshes
	/// state only if it was non-zero.
	/// </summary>
	public void ReInit () {
		//hide se templates
		worldPanels.Clear();
		foreach (var worldPanelTemplate in worldPanelTransform.GetComponentsInChildren<UIWorldPanelHandler>()) {
			DestroyImmediate(worldPanelTemplate.gameObject);
		}

		//hide navigator templates
		foreach (var navigatorPageTemplate in pageNavTransform.GetComponentsInChildren<Image>()) {
			if (navigatorPageTemplate.transform == pageNavTransform) continue;
			DestroyImmediate(navigatorPageTemplate.gameObject);
		}

		//create panels ui
		CreateWorldPanels();

		//create pagenavigator after world has initiated
		navigator = new Navigator(pageNavTransform, navigatorSprite, GetNumWorldUnlocked(), 0, this);
		currentWorldpanelIndex = 0;
	}

	private bool _doDrag;
	/// <summary>
	/// Edge-triggered: DragStart runs on press, DragEnd on release, and holding the press calls
	/// neither again.
	/// </summary>
	public bool DoDrag {
		get {
			return _doDrag;
		}
		set {
			if (value && !_doDrag) {
				DragStart();
			}
			if (!value && _doDrag) {
				DragEnd();
			}
			_doDrag = value;
		}
	}

	private float startPosition;
	private void DragStart () {
		dragDeltaOldPos = ObjectSelector.Instance.inputPosition.x;
		startPosition = ObjectSelector.Instance.inputPosition.x;
		// Cancels any running ease so the drag moves the container directly.
		StopAllCoroutines();
	}

	private bool currentWorldUpdated;
	/// <summary>
	/// Chooses the new panel on release. A fast flick over 20 units in the last frame moves one
	/// panel, positive (rightward) to the previous one. Otherwise a drag over a quarter screen is
	/// needed; on a 1080 px wide screen that is 270 px from the start.
	/// </summary>
	private void DragEnd () {
		var prevWorldIndex = currentWorldpanelIndex;
		if (Mathf.Abs(dragDelta) > 20f) {
			//map direction to world panel
			if (dragDelta > 0) {
				currentWorldpanelIndex--;
			} else {
				currentWorldpanelIndex++;
			}
		} else {
			if (ObjectSelector.Instance.inputPosition.x > startPosition + (Screen.width * 0.25f)) {
				currentWorldpanelIndex--;
			}
			if (ObjectSelector.Instance.inputPosition.x < startPosition - (Screen.width * 0.25f)) {
				currentWorldpanelIndex++;
			}
		}
		currentWorldUpdated = (prevWorldIndex != currentWorldpanelIndex);
		// Eases back to the chosen panel, or to the same one if the index did not change. Focus
		// and the per-world sound play only after arrival.
		SwipeWorldPanels(0.5f, () => {
			if (currentWorldUpdated) {
				worldPanels[currentWorldpanelIndex].Focus();
				swipeDoneAudioObjects[currentWorldpanelIndex].PostAudioEvent();
			}
		}
		);
	}

	private void SwipeWorldPanels (float duration, System.Action callback=null) {
		// Panel i sits at i times the panel width, so the container goes to the negative of that
		// to centre it.
		StartCoroutine(DoMoveToPosition(-worldPanels[currentWorldpanelIndex].GetComponent<RectTransform>().anchoredPosition.x, duration, callback));
	}

	/// <summary>
	/// Eases from the current x to xPos over animTime, stepping by fixedDeltaTime per fixed update.
	/// It then snaps to the exact target and runs the callback.
	/// </summary>
	private IEnumerator DoMoveToPosition (float xPos, float animTime, System.Action callback=null) {
		float t = 0f;
		var initPos = worldPanelTransform.anchoredPosition.x;
		while (t < animTime) {
			var thisPos = Mathf.Lerp(initPos, xPos, Easing.ExpoEaseOut(t, 0, 1, animTime));
			worldPanelTransform.anchoredPosition = new Vector2(thisPos, worldPanelTransform.anchoredPosition.y);
			t += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
		worldPanelTransform.anchoredPosition = new Vector2(xPos, worldPanelTransform.anchoredPosition.y);
		if (callback != null) callback();
	}

	public override void Update () {
		if (!inputEnabled) return;


		if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			var prevWorldIndex = currentWorldpanelIndex;
			currentWorldpanelIndex--;
			currentWorldUpdated = (prevWorldIndex != currentWorldpanelIndex);
			SwipeWorldPanels(0.5f, () => {
				if (currentWorldUpdated) {
					worldPanels[currentWorldpanelIndex].Focus();
				}
			}
			);
		}

		if (Input.GetKeyDown(KeyCode.RightArrow)) {
			var prevWorldIndex = currentWorldpanelIndex;
			currentWorldpanelIndex++;
			currentWorldUpdated = (prevWorldIndex != currentWorldpanelIndex);
			SwipeWorldPanels(0.5f, () => {
				if (currentWorldUpdated) {
					worldPanels[currentWorldpanelIndex].Focus();
				}
			}
			);
		}

        // Unlocks the next world from the keyboard with no progress check; the last panel has none.
        if (Input.GetKeyDown(KeyCode.U) && currentWorldpanelIndex + 1 < worldPanels.Count) {
            UnLockNextWorld(null);
        }

		// DoDrag is set before dragDelta is refreshed, so DragEnd on release reads the movement of
		// the frame before.
		DoDrag = ObjectSelector.Instance.inputSelect;
		dragDelta = GetDragDelta();
        
		if (DoDrag) {
			worldPanelTransform.anchoredPosition += new Vector2(dragDelta, 0f);
		}

        // Any gap over one unit from the current panel's centred position counts as swiping.
        Vector2 desiredPos = new Vector2(-worldPanels[currentWorldpanelIndex].GetComponent<RectTransform>().anchoredPosition.x, worldPanelTransform.anchoredPosition.y);
		if (Vector2.Distance(worldPanelTransform.anchoredPosition, desiredPos) > 1f) {
			isSwiping = true;
		} else {
			isSwiping = false;
		}
	}

	void UpdateBackgroundColor () {
		groundPlane.transform.GetComponent<MeshRenderer>().material.color = GameHandler.Instance.GetGameWorldSettings().backgroundColor;
	}

	public int GetNumWorldUnlocked () {
		var numUnlocked = 0;
		foreach (var thisWorld in worldPanels) {
			if (!thisWorld.isLocked) numUnlocked++;
		}
		return numUnlocked;
	}

	/// <summary>
	/// Two passes, so every panel is in worldPanels before any Init or UpdateLockedState runs.
	/// worldNum is set to the list index, which GetPreviousWorldPanel and GetNextWorldPanel rely
	/// on.
	/// </summary>
	void CreateWorldPanels () {
		for (int i = 0; i < DealHandler.Instance.worldList.Count; i++) {
			var thisWorld = DealHandler.Instance.worldList[i];
			thisWorld.worldNum = i;
			var go = Instantiate(worldPanelTemplate);
			go.transform.SetParent(worldPanelTransform, false);
			var rT = go.transform.GetComponent<RectTransform>();
			rT.anchoredPosition = new Vector2(worldPanels.Count * rT.rect.width, 0f);
			worldPanels.Add(go.transform.GetComponent<UIWorldPanelHandler>());
		}
		for (int i = 0; i < DealHandler.Instance.worldList.Count; i++) {
			worldPanels[i].Init(DealHandler.Instance.worldList[i]);
			worldPanels[i].UpdateLockedState();
		}
	}

    /// <summary>
    /// Needs a panel after the current one. Unlocking first raises GetNumWorldUnlocked so the index
    /// can advance. GameHandler is told at once, while dots and focus update only after the swipe
    /// and unlock animation finish.
    /// </summary>
    public void UnLockNextWorld(System.Action callback)
    {
		GetNextWorldPanel(currentWorldObject).isLocked = true;
		print ("UnLockNextWorld");
        worldPanels[currentWorldpanelIndex + 1].isLocked = false;
        currentWorldpanelIndex++;
        SwipeWorldPanels(0.5f, () => { 
			worldUnlockAudioObject.PostAudioEvent();
			worldPanels[currentWorldpanelIndex].UnlockWorld(() => {
				worldPanels[currentWorldpanelIndex].Focus();
				navigator.Show(2f);
				navigator.AddPages(1);
				navigator.UpdatePage(currentWorldpanelIndex);
				if (callback != null) callback();
			});
        });
		GameHandler.Instance.UnlockWorld(currentWorldpanelIndex);
	}

	/// <summary>
	/// Returns null for the first world; relies on worldNum matching the list index.
	/// </summary>
	public UIWorldPanelHandler GetPreviousWorldPanel (World thisWorld) {
		if (thisWorld.worldNum == 0) {
			return null;
		}
		return worldPanels[thisWorld.worldNum - 1];
	}

	public UIWorldPanelHandler GetNextWorldPanel (World thisWorld) {
		if (thisWorld.worldNum == worldPanels.Count - 1) {
			return null;
		}
		return worldPanels[thisWorld.worldNum + 1];
	}

	/// <summary>
	/// Fraction of deals won at least once, divided by completedDealsToUnlockNext; deals without
	/// stats count as not won. E.g. 6 of 10 won with 0.5 gives 0.6 / 0.5 = 1.2.
	/// </summary>
	public float GetWorldProgress (World world) {
		var numDeals = world.dealList.Count;
		var numCompletedDeals = 0;
		foreach (var thisDeal in world.dealList) {
			var thisUser = DealHandler.Instance.GetUserStats(thisDeal);
			if (thisUser == null) continue;
			if (thisUser.wins > 0) {
				numCompletedDeals++;
			}
		}

		return ((float) numCompletedDeals / numDeals) / world.completedDealsToUnlockNext;
	}

	//debug
	private bool showDevInfo;
	/// <summary>
	/// Deal info is toggled only on the current world's panels.
	/// </summary>
	public void ToggleDevInfo () {
		showDevInfo = !showDevInfo;
		devTestUserPanel.gameObject.SetActive(showDevInfo);
		unlockAllButton.gameObject.SetActive(showDevInfo);
		//get all deals in current world and show info
		foreach (var dealInfoPanel in worldPanels[currentWorldpanelIndex].dealInfoPanels) {
			dealInfoPanel.ToggleDevInfo(showDevInfo);
		}
	}

	public override void OnTransitionDone () {
		base.OnTransitionDone();

		//if level is completed, highlight deal, add points, update world score, show progress in deal panel
		inputEnabled = false;

		// No button means the played deal is not on the current panel, so there is nothing to
		// animate.
		var dealButton = worldPanels[currentWorldpanelIndex].GetDealButton(GameHandler.Instance.dealObject);
		if (dealButton == null) {
			inputEnabled = true;
			return;
		}

		//tutorial - do some highlighting stuff
		if (GameHandler.Instance.dealObject is DealTutorialObject) {
			var dealUserStat = DealHandler.Instance.GetUserStats(GameHandler.Instance.dealObject);
			if (dealUserStat != null && dealUserStat.wins >= 1) {
				worldPanels[currentWorldpanelIndex].RevealAllDeals();
				if (GetNumWorldUnlocked() > 1) {
					navigator.Show(3f);
				}
			} 
			inputEnabled = true;
			return;
		}

		//check if level is completed
		if (!GameHandler.Instance.levelCompleted) {
			inputEnabled = true;
			dealButton.HighLightPanel();
			dealButton.FlashText();
			dealButton.SetProgressPanel();
			return;
		}

		//level complete, do animations
		//update this deal
		dealButton.HighLightPanel();
		dealButton.FlashText();
		dealButton.UpdateProgressPanel(0.0f,
			() => {
				//if there are no more to complete, ignore updating score, unlock world
				if (worldPanels[currentWorldpanelIndex].currentProgress > 1f) {
					inputEnabled = true;
					return; 
				}

				//update world progress, unlock new world
				worldPanels[currentWorldpanelIndex].UpdateWorldProgress(() => {
					// The last world has nothing after it to unlock.
					if (currentWorldpanelIndex + 1 == worldPanels.Count) {
						inputEnabled = true;
						return;
					}
					// Input comes back only in UnLockNextWorld's callback, after the unlock
					// animation finishes.
					if (worldPanels[currentWorldpanelIndex].currentProgress >= 1.0f && worldPanels[currentWorldpanelIndex + 1].isLocked) {
						UnLockNextWorld(() => {
							inputEnabled = true;
							return;
						}
						);
					} else {
						inputEnabled = true;
					}
				});
			}
		);
	}

	/// <summary>
	/// Reactivates the screen, then clears leftover deal panel effects.
	/// </summary>
	public override void Show () {
		gameObject.SetActive(true);
		ResetAll();
	}

	void ResetAll () {
		foreach (var thisWorld in worldPanels) {
			foreach (var dealInfoPanel in thisWorld.dealInfoPanels) {
				dealInfoPanel.ResetEffects();
			}
		}
	}

	public override void Hide () {
		gameObject.SetActive(false);
	}
}

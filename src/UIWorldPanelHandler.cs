/*
 * Drives one world's panel in the world selector. Init takes a World, looks up its settings,
 * colours the panel and creates a progress bar. It then fills the level grid with a single
 * tutorial panel if the tutorial has not been won, or with one UIDealInfoPanel per deal otherwise.
 * Focus and UnFocus run as the panel gains and loses focus: Focus staggers the deal panel updates,
 * slides in the progress bar and loops highlight blinks on the first panel, and UnFocus stops
 * them. Progress is the number of won deals divided by completedDealsToUnlockNext, and that count
 * also sets the lock state of the next world's panel.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIWorldPanelHandler : MonoBehaviour
{
	public Transform levelGridTransform;
	public GameObject levelButtonTemplate;
	public Image bgImage;
	public Text worldNameText;
	public RectTransform progressRect;
	public Image progressBg;
	public Image progressFill;
	public Image progressHiLight;
	public World world;
	public Image worldLockedImage;
	bool progressBarHidden;
	public WorldProgressBar progressBar;
	public AudioObject blinkAudioObject;
	public AudioObject buildAudioObject;
	public List<UIDealInfoPanel> dealInfoPanels = new List<UIDealInfoPanel>();
	public int currentDeal;
	GameWorldSettings thisSettings;
	public bool tutorialView;
	bool dealPanelsCreated;
	bool tutorialCreated;
	bool started;
	public AudioObject progressUpdate;
	public AudioObject progressComplete;

	private bool _isLocked = true;

	/// <summary>
	/// Clears any UIDealInfoPanel already placed under the grid, so only the panels Init creates
	/// remain; Destroy takes effect at the end of the frame.
	/// </summary>
	void Awake(){

		// destroy all children
		UIDealInfoPanel[] comps = levelGridTransform.transform.GetComponentsInChildren<UIDealInfoPanel>();
		
		foreach(UIDealInfoPanel panel in comps){
			
			Destroy(panel.gameObject);
		}
	}
	
	public float currentProgress{

		get{

			// The cast avoids integer division; for example, 3 won out of 6 required gives 0.5,
			// and the value can go above 1 when more deals are won than required.
			return (float)GetBeatenDealsCount() / world.completedDealsToUnlockNext;
		}
		
	}

	public bool isLocked{

		get{

			return _isLocked;
		}
		set{

			_isLocked = value;
		}
	}

	public void Init(World world){

		this.world = world;
		thisSettings = GameHandler.Instance.GetGameWorldSettings(world); 
		bgImage.color = thisSettings.backgroundColor;
		worldNameText.text = world.worldName;	

		// This runs before any panels are created, so on the first Init currentProgress is 0 here;
		// later Show and UpdateProgress calls pass the current value.
		progressBar = new WorldProgressBar(thisSettings.levelSelectSettings.c3, thisSettings.blockSettings[1].c1, 
		                                   progressBg, 
		                                   progressFill, 
		                                   currentProgress, 
		                                   this);

		// Determine if we're creating dealpanels or a tutorial panel
		if(IsTutorialPanel()){

			CreateTutorialPanel();

		} else {

			CreateDealPanels();
		}
	}

	bool IsTutorialPanel(){

		DealUserStats stats = DealHandler.Instance.GetUserStats(world.tutorialObject);

		// A missing stats record counts as not yet won.
		if(stats == null || stats.wins == 0){

			return true;
		}

		return false;
	}

	void CreateDealPanels(){

		// dealPanelsCreated is set by SetDealsCreated one second after the build, and Focus only
		// touches the deal panels once it is true.
		if(dealPanelsCreated){
			return;
		}

		// play sound
		buildAudioObject.PostAudioEvent();
	
		// loop through deals
		int aDealIndex = 0;
		foreach(BaseDealObject deal in world.dealList){

			GameObject aLevelButtonObject = Instantiate(levelButtonTemplate);
			aLevelButtonObject.transform.SetParent(levelGridTransform, false);
				
			// set deal ref and index
			dealInfoPanels.Add(aLevelButtonObject.transform.GetComponent<UIDealInfoPanel>());
			// The index passed is the deal's position in world.dealList.
			aLevelButtonObject.transform.GetComponent<UIDealInfoPanel>().Init(deal, world, aDealIndex); 

			aDealIndex ++;
		}

		// Invoke finds the method by its name string, so renaming SetDealsCreated stops the flag
		// from ever being set.
		Invoke("SetDealsCreated", 1f);
	}
	
	void SetDealsCreated(){
		
		dealPanelsCreated = true;

	}

	void CreateTutorialPanel(){

		if(tutorialCreated){
			return;
		}

		// play sound
		buildAudioObject.PostAudioEvent();
		
		// init first slot with tutorial info
		GameObject aTutorialPanelObject = Instantiate(levelButtonTemplate);
		aTutorialPanelObject.transform.SetParent(levelGridTransform, false);
		
		dealInfoPanels.Add(aTutorialPanelObject.transform.GetComponent<UIDealInfoPanel>());
		// The tutorial takes slot 0 with index 0, which is the slot the highlight coroutine
		// blinks.
		aTutorialPanelObject.transform.GetComponent<UIDealInfoPanel>().Init(world.tutorialObject, world, 0);
		
		tutorialView = true;
		tutorialCreated = true;
		
	}

	// Show Tutorial Panel and initialize behaviours
	public void Focus(){

		if(dealPanelsCreated){

			// Each panel's update is delayed 0.1 s more than the one before; for example, the
			// fourth panel gets 0.3.
			float iSpeed = 0f;

			foreach(UIDealInfoPanel panel in dealInfoPanels){

				panel.transform.localScale = Vector3.one;
				panel.UpdateProgressPanel(iSpeed);

				iSpeed += 0.1f;
			}
		}

		// After the first Focus, the bar shows faster (0.1 s, then a 0.5 update). The last world
		// and any world already at full progress get no bar.
		if(started){

			// animate our progressbar sliding in
			if(world.worldNum < UIWorldSelector.Instance.worldPanels.Count-1){

				if(currentProgress < 1f){

					progressBar.Show(0.1f, delegate {

						progressBar.UpdateProgress(0.5f, currentProgress, null);
					});
				}
			}


		} else {

			if(IsTutorialPanel()){

				StartCoroutine(DoHelperHiLight(0, 3f));	

			} else {

				// The first deal is highlighted only when no deal has been won yet.
				if(GetBeatenDealsCount() == 0){

					StartCoroutine(DoHelperHiLight(0, 3f));	
				}
			}

			// animate our progressbar sliding in
			if(!tutorialView && world.worldNum < UIWorldSelector.Instance.worldPanels.Count-1){

				if(currentProgress < 1f){

					progressBar.Show(1f, delegate {

						progressBar.UpdateProgress(0.2f, currentProgress, null);
					});
				}
			}
			
			started = true;
		}
	}
	
	// actions when panel loses UI focus
	public void UnFocus(){	
		
		// This ends the highlight loop and any fade started on this component.
		StopAllCoroutines();

		// set all dealslots as no progress (in case we are coming from half completed progress)
		foreach(UIWorldPanelHandler panel in GetComponentsInChildren<UIWorldPanelHandler>())
		{
			panel.ResetDealButtons();
		}
	}

	public void UpdateLockedState(){

		// unlock the next world panel according to stats of this one
		UIWorldPanelHandler nextPanel = UIWorldSelector.Instance.GetNextWorldPanel(world);

		if(nextPanel != null){

			// For example, with 5 required and 5 won, the next panel is unlocked and its lock
			// image is hidden.
			if(GetBeatenDealsCount() >= world.completedDealsToUnlockNext){

				nextPanel.isLocked = false;

				// set next worlds locked images to not visible state
				nextPanel.worldLockedImage.transform.gameObject.SetActive(false);

			} else {	

				nextPanel.isLocked = true;

				nextPanel.worldLockedImage.transform.gameObject.SetActive(true);
			}
		}

		// The first world is always unlocked, whatever the stats say.
		if(world.worldNum == 0){
			isLocked = false;
			worldLockedImage.transform.gameObject.SetActive(false);

		}
	}

	int GetBeatenDealsCount(){

		int aProgress = 0;

		foreach(UIDealInfoPanel panel in dealInfoPanels){
		
			// In tutorial view the list holds only the tutorial panel, so the count is 0 or 1.
			if(panel.thisStats.wins > 0){
				aProgress += 1;
			}
		}

		return aProgress;

	}
	
	// do help highlight animation for the specified deal panel
	IEnumerator DoHelperHiLight(int panelIndex, float delay){

		// The loop waits, blinks, waits one second, blinks again, then restarts itself with a 3 s
		// delay, so it runs until StopAllCoroutines is called from UnFocus or RevealAllDeals.
		yield return new WaitForSeconds(delay);

		blinkAudioObject.PostAudioEvent();

		dealInfoPanels[panelIndex].HighLightPanel();
		
		yield return new WaitForSeconds(1f);
		
		if(dealInfoPanels != null && dealInfoPanels.Count > 0 && dealInfoPanels[0] != null){

			blinkAudioObject.PostAudioEvent();		
			dealInfoPanels[panelIndex].HighLightPanel();
		}
		
		StartCoroutine(DoHelperHiLight(panelIndex, 3f));
	}	

	public void RevealAllDeals(){

		StopAllCoroutines();

		// The tutorial panel in slot 0 is destroyed first; only in its completion callback is the
		// list cleared and the deal panels built.
		dealInfoPanels[0].DestroyThis(
			
			delegate {

				dealInfoPanels.Clear();
				CreateDealPanels();
				
				// return to normal highlighter animation
				StartCoroutine(DoHelperHiLight(0, 3f));

				// animate our progressbar sliding in
				if(world.worldNum < UIWorldSelector.Instance.worldPanels.Count-1){

					progressBar.Show(1f, delegate {
						
						progressBar.UpdateProgress(0.2f, currentProgress, null);
					});
				}

			});
	}

	// fade the locked image out
	public void UnlockWorld(Action callback){

		// callback is invoked directly once the fade ends, after the lock image is hidden and the
		// panel is marked unlocked.
		StartCoroutine(DoFadeLockedImage(delegate {

			worldLockedImage.transform.gameObject.SetActive(false);
			isLocked = false;
			callback();
		}));
	}
	
	IEnumerator DoFadeLockedImage(Action callback){
		
		Color colorFrom = worldLockedImage.color;		
		Color colorTo = new Color(colorFrom.r, colorFrom.g, colorFrom.b, 0);
		
		float t = 0f;
		float duration = 0.5f;
		
		// The alpha falls to zero over 0.5 s in fixed-timestep steps, with the lerp factor taken
		// from Easing.Linear, and then ends at Color.clear.
		while(t < duration){
			
			worldLockedImage.color = Color.Lerp(colorFrom, colorTo, Easing.Linear(t, 0, 1.0f, duration));	
			t += Time.fixedDeltaTime;		
			yield return new WaitForFixedUpdate();
		}
		
		worldLockedImage.color = Color.clear;
		
		callback();
	}

	public void UpdateWorldProgress(Action callback){

		// callback is handed on to the progress bar with the current won-over-required ratio.
		progressBar.UpdateProgress(0.5f, currentProgress, callback);
	}

	public void ResetDealButtons(){

		// reset fill amounts of all deals in this world
		foreach(UIDealInfoPanel panel in levelGridTransform.GetComponentsInChildren<UIDealInfoPanel>()){
			panel.ResetProgress();
		}
	}

	public UIDealInfoPanel GetDealButton(BaseDealObject deal){

		foreach(UIDealInfoPanel button in dealInfoPanels){

			// Matches by reference on thisDeal; if no panel matches, it logs a warning and returns
			// null.
			if(button.thisDeal == deal){
				return button;
			}
		}

		Debug.LogWarning("did not find a deal button");
		return null;
	}

	public void UpdateDealButton(DealObject deal){

		foreach(UIDealInfoPanel panel in dealInfoPanels){

			if(panel.thisDeal == deal){
				// Only the first matching panel is refreshed, and with no delay.
				panel.UpdateDevPanel();
				panel.UpdateProgressPanel(0f);
				return;
			}
		}

		Debug.LogWarning("did not find a deal to update");
		
	}
}

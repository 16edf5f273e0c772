/*
 * Builds a row of page-indicator icons under a parent transform, one Image per page, each starting
 * fully transparent. It runs its coroutines on the UIWorldSelector passed in, because Navigator is
 * not a MonoBehaviour. Show waits for a delay and then fades every icon in, with the current page
 * white and the others a dim black. After that, UpdatePage recolours all icons over 0.25 seconds.
 * Each icon's running fade is tracked so that a newer fade stops the older one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Navigator {
	
	bool enabled;
	bool visible;
	int currentIndex;
	
	List<Image> navigatorImages = new List<Image>();
	
	UIWorldSelector parentHandler;
	Color activeColor = Color.white;
	Color inActiveColor = new Color(0f, 0f, 0f, 0.2f);
	Color clearColor = new Color(1f, 1f, 1f, 0);
	Sprite sprite;

	Transform parent;

	// The fade running on each icon, stopped when a newer one starts.
	Dictionary<Image, Coroutine> imageFades = new Dictionary<Image, Coroutine>();
	
	/// <summary>
	/// One icon is created per page, and currentPage is only stored here; the icons stay clear
	/// until Show runs.
	/// </summary>
	public Navigator(Transform parent, Sprite sprite, int pages, int currentPage, UIWorldSelector parentHandler){
		
		this.sprite = sprite;
		this.parent = parent;

		for(int i = 0; i < pages; i++){
			
			AddPageIcon();
		}

		currentIndex = currentPage;
		enabled = false;
		visible = false;
		
		this.parentHandler = parentHandler;
	}

	void AddPageIcon(){

		GameObject page = new GameObject("NavIcon");
		page.transform.SetParent(parent, false);
		navigatorImages.Add( page.AddComponent<Image>() );
		navigatorImages[navigatorImages.Count-1].color = clearColor;
		navigatorImages[navigatorImages.Count-1].sprite = sprite;
		
	}
	
	public void Show(float delay){
		
		// visible becomes true only after DoShow's delay has elapsed and the icons have started
		// fading.
		if(visible){return;}
		
		parentHandler.StartCoroutine(DoShow(delay));
	}
	
	IEnumerator DoShow(float delay){
		
		yield return new WaitForSeconds(delay);
		
		for(int i = 0; i < navigatorImages.Count; i++){
						
			SetNavImageState(navigatorImages[i], i == currentIndex, 1);
		}	
		
		enabled = true;
		visible = true;
	}
	
	public void Hide(float delay){
		
	}
	
	public void UpdatePage(int index){
		
		// The index is stored even while hidden or disabled, so a later Show highlights the right
		// icon.
		currentIndex = index;
		
		if(!enabled){return;}
		if(!visible){return;}
		
		for(int i = 0; i < navigatorImages.Count; i++){
			
			SetNavImageState(navigatorImages[i], i == currentIndex, 0.25f);
		}	
	}
	

	void SetNavImageState(Image image, bool state, float animTime){
		
		// Stopping the earlier fade keeps two coroutines from writing the same icon's colour; the
		// dictionary entry is then replaced with the new one.
		if(imageFades.ContainsKey(image)){ parentHandler.StopCoroutine(imageFades[image]); }
		imageFades[image] = parentHandler.StartCoroutine(DoSetImageState(image, state, animTime));
		
	}

	
	IEnumerator DoSetImageState(Image image, bool state, float animTime){
		
		float t = 0;
		// The fade starts from the icon's current colour, so an interrupted fade carries on from
		// wherever it stopped.
		Color startColor = image.color;
		Color endColor;
		
		if(state){

			endColor = activeColor;
		} else {

			endColor = inActiveColor;
		}


		// Time advances by fixedDeltaTime on each fixed update, so a 0.25 s fade with a 0.02 s
		// step takes about 13 steps before it snaps to endColor.
		while(t <= animTime){

			image.color = Color.Lerp(startColor, endColor, (t / animTime));

			t += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
		
		image.color = endColor;
	}

	/// <summary>
	/// New icons start clear and take their colours on the next UpdatePage while visible, because
	/// that call loops over every icon.
	/// </summary>
	public void AddPages(int amount){
		
		for(int i = 0; i < amount; i++){
			
			AddPageIcon();
		}
		
	}
	
	
}

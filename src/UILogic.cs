/*
 * Slides NGUI panels in and out by moving their anchor offsets linearly over half a second.
 * HideInterface and ShowInterface move the main panel, the zoom panel and the show button
 * together. ShowInfo and ShowStorage toggle two side panels, and opening one also starts closing
 * the other if that one is fully open. Each public call only sets a flag and a start time, and
 * Update moves the panels frame by frame, snapping them to the end value once the time is up.
 */
using UnityEngine;

public class UILogic : MonoBehaviour {
	
	/// <summary>
	/// Flags for animations in progress; hiding and showing share startHideTime.
	/// </summary>
	private bool hiding, showing;
	/// <summary>
	/// showStorage and showInfo record that a panel has finished opening, and they change only when
	/// an animation completes.
	/// </summary>
	private bool hidingStorage, showingStorage, showStorage;
	private bool hidingInfo, showingInfo, showInfo;
	private float hideTime = 0.5f;
	private float startHideTime;
	private float startHideStorageTime;
	private float startHideInfoTime;
	private GameObject showButton;
	
	/// <summary>
	/// Offsets for each element's end positions; the show button moves opposite to the main panel
	/// and reaches its shown value when the interface is hidden.
	/// </summary>
	private int uiMainAnchorShown = -409;
	private int uiMainAnchorHidden = 430;
	private int uiShowButtonShown = -58;
	private int uiShowButtonHidden = 341;
	private int uiZoomShown = -428;
	private int uiZoomHidden = -660;
	private int uiStorageAnchorShown = 380;
	private int uiStorageAnchorHidden = -700;	
	private int uiInfoAnchorShown = 380;
	private int uiInfoAnchorHidden = -380;
	
	// Use this for initialization
	void Start () {
		// Start puts the main panel, the show button and the zoom panel all at their hidden
		// offsets.
		showButton = GameObject.Find("ShowButton");
		//para ajustar desde el principio.
		GameObject.Find("UIMain").GetComponent<UISprite>().leftAnchor.Set(1f, uiMainAnchorHidden);
		GameObject.Find("ShowButton").GetComponent<UISprite>().leftAnchor.Set(1f, uiShowButtonHidden);
		GameObject.Find("UIZoom").GetComponent<UISprite>().bottomAnchor.Set(0f, uiZoomHidden);
	}
	
	// Update is called once per frame
	void Update () {
		if(hiding == true) {
			
			float t = Time.time - startHideTime;
			if(t > hideTime) {
				hiding = false;
				GameObject.Find("UIMain").GetComponent<UISprite>().leftAnchor.Set(1f, uiMainAnchorHidden);
				showButton.GetComponent<UISprite>().leftAnchor.Set(1f, uiShowButtonShown);
				GameObject.Find("UIZoom").GetComponent<UISprite>().bottomAnchor.Set(0f, uiZoomHidden);
			} else {
				// Linear interpolation from shown to hidden: at t = 0.25 with hideTime 0.5, the
				// main panel sits at -409 + 839 * 0.5 = 10.5.
				float newPos = uiMainAnchorShown + ((uiMainAnchorHidden - uiMainAnchorShown)*t/hideTime);
				GameObject.Find("UIMain").GetComponent<UISprite>().leftAnchor.Set(1f, newPos);
				
				// The button runs the other way, from its hidden 341 toward its shown -58.
				newPos = uiShowButtonHidden - ((uiShowButtonHidden-uiShowButtonShown)*t/hideTime);
				showButton.GetComponent<UISprite>().leftAnchor.Set(1f, newPos);
				
				newPos = uiZoomShown + ((uiZoomHidden - uiZoomShown)*t/hideTime);
				GameObject.Find("UIZoom").GetComponent<UISprite>().bottomAnchor.Set(0f, newPos);
			}
		}
		
		if(showing == true) {
			// Reads startHideTime as well, since ShowInterface sets it.
			float t = Time.time - startHideTime;
			if(t > hideTime) {
				showing = false;
				GameObject.Find("UIMain").GetComponent<UISprite>().leftAnchor.Set(1f, uiMainAnchorShown);
				showButton.GetComponent<UISprite>().leftAnchor.Set(1f, uiShowButtonHidden);
				GameObject.Find("UIZoom").GetComponent<UISprite>().bottomAnchor.Set(0f, uiZoomShown);
			} else {
				// Same path in reverse, from hidden back to shown.
				float newPos = uiMainAnchorHidden - ((uiMainAnchorHidden - uiMainAnchorShown)*t/hideTime);
				GameObject.Find("UIMain").GetComponent<UISprite>().leftAnchor.Set(1f, newPos);
				
				newPos = uiShowButtonShown + ((uiShowButtonHidden-uiShowButtonShown)*t/hideTime);
				showButton.GetComponent<UISprite>().leftAnchor.Set(1f, newPos);
				
				newPos = uiZoomHidden - ((uiZoomHidden - uiZoomShown)*t/hideTime);
				GameObject.Find("UIZoom").GetComponent<UISprite>().bottomAnchor.Set(0f, newPos);
			}
		}
		
		if(hidingStorage == true) {
			
			float t = Time.time - startHideStorageTime;
			// Past hideTime the end value is set exactly, because t almost never lands on hideTime
			// itself.
			if(t > hideTime) {
				hidingStorage = false;
				// Cleared only here, so ShowStorage and ShowInfo treat the panel as open until it
				// is fully off.
				showStorage = false;
				GameObject.Find("UIStorage").GetComponent<UISprite>().rightAnchor.Set(0f, uiStorageAnchorHidden);
			} else {
				float newPos = uiStorageAnchorShown + ((uiStorageAnchorHidden - uiStorageAnchorShown)*t/hideTime);
				GameObject.Find("UIStorage").GetComponent<UISprite>().rightAnchor.Set(0f, newPos);
			}
		}
		
		if(showingStorage == true) {
			
			float t = Time.time - startHideStorageTime;
			
			if(t > hideTime) {
				showingStorage = false;
				showStorage = true;
				GameObject.Find("UIStorage").GetComponent<UISprite>().rightAnchor.Set(0f, uiStorageAnchorShown);
			} else {
				float newPos = uiStorageAnchorHidden - ((uiStorageAnchorHidden - uiStorageAnchorShown)*t/hideTime);
				GameObject.Find("UIStorage").GetComponent<UISprite>().rightAnchor.Set(0f, newPos);
			}
		}
		
		
		if(hidingInfo == true) {
			
			float t = Time.time - startHideInfoTime;
			if(t > hideTime) {
				hidingInfo = false;
				showInfo = false;
				GameObject.Find("UIInfo").GetComponent<UISprite>().rightAnchor.Set(0f, uiInfoAnchorHidden);
			} else {
				float newPos = uiInfoAnchorShown + ((uiInfoAnchorHidden - uiInfoAnchorShown)*t/hideTime);
				GameObject.Find("UIInfo").GetComponent<UISprite>().rightAnchor.Set(0f, newPos);
			}
		}
		
		if(showingInfo == true) {
			
			float t = Time.time - startHideInfoTime;
			
			if(t > hideTime) {
				showingInfo = false;
				showInfo = true;
				GameObject.Find("UIInfo").GetComponent<UISprite>().rightAnchor.Set(0f, uiInfoAnchorShown);
			} else {
				float newPos = uiInfoAnchorHidden - ((uiInfoAnchorHidden - uiInfoAnchorShown)*t/hideTime);
				GameObject.Find("UIInfo").GetComponent<UISprite>().rightAnchor.Set(0f, newPos);
			}
		}
		
	}
	
	public void HideInterface() {
		Debug.Log("hide");
		hiding = true;
		startHideTime = Time.time;
	}
	
	public void ShowInterface() {
		
		Debug.Log("show");
		showing = true;
		startHideTime = Time.time;
	}
	
	/// <summary>
	/// Starts closing whichever side panels are fully open; a panel that is still moving is left
	/// alone.
	/// </summary>
	public void HideInfoRage() {
		if(showInfo == true) {
			startHideInfoTime = Time.time;
			hidingInfo = true;
		}
		if(showStorage == true) {
			startHideStorageTime = Time.time;
			hidingStorage = true;
		}
	}
	
	public void ShowInfo() {
		
		
		// Ignored while the info panel is already moving, so repeated calls can't restart it
		// partway through a slide.
		if(showingInfo == false && hidingInfo == false) {
			
			startHideInfoTime = Time.time;
		
			// Works as a toggle: an open panel closes and a closed one opens.
			if(showInfo == true) {
				hidingInfo = true;
			} else {
				showingInfo = true;
				
				
				// Opening info also closes storage if it is fully open, each on its own start
				// time.
				if(showStorage == true) {
					hidingStorage = true;
					startHideStorageTime = Time.time;
				}
			}
		}
	}
	
	public void ShowStorage() {
		// Storage can only toggle while the GameEditorLogic on GameLogic reports _3Dactive as
		// false.
		if(GameObject.Find("GameLogic").GetComponent<GameEditorLogic>()._3Dactive == false) {
			if(showingStorage == false && hidingStorage == false) {
				
				startHideStorageTime = Time.time;
			
				if(showStorage == true) {
					hidingStorage = true;
				} else {
					showingStorage = true;
					
					if(showInfo == true) {
						hidingInfo = true;
						startHideInfoTime = Time.time;
					}
				}
			}
		}
	}
}

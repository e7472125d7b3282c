/*
 * Holds two callbacks set by SetEventDelegates and calls the matching one when the confirm or the
 * deny button handler runs.
 */
using UnityEngine;

public delegate void DialogDelegate();

public class UIModalDialogLogic : MonoBehaviour {
		
	DialogDelegate _onConfirm;
	DialogDelegate _onDeny;
	
	public UIModalDialogLogic () {
	}
	
	public void SetEventDelegates(DialogDelegate onConfirm, DialogDelegate onDeny) {
		
		_onConfirm = onConfirm;
		_onDeny = onDeny;
		
	}
	
	public void ConfirmButtonPressed() {
		
		_onConfirm();
		
	}
	
	public void DenyButtonPressed() {
		
		_onDeny();
		
	}
}

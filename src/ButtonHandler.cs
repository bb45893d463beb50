/*
 * Repeats a call while the pointer is held on this object: each frame, Update invokes the method
 * named invoke on script.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {

	public MonoBehaviour script;
	public string invoke;

	bool pointerDown = false;

	void Update() {
		if (pointerDown) {
				script.Invoke(invoke, 0.0f);
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		pointerDown = true;
	}

	public void OnPointerUp(PointerEventData eventData) {
		pointerDown = false;
	}

	public void OnPointerExit(PointerEventData eventData){
		// Leaving the object also stops the repeat.
		pointerDown = false;
	}
}

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen joystick on the background image; its knob is child 0. The pointer's offset from the
/// centre, over half the background's size and at most length 1, is the input.
/// </summary>
public class VirtualJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler {

	private RectTransform bgImg;
	private RectTransform joystickImg;
	private Vector3 inputVector;

	void Awake () {
		bgImg = GetComponent<RectTransform> ();
		joystickImg = transform.GetChild (0).GetComponent<RectTransform> ();
	}

	public void OnDrag(PointerEventData ped)
	{
		Vector2 pos = ped.position - (Vector2)bgImg.position;
		inputVector = new Vector3 (pos.x / (bgImg.rect.width / 2), pos.y / (bgImg.rect.height / 2), 0);

		if (inputVector.magnitude > 1)
			inputVector = inputVector.normalized;

		// El knob sigue al dedo dentro del fondo
		joystickImg.anchoredPosition = new Vector2 (inputVector.x * bgImg.rect.width / 2, inputVector.y * bgImg.rect.height / 2);
	}

	public void OnPointerDown(PointerEventData ped)
	{
		OnDrag (ped);
	}

	public void OnPointerUp(PointerEventData ped)
	{
		ResetJoystick ();
	}

	public void ResetJoystick()
	{
		inputVector = Vector3.zero;
		joystickImg.anchoredPosition = Vector2.zero;
	}

	public float Horizontal()
	{
		return inputVector.x;
	}

	public float Vertical()
	{
		return inputVector.y;
	}
}

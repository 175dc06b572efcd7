/*
 * Shrinks a button while it is pressed and eases it back on release. Pointer events only set a
 * target factor, and Update moves the transform's scale toward the default scale times that factor
 * every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class ButtonTouchScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
{
	private void Awake()
	{
		// Without an assigned target, the component scales its own transform. The button is looked
		// up here first and then on the target.
		if ( targetTransform == null )
			targetTransform = transform;
		this.defaultScale = targetTransform.localScale;
		this.button = this.GetComponent<Button>();
		if ( button == null && targetTransform != null )
			button = targetTransform.GetComponent<Button>();
	}

	private void Update()
	{
		// Each frame closes deltaTime*animationSpeed of the remaining gap, which is 0.25 per frame
		// at 60 fps with a speed of 15. Lerp clamps t at 1, so slow frames snap straight to the
		// target.
		this.targetTransform.localScale = Vector3.Lerp(this.targetTransform.localScale, this.defaultScale * targetScale, Time.deltaTime * animationSpeed);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// There is no shrink without an interactable button, while release always restores the
		// factor to 1.
		if (button && this.button.interactable)
		{
			this.targetScale = this.pressedScale;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		this.targetScale = 1f;
	}

	[LabelText("Optional target transform")]
	[SerializeField]
	private Transform targetTransform;

	private Vector3 defaultScale;

	[SerializeField]
	private float pressedScale = 0.9f;

	[SerializeField]
	private float animationSpeed = 15f;

	private float targetScale = 1f;

	private Button button;
}

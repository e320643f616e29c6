/*
 * Runs a world-space slider: a ButtonPlus handle moves along local x between 0 and width, and a
 * fill sprite is resized to match. Presses can jump the handle and drags move it. Each change goes
 * through SetNormalizedValue, which fires onValueChanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Mivitec
{
public class SpriteSlider : MonoBehaviour, IDragHandler
{
	public float Value
	{
		get => button.animationTarget.localPosition.x / width;
		set => SetNormalizedValue(value);
	}
	public float width;
	public float handleRadius;
	public SpriteRenderer fill;
	public ButtonPlus button;
	public Slider.SliderEvent onValueChanged;

	void Awake() => button.onPress += OnPointerDown;

	public void OnPointerDown(PointerEventData data)
	{
		var diff = Mathf.Abs(data.pointerCurrentRaycast.worldPosition.x - button.animationTarget.position.x);
		// A press within handleRadius of the handle leaves it in place, so grabbing the handle
		// does not make it jump.
		if (diff > handleRadius)
		{
			var pos = button.animationTarget.position;
			pos.x = data.pointerCurrentRaycast.worldPosition.x;
			button.animationTarget.position = pos;

			ClampPosition();
		}
	}

	public void OnDrag(PointerEventData data)
	{
		var p = data.pointerCurrentRaycast.worldPosition.x;
		var x = fill.transform.position.x;

		// A pointer past either end of the track pins the handle to that end; inside the track,
		// the handle follows the drag delta.
		if (p < x)
			button.animationTarget.SetLocalX(0);
		else if (p > x + width)
			button.animationTarget.SetLocalX(width);
		else
			button.animationTarget.Translate(data.GetWorldDelta().x, 0, 0, Space.World);

		ClampPosition();
	}

	void ClampPosition()
	{
		var x = button.animationTarget.localPosition.x;

		x = Mathf.Clamp(x, 0, width);

		// For example, width 4 and local x 1 give a value of 0.25.
		SetNormalizedValue(x / width);
	}

	public void SetNormalizedValue(float value)
	{
		value = Mathf.Clamp01(value);

		var x = width * value;

		button.animationTarget.SetLocalX(x);
		fill.size = new Vector2(x, fill.size.y);
		onValueChanged?.Invoke(value);
	}

}

}

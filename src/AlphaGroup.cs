/*
 * Defines a component exposing one Alpha value, a DOTween extension that fades it, and
 * SpriteAlphaGroup, which clamps the value and passes it to lists of sprite renderers and
 * TextMeshPro texts. Unity callbacks send the raw serialized field back through the setter.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Mivitec
{
public abstract class AlphaGroup : MonoBehaviour
{
	public abstract float Alpha { get; set; }
}

public static class SpriteAlphaGroupExtensions
{
	/// <summary>
	/// The tween reads and writes the Alpha property, so each step runs the subclass setter.
	/// SetTarget lets DOTween.Kill(target) stop the tween.
	/// </summary>
	public static Tweener DOFade(this AlphaGroup target, float endValue, float duration) =>
		DOTween
			.To
			(
				() => target.Alpha,
				x => target.Alpha = x,
				endValue,
				duration
			)
			.SetTarget(target);
}

[ExecuteInEditMode]
public class SpriteAlphaGroup : AlphaGroup
{
	public override float Alpha
	{
		get => alpha;
		set
		{
			alpha = Mathf.Clamp01(value);

			foreach (var renderer in renderers)
				if (renderer != null)
					renderer.SetAlpha(alpha);
			foreach (var text in texts)
				if (text != null)
					text.SetAlpha(alpha);
		}
	}
	public List<SpriteRenderer> renderers = new List<SpriteRenderer>();
	public List<TextMeshPro> texts = new List<TextMeshPro>();
	public int Count => renderers.Count + texts.Count;

	[SerializeField] [Range(0, 1)] float alpha = 1;

	public void SetFromChildren()
	{
		// Passing true also collects inactive children.
		renderers = GetComponentsInChildren<SpriteRenderer>(true).ToList();
		texts = GetComponentsInChildren<TextMeshPro>(true).ToList();
	}

	void OnDidApplyAnimationProperties() => Alpha = alpha;
	void OnValidate() => OnDidApplyAnimationProperties();
}

}

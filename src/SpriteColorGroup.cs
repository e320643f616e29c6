/*
 * Applies one color to a set of sprite renderers through a shared MaterialPropertyBlock. The
 * DOTween fade and color extensions animate that color through the Color property. Alpha maps onto
 * the color's alpha channel, so this group can serve wherever an AlphaGroup is used.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace Mivitec
{
public static class SpriteColorGroupExtensions
{
	public static Tweener DOFade(this SpriteColorGroup target, float endValue, float duration) =>
		DOTween
			.To
			(
				() => target.Color.a,
				x => target.Color = target.Color.SetAlpha(x),
				endValue,
				duration
			)
			.SetTarget(target);
	public static Tweener DOColor(this SpriteColorGroup target, Color endValue, float duration) =>
		DOTween
			.To
			(
				() => target.Color,
				x => target.Color = x,
				endValue,
				duration
			)
			.SetTarget(target);
}

[ExecuteAlways]
public class SpriteColorGroup : AlphaGroup
{
	public Color Color
	{
		get => color;
		set
		{
			color = value;

			block = block ?? new MaterialPropertyBlock();

			foreach (var renderer in renderers)
				if (renderer != null)
				{
					// Clearing and then reading the renderer's existing block keeps its other
					// per-renderer properties, so only _Color changes before the block is written
					// back.
					block.Clear();
					renderer.GetPropertyBlock(block);
					block.SetColor("_Color", value);
					renderer.SetPropertyBlock(block);
				}
		}
	}

	public override float Alpha
	{
		get => color.a;
		set => Color = color.SetAlpha(value);
	}

	public List<SpriteRenderer> renderers = new List<SpriteRenderer>();
	public Color color = Color.white;
	public int Count => renderers.Count;

	MaterialPropertyBlock block;

	public void SetFromChildren()
	{
		renderers = GetComponentsInChildren<SpriteRenderer>(true).ToList();
	}

	/// <summary>
	/// Reapplies the serialized color after an animation clip or the inspector writes the field
	/// directly.
	/// </summary>
	void OnDidApplyAnimationProperties() => Color = color;
	void OnValidate() => OnDidApplyAnimationProperties();
}

}

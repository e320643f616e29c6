/*
 * Shared game enumerations. Region and its Flags attribute let several regions sit in one value.
 */
using System;

namespace Mivitec
{
	/// <summary>
	/// Region values are powers of two, so for example North | East gives 10, and None (0) means no
	/// region.
	/// </summary>
	[Flags]
	public enum Region
	{
		None = 0,
		Home = 1,
		North = 2,
		Delta = 4,
		East = 8
	}

	public enum ExpressionType
	{
		Neutral,
		Happy,
		Sad,
		Mad,
		Confused
	}

	public enum ShieldType
	{
		None,
		Normal,
		OneTime
	}

	public enum ShieldState
	{
		Default,
		Preview,
		In,
		Out,
		PreviewBreak,
		UnpreviewBreak,
		Break,
		Anchorize
	}

	public enum DateType
	{
		Default,
		Caravan,
		Main
	}

	public enum EffectType
	{
		None,
		Chain,
		Inherit,
		Duplicate,
		Insert,
		Collapse,
		Redraw,
		ViewHand,
		Choose,
		Listen,
		Fatigue
	}
}

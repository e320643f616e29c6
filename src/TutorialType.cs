/*
 * Bit flags, one per tutorial topic, from 1 to 4096. Several topics combine in one value, for
 * example Chain | Insert is 9, and None is zero.
 */
using System;

namespace Mivitec
{
	[Flags]
	public enum TutorialType
	{
		None = 0,
		Chain = 1,
		Inherit = 2,
		Duplicate = 4,
		Insert = 8,
		Collapse = 16,
		Redraw = 32,
		ViewHand = 64,
		Choose = 128,
		Listen = 256,
		Fatigue = 512,
		Shield = 1024,
		BoxTimeline = 2048,
		PlayCard = 4096
	}
}

/*
 * Holds one bark line's text, optional dropdown text, sticker and string fields; HasDropdown is
 * false when dropdownText is null.
 */
using UnityEngine;

namespace Mivitec
{
public struct BarkLine
{
	public bool HasDropdown => dropdownText != null;
	public bool IsLocation => unlockSource == "locations";

	public string text;
	public string dropdownText;
	public Sprite sticker;
	public string expression;
	public string sfx;
	public string mood;
	public string unlockSource;
	public string unlockId;
	public string unlockNpc;
	public bool rev;
}

}

/*
 * Five kinds of special effect, numbered from zero in declared order.
 */
namespace Mivitec
{
	public enum SpecialEffectType
	{
		CopyAndReplace,
		AddEffect,
		AddShield,
		RemoveAndCopy,
		RemoveFatigue
	}
}

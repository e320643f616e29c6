/*
 * Flow states, numbered from zero in declared order: three tutorial steps, events, map, cycle
 * stores, endings and credits.
 */
namespace Mivitec
{
	public enum FlowState
	{
		Tutorial0,
		Tutorial1,
		Tutorial2,
		DoEnterEvents,
		ChooseEvent,
		DoExitEvents,
		Map,
		EndCycleStore,
		EndCycleIllustration,
		BeginCycleStore,
		SecretEnd,
		End,
		Credits
	}
}

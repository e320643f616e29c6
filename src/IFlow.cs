/*
 * Asynchronous contract for the game's flow steps: choosing and running events, ending cycles,
 * picking and reaching locations, driving, visiting the store, and endings. Most steps take a
 * CancellationToken, which lets the caller abandon them.
 */
using System.Collections.Generic;
using System.Threading;
using UniRx.Async;

namespace Mivitec
{
	public interface IFlow
	{
		UniTask<EventData> ChooseEvent(CancellationToken ct, List<EventData> choices, bool endingCycle);

		/// <summary>
		/// Yields a GameState, so the caller learns from a single event whether play goes on, is
		/// won or is lost.
		/// </summary>
		UniTask<GameState> DoEvent(CancellationToken ct, EventData eventData, bool surprise);

		UniTask EndCycle(CancellationToken ct);

		UniTask EndCycleIllustration(CancellationToken ct);

		/// <summary>
		/// The only synchronous member. It takes the cycle number and returns nothing to await.
		/// </summary>
		void BeginEnding(int cycle);

		UniTask EndGame();

		/// <summary>
		/// Gets the candidate paths together with the location and road data, and yields the chosen
		/// Lib.Path.
		/// </summary>
		UniTask<Lib.Path> ChooseLocation(CancellationToken ct, List<Lib.Path> choices, List<LocationData> locations, List<RoadData> roads);

		UniTask GotoLocation(LocationData locationData, bool firstTime);

		UniTask InitDrive();

		UniTask ContinueDrive(CancellationToken ct, SpecialEventChoice specialEventChoice);

		UniTask GotoStore(CancellationToken ct);

		UniTask ForceGoHome();

		UniTask DoSpecialEvent(CancellationToken ct, SpecialEventData specialEventData);

		UniTask DoSecretEnding(CancellationToken ct, EventData eventData);
	}
}

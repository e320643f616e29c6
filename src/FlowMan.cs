/*
 * Carries out each step that FlowRunner asks for through IFlow. Most methods load a scene and then
 * hand control to that scene's controller through SceneController<T>.Instance, returning the task
 * the caller awaits. The static visitedMapThisCycle flag links the cycle methods to map selection:
 * EndCycle clears it, and the first ChooseLocation at home afterwards sets it and waits for a menu
 * button click.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Async;
using System;
using System.Threading;
using System.Collections.Generic;
using L = Lib;

namespace Mivitec {
	public class FlowMan : MonoBehaviour, IFlow {
		#region Algorithms
		static bool visitedMapThisCycle;

		public async UniTask EndCycle( CancellationToken ct ) {
			visitedMapThisCycle = false;
			// Passing true here and false in GotoStore is the only difference between the
			// end-of-cycle and start-of-cycle store loads.
			await StoreController.Load( SaveManager.Instance, true );
			await SceneController<StoreController>.Instance.Continue( ct );
		}

		public async UniTask EndCycleIllustration( CancellationToken ct ) {
			await CycleEndController.Load();
			await SceneController<CycleEndController>.Instance.GoAsync( ct );
		}

		public async UniTask GotoStore( CancellationToken ct ) {
			Timeline.Instance.BeginCycle();
			await StoreController.Load( SaveManager.Instance, false );
			await SceneController<StoreController>.Instance.Continue( ct );
		}

		public void BeginEnding(int cycle) {
			Sound.SetCycle(cycle);
		}

		public UniTask EndGame() => CreditsController.Load();

		public UniTask GotoLocation( LocationData locationData, bool firstTime ) => LocationController.Load( locationData, firstTime );

		public UniTask<EventData> ChooseEvent( CancellationToken ct, List<EventData> choices, bool endingCycle ) => SceneController<LocationController>.Instance.ChooseEvent( ct, choices, endingCycle );

		public UniTask<GameState> DoEvent( CancellationToken ct, EventData eventData, bool surprise) => SceneController<LocationController>.Instance.DoEvent(ct, eventData, surprise);



		public async UniTask<L.Path> ChooseLocation( CancellationToken ct, List<L.Path> paths, List<LocationData> locations, List<RoadData> roads ) {
			await MapController.Load( paths, locations, roads );
			//  Cycle 1 - Home only - show map on entry
			if(SaveManager.Instance.CurrentLocation == "home" && !visitedMapThisCycle){
				visitedMapThisCycle = true;
				MenuButton.Instance.Toggle(false);
				// The menu button is hidden, and the map waits for one click on it before offering
				// locations. visitedMapThisCycle limits this to one wait per cycle.
				await MenuButton.Instance.button.OnClickAsync(ct);
			}
			return await SceneController<MapController>.Instance.ChooseLocation( ct, paths );
		}

		public UniTask InitDrive() => SceneController<MapController>.Instance.InitDrive();

		public UniTask ContinueDrive( CancellationToken ct, SpecialEventChoice specialEventChoice ) => SceneController<MapController>.Instance.ContinueDrive( ct, specialEventChoice );

		public UniTask ForceGoHome() => SceneController<MapController>.Instance.ShowForceGoHomePopup();

		public UniTask DoSpecialEvent( CancellationToken ct, SpecialEventData specialEventData ) => SceneController<LocationController>.Instance.DoSpecialEvent( ct, specialEventData );

		public UniTask DoSecretEnding( CancellationToken ct, EventData eventData ) => SceneController<LocationController>.Instance.DoSecretEnding( ct, eventData );
		#endregion
	}

	public class SpecialEventChoice {
		/// <summary>
		/// Handed to ContinueDrive to describe a special event met on the road. time is the day it
		/// happens, and FlowRunner passes null instead once the drive ends.
		/// </summary>
		public SpecialEventData data;
		public Region region;
		public int time;
	}
}

/*
 * Drives the whole game as a state machine that resumes from save.flowState. FlowX enters at the
 * saved state's case and chains on with goto case, writing the next state to the save before most
 * jumps so a reload resumes at the same step. Scenes, events and travel are shown through an
 * IFlow, while story progress, time and random state live in the SaveManager. Reset swaps in a new
 * save and clears the reused lists and currentLocation.
 */
using UnityEngine;
using System.Threading;
using System.Collections.Generic;
using UniRx;
using UniRx.Async;
using System.Linq;
using L = Lib;
namespace Mivitec {
	public class FlowRunner {
		#region Properties
		SaveManager save;
		private List<EventData> AllEvents => MasterEventData.Instance.data;

		List<string> locations = new List<string>();
		List<LocationData> locationData = new List<LocationData>();
		List<RoadData> roadData = new List<RoadData>();
		List<L.Path> paths = new List<L.Path>();
		/// <summary>
		/// Location shown by the last GotoLocation. It is null after ExitLocation, which makes
		/// GotoLocationIfNotThere load the scene again.
		/// </summary>
		public LocationData currentLocation;
		#endregion
		public FlowRunner( SaveManager save ) {
			this.save = save;
		}

		public void Reset( SaveManager save ) {
			this.save = save;
			locations.Clear();
			locationData.Clear();
			roadData.Clear();
			paths.Clear();
			currentLocation = null;
		}

		#region Algorithms
		/// <summary>
		/// Returns true whenever an id is stored, before the lookup result is checked. This is how
		/// an event interrupted by a reload gets replayed.
		/// </summary>
		bool GetSavedEventData( out EventData eventData ) {
			eventData = null;
			if(string.IsNullOrEmpty(save.currentEvent)){
				return false;
			}

			eventData = MasterEventData.Instance.Get(save.currentEvent);
			return true;
		}

		void SetFlowStateAndSave( FlowState state ) {
			save.flowState = state;
			save.Save();
		}

		void SetCurrentEventAndSaveIfNotNull( EventData eventData ) {
			if(eventData == null){
				return;
			}

			save.currentEvent = eventData.Id;
			save.Save();
		}

		async UniTask GotoLocationIfNotThere( IFlow flow ) {
			if(currentLocation == null || currentLocation.id != save.CurrentLocation){
				await GotoLocation(flow, save.GetCurrentLocationData());
			}
		}

		/// <summary>
		/// Asks the story for a pending enter knot, maps it to an event id and stores that as the
		/// current event, so the DoEnterEvents case can replay it after a reload.
		/// </summary>
		bool WillEnterLocation( string locationId, out EventData eventData ) {
			if(save.Story.WillEnterLocation(locationId, out string enterKnotName)){
				eventData = AllEvents.Find(ed => ed.id == StoryPlus.KnotToEventID(enterKnotName));
				save.flowState = FlowState.DoEnterEvents;
				SetCurrentEventAndSaveIfNotNull(eventData);
				return true;
			}

			eventData = null;
			return false;
		}

		/// <summary>
		/// Special locations skip enter knots. Returns true when an enter event is pending;
		/// otherwise it records the location as entered and moves on to ChooseEvent.
		/// </summary>
		bool EnterLocation() {
			var locationData = save.GetCurrentLocationData();
			if(!locationData.special && WillEnterLocation(locationData.id, out _)){
				return true;
			}

			save.story.DidEnterLocation(locationData.id);
			SetFlowStateAndSave(FlowState.ChooseEvent);
			return false;
		}

		bool WillExitLocation( string locationId, out EventData eventData ) {
			if(save.Story.WillExitLocation(locationId, out string exitKnotName)){
				eventData = AllEvents.Find(ed => ed.id == StoryPlus.KnotToEventID(exitKnotName));
				save.flowState = FlowState.DoExitEvents;
				SetCurrentEventAndSaveIfNotNull(eventData);
				return true;
			}

			eventData = null;
			return false;
		}

		bool PreExitLocation() {
			var locationData = save.GetCurrentLocationData();
			return !locationData.special && WillExitLocation(locationData.id, out _);
		}

		bool ExitLocation() {
			save.Story.DidExitLocation(save.CurrentLocation);

			currentLocation = null;
			if(save.WillEndCycle()){
				SetFlowStateAndSave(FlowState.EndCycleStore);
				return true;
			}

			SetFlowStateAndSave(FlowState.Map);

			return false;
		}

		public async UniTask FlowX( IFlow flow, CancellationToken ct ) {
			switch(save.flowState){
			// The three tutorial cases play the first three events of the master list in order: at
			// the intro location, at the current location, then at the store. After that the
			// player is placed at home and enters it normally.
			case FlowState.Tutorial0:
				await GotoLocation(flow, MasterLocationData.Instance.IntroLocation);
				BeginCycle();
				await DoEvent(ct, flow, AllEvents[0], false);
				SetFlowStateAndSave(FlowState.Tutorial1);
				goto case FlowState.Tutorial1;
			case FlowState.Tutorial1:
				await GotoLocationIfNotThere(flow);
				await DoEvent(ct, flow, AllEvents[1], false);
				EndCycle();
				BeginCycle();
				save.CurrentLocation = "store";
				save.InitDeck( Bootstrap.Instance.playerData.cards );
				SetFlowStateAndSave(FlowState.Tutorial2);
				goto case FlowState.Tutorial2;
			case FlowState.Tutorial2:
				await GotoLocation(flow, MasterLocationData.Instance.StoreLocation);
				await DoEvent(ct, flow, AllEvents[2], false);
				save.CurrentLocation = "home";
				if(!EnterLocation()){
					goto case FlowState.ChooseEvent;
				}

				goto case FlowState.DoEnterEvents;
			case FlowState.DoEnterEvents:
				await GotoLocationIfNotThere(flow);
				// A saved event means an enter event was chosen but not finished before a reload.
				// It is played before the story is asked for more.
				if(GetSavedEventData(out var enterEventData)){
					await DoEvent(ct, flow, enterEventData, true);
				}

				while(WillEnterLocation(currentLocation.id, out var nextEnterEventData)){
					await DoEvent(ct, flow, nextEnterEventData, true);
				}

				save.story.DidEnterLocation(currentLocation.id);
				SetFlowStateAndSave(FlowState.ChooseEvent);
				goto case FlowState.ChooseEvent;
			case FlowState.ChooseEvent:
				await GotoLocationIfNotThere(flow);
				// Special locations draw one event automatically. A success effect is picked
				// uniformly among those available, then an event with that effect, so each effect
				// has equal chance however many events share it. With no candidates, null is
				// passed to DoSpecialEvent.
				if(currentLocation.special){
					SpecialEventData specialEventData = null;
					var possibleSpecialEvents = save.GetLocationEvents( currentLocation );

					if(possibleSpecialEvents.Count > 0){
						save.ImportantRandomStart();
						var availableEffects = possibleSpecialEvents
							.Select(c=>c.success)
							.Distinct()
							.ToList();
						var chosenEffect = availableEffects.RandomElement();
						specialEventData = possibleSpecialEvents
							.Where(sed=>sed.success==chosenEffect)
							.RandomElement();

						save.seenSpecialEvents.Add( specialEventData.id );
						save.ImportantRandomEnd();
					}

					await flow.DoSpecialEvent(ct, specialEventData);
				} else {
					// A stored event is resumed; otherwise the player picks one, and it is saved
					// before it plays.
					if(!GetSavedEventData(out var eventData)){
						eventData = await flow.ChooseEvent(ct, save.Story.GetAvailableEvents(save.CurrentLocation, AllEvents), save.WillEndCycle());
						SetCurrentEventAndSaveIfNotNull(eventData);
					}

					// A null choice means the player leaves the location. Any other event loops
					// back to ChooseEvent, unless it won and is an ending, which jumps to
					// SecretEnd.
					if(eventData != null){
						if(await DoEvent(ct, flow, eventData, false) == GameState.Win){
							if(eventData.IsEnding){
								save.currentEvent = eventData.id;
								SetFlowStateAndSave(FlowState.SecretEnd);
								goto case FlowState.SecretEnd;
							}
						}

						save.Save();
						goto case FlowState.ChooseEvent;
					}
				}

				if(PreExitLocation()){
					goto case FlowState.DoExitEvents;
				}

				if(!ExitLocation()){
					goto case FlowState.Map;
				}

				goto case FlowState.EndCycleStore;
			case FlowState.DoExitEvents:
				await GotoLocationIfNotThere(flow);
				if(GetSavedEventData(out var exitEventData)){
					await DoEvent(ct, flow, exitEventData, true);
				}

				while(WillExitLocation(save.CurrentLocation, out var nextExitEventData)){
					await DoEvent(ct, flow, nextExitEventData, true);
				}

				if(ExitLocation()){
					goto case FlowState.EndCycleStore;
				}


				goto case FlowState.Map;
			case FlowState.Map:
				roadData.Clear();
				save.GetUnlockedRoads(roadData);
				locationData.Clear();
				save.GetUnlockedLocations(locationData);
				locations.Clear();
				foreach(var loc in locationData){
					locations.Add(loc.Id);
				}

				paths.Clear();

				L.GetAvailableLocations(save.CurrentLocation, locations, roadData, paths, save.RailroadMode);

				var path = await flow.ChooseLocation(ct, paths, locationData, roadData);


				// Time is capped at 50 per cycle. Example: time 45 and path cost 8 give toAdd 5
				// and goHome true, so the destination becomes home and ForceGoHome runs after the
				// drive.
				int time = save.Time;
				int toAdd = Mathf.Min(path.cost, 50 - time);
				bool goHome = path.cost + time > 50;
				//  if we have road other than the home road, the player will travel
				var nextLocationId = path.locationIds.Last();
				if(save.CurrentLocation != nextLocationId){
					string prevLocationId = save.CurrentLocation;
					//  if we transit home, set final destination to home
					save.CurrentLocation = goHome ? "home" : nextLocationId;


					save.story.TryFailCaravanRoute(time + toAdd);

					if(toAdd > 0){
						await flow.InitDrive();
						int timeSinceLastAdd = time;
						// Road costs are summed in the local time only for rolling. The save's
						// clock moves in steps through AddTime, tracked by timeSinceLastAdd and
						// the shrinking toAdd, and whatever remains is added after the final
						// ContinueDrive.
						for(int roadIndex = 0;roadIndex < path.locationIds.Count; roadIndex++){
							var id = path.locationIds[roadIndex];
							var roadId = RoadData.CreateRoadId(prevLocationId, id);
							prevLocationId = id;
							var roadData = this.roadData.Find(d=>d.Id == roadId);
							var oldTime = time;
							var cost = roadData.GetCost( save.RailroadMode );
							time += cost;
							if(time > 50){
								//  leaving phase or destination has been reached
								break;
							}
							
							//  only check for events on non-special roads when traveled on railroad
							if(!roadData.IsRailroadRoad || !save.RailroadMode){
								Debug.Log($"Rolling for {roadId}: {oldTime} to {time - 1}");

								// One roll per road, with a probability that depends on its cost.
								// Candidates are limited to this cycle and the road's region, must
								// not have been seen yet, and must pass both the deck and
								// seen-effect checks.
								var prob = MasterSpecialEventData.Instance.rate.GetProbability( cost );
								var rand = save.ImportantRandomValue();
								if(rand <= prob ){
									//  which events can we get on this road region, this cycle?
									var availableEvents = MasterSpecialEventData.Instance
										.GetEvents(save.Cycle, roadData.Region)
										.Where(d=>!save.seenSpecialEvents.Contains(d.id))
										.Where(SpecialEventPopup.IsValidBasedOnDeck)
										.Where(SpecialEventPopup.IsValidBasedOnSeenEffects)
										.ToList();

									if(availableEvents.Count > 0){
										save.ImportantRandomStart();
										var typeWeights = MasterSpecialEventData.Instance.typeWeights;
										var availableTypes = availableEvents
											.Select(c=>c.success)
											.Distinct();
										// Weighted choice of success type. With weights sorted
										// ascending, a value scaled to their sum is reduced by
										// each weight until it fits. Example: weights 1 and 3 give
										// sum 4, and a value of 2.5 skips the first (leaving 1.5)
										// and picks the second. The last entry is the fallback.
										var weights = availableTypes
											.Select(t=>typeWeights[(int)t])
											.ToArray();
										var weightsSum = weights.Sum();
										var typesAndWeights = availableTypes
											.Select((e,i)=>new{type=e, weight=weights[i]})
											.OrderBy(e=>e.weight)
											.ToList();
										var randf = UnityEngine.Random.value * weightsSum;
										var chosenSuccessType = typesAndWeights.Last().type;
										foreach(var entry in typesAndWeights){
											if(randf <= entry.weight){
												chosenSuccessType = entry.type;
												break;
											} else {
												randf -= entry.weight;
											}
										}
										var chosenType = availableEvents
											.Where(c=>c.success == chosenSuccessType)
											.ToList();
										var concreteEvent = chosenType
											.RandomElement();

										save.seenSpecialEvents.Add( concreteEvent.id );
										// The int Random.Range excludes time, so the event falls
										// on a day this road covers after oldTime, or on oldTime
										// itself when the cost is 1. Example: oldTime 10 and cost
										// 3 give day 11 or 12.
										var eventTime = UnityEngine.Random.Range(cost > 1 ? oldTime + 1 : oldTime, time);
										Debug.Log($"Special event on day {eventTime}");
										var timeToAdd = eventTime - timeSinceLastAdd;
										Debug.Log($"Adding {timeToAdd} to time ({timeSinceLastAdd} to {eventTime})");
										save.AddTime(timeToAdd);
										toAdd -= timeToAdd;
										timeSinceLastAdd += timeToAdd;
										save.ImportantRandomEnd();
										await flow.ContinueDrive(ct, new SpecialEventChoice{data = concreteEvent, region = roadData.Region, time = eventTime}) ;
									}
								}
							}
						}

						await flow.ContinueDrive(ct, null);
						save.AddTime(toAdd);
					}
				}

				if(goHome){
					await flow.ForceGoHome();
				}

				var hasEnterEvents = EnterLocation();

				await GotoLocation(flow, save.GetCurrentLocationData());
				if(hasEnterEvents){
					goto case FlowState.DoEnterEvents;
				}

				goto case FlowState.ChooseEvent;
			case FlowState.EndCycleStore:
				await flow.EndCycle(ct);
				SetFlowStateAndSave(FlowState.EndCycleIllustration);
				goto case FlowState.EndCycleIllustration;
			case FlowState.EndCycleIllustration:
				await flow.EndCycleIllustration(ct);
				EndCycle();
				BeginCycle();
				// A Cycle of 5 or lower continues with a new store visit; any later cycle goes to
				// End.
				if(save.Cycle <= 5){
					SetFlowStateAndSave(FlowState.BeginCycleStore);
				} else {
					SetFlowStateAndSave(FlowState.End);
					goto case FlowState.End;
				}

				goto case FlowState.BeginCycleStore;
			case FlowState.BeginCycleStore:
				await flow.GotoStore(ct);
				save.Items.Clear();
				save.CurrentLocation = "home";
				hasEnterEvents = EnterLocation();
				await GotoLocation(flow, MasterLocationData.Instance.StartLocation);
				if(hasEnterEvents){
					goto case FlowState.DoEnterEvents;
				}

				goto case FlowState.ChooseEvent;
			case FlowState.SecretEnd:
				await GotoLocation(flow, save.GetCurrentLocationData());
				// The ending event id was stored in ChooseEvent before the jump here, so it is
				// read back from the save.
				GetSavedEventData(out var secretEndEventData);
				await flow.DoSecretEnding(ct, secretEndEventData);
				SetFlowStateAndSave(FlowState.Credits);
				goto case FlowState.Credits;
			case FlowState.End:
				flow.BeginEnding(save.Cycle);
				// The last knot of the elias thread is the ending event. It plays at the store
				// unless that knot is elias_epilogue. In that case it plays at pachenco for saves
				// with version 1 or later and joined_circle set to 1, otherwise at the result of
				// GetLocationDataWithHighestEventCount for the listed set.
				save.Story.PeekEvent( "elias", out var lastKnotName );
				var endingLocationData = MasterLocationData.Instance.StoreLocation;
				if(lastKnotName == "elias_epilogue"){
					if(save.version >= 1 && save.story.GetVariable<int>("joined_circle") == 1){
						endingLocationData = MasterLocationData.Instance.Get("pachenco");
					} else {
						var secretLocs = new HashSet<LocationData>();
						foreach(var loc in MasterLocationData.Instance.data){
							if(loc.id == "home_past" || loc.id == "home" || loc.id == "store" || loc.id == "wave_dancer" || loc.special){
								secretLocs.Add(loc);
							}
						}

						endingLocationData = save.GetLocationDataWithHighestEventCount(secretLocs);
					}
					//  find unique location the player has been at the most
				}

				await GotoLocation(flow, endingLocationData);
				await DoEvent(ct, flow, MasterEventData.Instance.Get(lastKnotName), false);
				SetFlowStateAndSave(FlowState.Credits);
				goto case FlowState.Credits;
			case FlowState.Credits:
				// The save and flow are reinitialised before the credits start. EndGame is not
				// awaited, and the break ends FlowX.
				Bootstrap.Instance.ResetAndReinitializeSaveAndFlow();
				flow.EndGame().Forget();
				break;
			}
		}

		/// <summary>
		/// Clears currentEvent once the event finishes so a later resume does not replay it; the
		/// clearing is written by the next Save.
		/// </summary>
		private async UniTask<GameState> DoEvent(CancellationToken ct, IFlow flow, EventData eventData, bool surprise ) {
			save.story.StartEvent(eventData, surprise);
			var ret = await flow.DoEvent(ct, eventData, surprise);
			save.currentEvent = null;
			return ret;
		}

		//  Since location in the save data likely already changed, we need to store it in case we do Exit events
		public UniTask GotoLocation( IFlow flow, LocationData locationData ){
			if(save.story.HasKnownContent(locationData)){
				save.hasEvents = true;
			}

			currentLocation = locationData;
			save.CurrentLocation = locationData.id;
			// The firstTime flag is true only for states ordered strictly between Tutorial2 and
			// End, and only when the story shows no visits to the location yet.
			return flow.GotoLocation(
				locationData,
				save.flowState > FlowState.Tutorial2 && save.flowState < FlowState.End && save.Story.GetVisits(locationData.id) == 0
			);
		}

		public void BeginCycle() {
			save.Story.story.EvaluateFunction("begin_cycle");
		}

		/// <summary>
		/// Besides running the story's end_cycle function, resets the clock to day 1, clears
		/// fatigue and empties the seen special events so they can appear again next cycle.
		/// </summary>
		public void EndCycle() {
			save.Story.story.EvaluateFunction("end_cycle");
			save.Time = 1;
			save.ClearFatigue();
			save.seenSpecialEvents.Clear();
		}
		#endregion
	}
}

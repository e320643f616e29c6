/*
 * Makes a sprite blink. It stays in one visibility state for a random wait drawn from range, then
 * toggles the SpriteRenderer's enabled flag an odd number of times, flickerTime apart, so each
 * burst leaves it in the opposite state. Update uses accum for both phases and switches between
 * them on the flickering flag.
 */
using UnityEngine;

namespace Mivitec {
	[RequireComponent(typeof(SpriteRenderer))]
	public class Flickerer : MonoBehaviour {
		[Tooltip("Range in seconds between state changes")]
		public Vector2 range = new Vector2(0.1f, 1f);
		public SpriteRenderer sr;

		[Tooltip("Duration between rapid flickers")]
		public float flickerTime = 0.1f;

		[Tooltip("Number of rapid flickers per rapid flicker instance (keep bounds odd)")]
		public Vector2Int flickerCountRange = new Vector2Int(3, 5);

		public bool randomizeStartState = true;
		private float nextUpdate;
		private float accum;

		private int nextFlickerCount;
		private int currentFlickerCount;

		private bool flickering;

		private void SetNextFlickerCount(){
			// The int overload of Random.Range excludes its maximum, hence the +1. An even pick is
			// bumped up by one, so with bounds 3 and 4 a pick of 4 becomes 5.
			nextFlickerCount = Random.Range(flickerCountRange.x, flickerCountRange.y + 1);
			if(nextFlickerCount % 2 == 0){
				//  increment next flicker count by one if not odd
				nextFlickerCount++;
			}
		}

		private void SetNextUpdate() => nextUpdate = UnityEngine.Random.Range(range.x, range.y);

		private void Start(){
			if(randomizeStartState){
				sr.enabled = Random.value >= 0.5f ? true : false;
				flickering = Random.value >= 0.9f ? true : false;
			}

			SetNextFlickerCount();
			SetNextUpdate();
		}

		private void Update(){
			accum += Time.deltaTime;

			if(flickering){
				while(accum >= flickerTime){
					accum -= flickerTime;
					sr.enabled = !sr.enabled;
					if(++currentFlickerCount == nextFlickerCount){
						flickering = false;
						currentFlickerCount = 0;
						SetNextUpdate();
						break;
					}
				}
			} else {
				if(accum >= nextUpdate){
					accum = 0f;
					flickering = true;
					SetNextFlickerCount();
				}
			}
		}
	}

}

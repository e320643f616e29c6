/*
 * Shows its GameObject at start only when the saved cycle falls within range.
 */
using UnityEngine;

namespace Mivitec {
    public class CycleEnabler : MonoBehaviour {
        public Vector2Int range = new Vector2Int(1, 5);
        private void Start() {
            gameObject.SetActive(range.Within(SaveManager.Instance.Cycle));
        }
    }
}

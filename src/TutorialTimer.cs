using UniRx.Async;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// Shows the play-a-card tutorial once if the player has not dragged a card after delay
    /// seconds, then removes itself.
    /// </summary>
    public class TutorialTimer : MonoBehaviour
    {
        public float delay = 10f;
        PlayerHandView handView;
        float elapsed;

        public void Init(PlayerHandView handView)
        {
            this.handView = handView;
        }

        void Update()
        {
            if (handView == null || handView.dragging)
            {
                Destroy(this);
                return;
            }
            elapsed += Time.deltaTime;
            if (elapsed < delay) return;
            Destroy(this);
            if (SaveManager.Instance.SetTutorialFlag(TutorialType.PlayCard))
                TutorialVideo.Instance.Play(TutorialType.PlayCard, 0, 500).Forget();
        }
    }
}

/*
 * Fades in the splash logo while the Title scene loads additively, then hands off to the title.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace Mivitec
{
public class SplashController : MonoBehaviour
{
    public SpriteRenderer logo;
    int count = 0;

	void Awake()
	{
		DOTween.Init(true).SetCapacity(500, 125);
	}

	void Start()
	{
		Application.backgroundLoadingPriority = ThreadPriority.Low;

		DOTween.Sequence()
			.Append(logo.DOFade(1, 1))
			.AppendInterval(1)
			.InsertCallback(0.5f, () =>
			{
				SceneManager
					.LoadSceneAsync("Title", LoadSceneMode.Additive)
					.completed += _ => BeDone();
			}).AppendCallback(BeDone);
	}

	void BeDone()
	{
		// Both callbacks reach this in either order: the end of the fade and interval, and the
		// Title load. Only the second call reparents the logo, unloads scene 0 and restores
		// priority.
		if (++count == 2)
		{
			logo.transform.SetParent(TitleController.Instance.transform, true);
			SceneManager.UnloadSceneAsync(0).completed += _ =>
			{
				TitleController.Instance.Go(logo);
			};
			Application.backgroundLoadingPriority = ThreadPriority.Normal;
		}
	}

}

}

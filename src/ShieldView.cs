/*
 * Animates a shield built from a main sprite and left and right side sprites, with particle bursts
 * and Wwise sounds, through DOTween sequences whose target is this component. Each transition
 * method sets State, calls DOKill to stop any tween still targeting this component, and returns a
 * sequence for the caller to use. SetDefaultState hides and clears every part: In and InSingle
 * call it when their sequence starts, and Out calls it when its sequence ends. The oneTime flag
 * switches to single-piece sprites and limits the break particles to the main burst. InitScaleUp
 * and FinishScaleUp work as a pair: the first moves the left sprite out of its parent and layer,
 * and the second puts it back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;

namespace Mivitec
{
  public class ShieldView : MonoBehaviour
  {
    public SpriteRenderer mainRenderer;
    public SpriteRenderer leftRenderer;
    public SpriteRenderer rightRenderer;

    public ParticleSystem inParticles;
    public ParticleSystem breakParticlesMain;
    public ParticleSystem breakParticlesLeft;
    public ParticleSystem breakParticlesRight;
    public ParticleSystem collapseParticles;

    public GameObject leftGroup;

    public Sprite shieldSprite;
    public Sprite breakSprite;

    public AK.Wwise.Event inSfx;
    public AK.Wwise.Event breakSfx;
    public AK.Wwise.Event anchorizeSfx;

    public SortingGroup sortingGroup;

    public Sprite oneTimeSprite;
    public Sprite oneTimeBreakSprite;
    /// <summary>
    /// Set by OneTime and InSingle, cleared by In. It picks the sprites in Preview, UnpreviewBreak,
    /// Break and SetDefaultState.
    /// </summary>
    public bool oneTime;

    /// <summary>
    /// Holds the left sprite's parent from InitScaleUp until FinishScaleUp, which sets it back to
    /// null.
    /// </summary>
    private Transform leftParent;
    private int leftLayer;

    public ShieldState State { get; private set; }

    /// <summary>
    /// Both tints are opaque, so tweening between them leaves alpha at 1. SetDefaultState instead
    /// uses Color.clear, so the first glow tween after a reset also fades in from alpha 0.
    /// </summary>
    private static readonly Color glow = Color.white;
    private static readonly Color noGlow = Color.black;

    /// <summary>
    /// Shows the single-piece shield at once with no tween and no sound, and hides the left group.
    /// </summary>
    public void OneTime()
    {
      oneTime = true;
      State = ShieldState.In;

      mainRenderer.gameObject.SetActive(true);
      mainRenderer.color = noGlow;
      mainRenderer.sprite = oneTimeSprite;
      leftGroup.SetActive(false);
    }

    /// <summary>
    /// DOFade changes only alpha. The pulse runs 0.5, then 0.3, then 0.5 again, over 0.75 + 0.5 +
    /// 0.75 = 2 seconds.
    /// </summary>
    public Sequence Preview()
    {
      State = ShieldState.Preview;
      this.DOKill();

      mainRenderer.gameObject.SetActive(true);
      mainRenderer.sprite = oneTime ? oneTimeSprite : shieldSprite;

      return DOTween.Sequence().SetTarget(this)
        .Append(mainRenderer.DOFade(0.5f, 0.75f))
        .Append(mainRenderer.DOFade(0.3f, 0.5f))
        .Append(mainRenderer.DOFade(0.5f, 0.75f));
    }

    public Sequence InSingle()
    {
      oneTime = true;
      mainRenderer.sprite = oneTimeSprite;

      State = ShieldState.In;
      this.DOKill();

      // SetDefaultState runs in OnStart rather than now, so the reset happens when the sequence
      // actually starts playing. The glow then runs 0 to 0.4, holds until 0.8 and dims by 1.0.
      return DOTween.Sequence().SetTarget(this)
        .OnStart(() =>
        {
          SetDefaultState();
          mainRenderer.gameObject.SetActive(true);
          leftRenderer.gameObject.SetActive(false);
          rightRenderer.gameObject.SetActive(false);
          inParticles.gameObject.SetActive(true);
          inSfx.Post(gameObject);
        })
        .Append(mainRenderer.DOColor(glow, 0.4f))
        .AppendInterval(0.4f)
        .Append(mainRenderer.DOColor(noGlow, 0.2f));
    }

    public Sequence In()
    {
      oneTime = false;

      State = ShieldState.In;
      this.DOKill();

      return DOTween.Sequence().SetTarget(this)
        .OnStart(() =>
        {
          SetDefaultState();
          mainRenderer.gameObject.SetActive(true);
          leftRenderer.gameObject.SetActive(true);
          rightRenderer.gameObject.SetActive(true);
          inParticles.gameObject.SetActive(true);
          inSfx.Post(gameObject);
        })
        .Append(leftRenderer.DOColor(glow, 0.2f))
        .Insert(0.1f, rightRenderer.DOColor(glow, 0.2f))
        .Append(mainRenderer.DOColor(glow, 0.4f))
        .AppendInterval(0.4f)
        .Append(leftRenderer.DOColor(noGlow, 0.2f))
        .Join(rightRenderer.DOColor(noGlow, 0.2f))
        .Join(mainRenderer.DOColor(noGlow, 0.2f));
    }

    public Sequence Out()
    {
      State = ShieldState.Out;
      this.DOKill();

      return DOTween.Sequence().SetTarget(this)
        .Append(mainRenderer.DOFade(0f, 0.2f))
        .Join(leftRenderer.DOFade(0f, 0.2f))
        .Join(rightRenderer.DOFade(0f, 0.2f))
        .AppendCallback(SetDefaultState);
    }

    public Tweener UnpreviewBreak()
    {
      State = ShieldState.UnpreviewBreak;
      this.DOKill();
      mainRenderer.sprite = oneTime ? oneTimeSprite : shieldSprite;
      // Setting the target to this lets a later transition's DOKill stop the tween.
      return mainRenderer.DOFade(1f, 0.167f).SetTarget(this);
    }

    public Sequence Break()
    {
      State = ShieldState.Break;
      this.DOKill();
      collapseParticles.gameObject.SetActive(true);

      // Copies the flag so the callback uses the value from the moment Break was called, even if
      // oneTime changes before the callback fires.
      bool _oneTime = oneTime;
      mainRenderer.sprite = _oneTime ? oneTimeBreakSprite : breakSprite;
      breakSfx.Post(gameObject);

      return DOTween.Sequence().SetTarget(this)
        .Append(transform.DOShakePosition(0.4f, 0.15f, 33, 90f, fadeOut: true))
        .AppendInterval(0.45f)
        .Join(rightRenderer.DOColor(glow, 0.3f))
        .Join(mainRenderer.DOColor(glow, 0.3f))
        .Join(leftRenderer.DOColor(glow, 0.3f))
        .AppendInterval(0.4f)
        .AppendCallback(() =>
        {
          breakParticlesMain.gameObject.SetActive(true);
          if (!_oneTime)
          {
            breakParticlesRight.gameObject.SetActive(true);
            breakParticlesLeft.gameObject.SetActive(true);
          }
        })
        .Append(rightRenderer.DOFade(0f, 0.33f))
        .Join(mainRenderer.DOFade(0f, 0.33f))
        .Join(leftRenderer.DOFade(0f, 0.33f));
    }

    public Sequence Anchorize()
    {
      State = ShieldState.Anchorize;
      this.DOKill();
      anchorizeSfx.Post(gameObject);

      return DOTween.Sequence().SetTarget(this)
        .AppendInterval(0.167f)
        .Append(leftRenderer.DOColor(glow, 0.3f))
        .AppendInterval(0.267f)
        .Append(DOTween.Sequence()
          .Append(leftRenderer.DOFade(0f, 0.4167f))
          .InsertCallback(0.083f, () =>
          {
            breakParticlesLeft.gameObject.SetActive(true);
          })
          .AppendInterval(0.6f))
        .AppendCallback(() =>
        {
          leftGroup.SetActive(false);
        });
    }

    public void SetDefaultState()
    {
      mainRenderer.sprite = oneTime ? oneTimeSprite : shieldSprite;
      mainRenderer.gameObject.SetActive(false);
      mainRenderer.color = Color.clear;
      leftRenderer.gameObject.SetActive(false);
      leftRenderer.color = Color.clear;
      rightRenderer.gameObject.SetActive(false);
      rightRenderer.color = Color.clear;
      inParticles.gameObject.SetActive(false);
      breakParticlesMain.gameObject.SetActive(false);
      breakParticlesLeft.gameObject.SetActive(false);
      breakParticlesRight.gameObject.SetActive(false);
      collapseParticles.gameObject.SetActive(false);
      // Turns the left group back on, since OneTime and Anchorize hide it.
      leftGroup.SetActive(true);
    }

    /// <summary>
    /// Must be followed by FinishScaleUp before it is called again, because each call overwrites
    /// the saved parent and layer. Passing true keeps the world position when the parent changes.
    /// </summary>
    public void InitScaleUp(Transform parent)
    {
      leftParent = leftRenderer.transform.parent;
      leftRenderer.transform.SetParent(parent, true);
      leftLayer = leftRenderer.sortingLayerID;
      leftRenderer.sortingLayerName = "Really Overlay";
    }

    public void FinishScaleUp()
    {
      leftRenderer.transform.SetParent(leftParent, true);
      leftParent = null;
      leftRenderer.sortingLayerID = leftLayer;
    }

    void OnDestroy()
    {
      // Passing false kills this component's tweens without completing them, so no callbacks run.
      DOTween.Kill(this, false);
    }
  }
}

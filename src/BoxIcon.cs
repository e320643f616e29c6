/*
 * Plays tween effects on one icon sprite: a looping pulse that punches its scale, tints
 * "_LerpColor" on a per-icon copy of pulseMaterial and grows and fades a ring sprite, lastVfx; a
 * one-shot brighten; and Stop, which restores defaultMaterial. The pulse sequence targets the
 * component, so DOKill in DOBrighten, Stop and OnDisable ends it. IsPulsing reads lastVfx's active
 * flag, which DOPulse sets and DOBrighten and Stop clear.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace Mivitec
{
    public class BoxIcon : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;

        public Material pulseMaterial;

        public Material defaultMaterial;

        public Color pulseColor;

        public SpriteRenderer lastVfx;

        /// <summary>
        /// Made lazily from pulseMaterial and reused across calls, so tinting leaves pulseMaterial
        /// itself untouched.
        /// </summary>
        private Material mat;

        public bool IsPulsing => lastVfx.gameObject.activeSelf;

        public Sequence DOPulse(bool delay)
        {
            lastVfx.gameObject.SetActive(true);
            lastVfx.SetAlpha(0);

            if (mat == null)
                mat = Instantiate(pulseMaterial);

            spriteRenderer.sharedMaterial = mat;
            mat.SetColor("_LerpColor", pulseColor.SetAlpha(0));

            // Both variants loop every 1.583 s. With delay: a 0.5 s wait, scale up 0.5–0.75, hold
            // to 1.0, settle to 1.583, and the ring flashes at 0.792 and grows 0.8–1.217. Without
            // delay the same starts at 0 and a 0.5 s wait is appended, so two icons started with
            // opposite flags pulse half a second apart.
            var sequence = DOTween.Sequence().SetLoops(-1).SetTarget(this);
            float initialOffset = 0;
            if (delay)
            {
                sequence.AppendInterval(initialOffset + 0.5f);
                initialOffset += 0.5f;
            }

            sequence
                .Append(
                    spriteRenderer.transform.DOScale(1.15f, 0.25f).SetEase(Ease.OutExpo)
                )
                .Join(
                    mat.DOColor(pulseColor, "_LerpColor", 0.25f).SetEase(Ease.OutExpo)
                )
                .Append(
                    spriteRenderer.transform.DOScale(1.127f, 0.25f)
                )
                .Append(
                    spriteRenderer.transform.DOScale(1f, 0.583f).SetEase(Ease.InExpo)
                )
                .Join(
                    mat.DOColor(ColorHelpers.white0, "_LerpColor", 0.583f).SetEase(Ease.InExpo)
                )
                .Insert(initialOffset + 0.292f,
                    lastVfx.DOFade(0.5f, 0.001f)
                )
                .Insert(initialOffset + 0.3f,
                    lastVfx.transform.DOScale(1.33f, 0.417f).SetEase(Ease.Linear)
                )
                .Join(
                    lastVfx.DOFade(0, 0.417f).SetEase(Ease.Linear)
                );

            if (!delay)
            {
                sequence.AppendInterval(0.5f);
            }

            return sequence;
        }

        public Tweener DOBrighten(float duration)
        {
            // A pulsing icon already owns its copied material, so the tween continues from it;
            // otherwise the icon's copy, made here if it has none yet, starts from transparent.
            var currentMaterial = spriteRenderer.sharedMaterial;
            if (IsPulsing)
            {
                // Killing leaves the material at whatever tint the pulse reached, and the brighten
                // continues from there; scale and ring are reset by hand because killing does not
                // rewind them.
                this.DOKill();
                spriteRenderer.transform.localScale = Vector3.one;
                lastVfx.gameObject.SetActive(false);
            }
            else
            {
                if (mat == null)
                    mat = Instantiate(pulseMaterial);
                currentMaterial = mat;
                spriteRenderer.sharedMaterial = currentMaterial;
                currentMaterial.SetColor("_LerpColor", ColorHelpers.white0);
            }

            // Callers chain easing on the returned tweener, as AnimateBox does.
            return currentMaterial.DOColor(Color.white.SetAlpha(0.33f), "_LerpColor", duration);
        }

        public void Stop()
        {
            this.DOKill();
            spriteRenderer.sharedMaterial = defaultMaterial;
            lastVfx.gameObject.SetActive(false);
            // Started after DOKill and aimed at the transform, so this call does not cancel it.
            spriteRenderer.transform.DOScale(1, 0.167f);
        }

        private void OnDisable()
        {
            // lastVfx stays active here, so IsPulsing still reports true after the loop is killed.
            this.DOKill();
        }
    }
}

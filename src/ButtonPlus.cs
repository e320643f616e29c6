using System;
using DG.Tweening;
using UniRx.Async;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Mivitec
{
    /// <summary>
    /// A Button that fades through its alpha group, squashes animationTarget when clicked and
    /// reports highlight, press and enabled state changes.
    /// </summary>
    public class ButtonPlus : Button
    {
        public AlphaGroup alphaGroup;
        public Transform animationTarget;
        public float clickScale = 0.9f;
        public float clickDuration = 0.15f;

        public event Action<ButtonPlus, bool> onHighlight;
        public event Action<PointerEventData> onPress;
        /// <summary>
        /// Raised with the new value whenever the button turns interactable or not.
        /// </summary>
        public event Action<bool> onEnableState;

        Tween clickTween;
        bool highlighted;
        bool? enabledState;

        protected override void Awake()
        {
            base.Awake();
            // Added first, so the click animation exists before anything awaiting the click resumes.
            onClick.AddListener(OnClicked);
        }

        void OnClicked()
        {
            Sound.Play_UI_button_click(gameObject);
            // Must not throw: an exception here would stop the click reaching later listeners.
            if (animationTarget == null) return;
            clickTween?.Complete();
            var scale = animationTarget.localScale;
            clickTween = DOTween.Sequence()
                .Append(animationTarget.DOScale(scale * clickScale, clickDuration / 3))
                .Append(animationTarget.DOScale(scale, clickDuration * 2 / 3))
                .SetTarget(animationTarget);
        }

        public UniTask WaitForClickAnimationAsync() => clickTween.Async();

        public Tweener FadeIn(float duration = 0.2f) => alphaGroup.DOFade(1, duration);

        public Tweener FadeOut(float duration = 0.2f) => alphaGroup.DOFade(0, duration);

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (IsInteractable()) onPress?.Invoke(eventData);
        }

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            base.DoStateTransition(state, instant);
            bool isEnabled = state != SelectionState.Disabled;
            if (enabledState != isEnabled)
            {
                enabledState = isEnabled;
                onEnableState?.Invoke(isEnabled);
            }
            bool isHighlighted = state == SelectionState.Highlighted || state == SelectionState.Pressed;
            if (highlighted != isHighlighted)
            {
                highlighted = isHighlighted;
                if (isHighlighted) Sound.Play_UI_button_hover(gameObject);
                onHighlight?.Invoke(this, isHighlighted);
            }
        }
    }
}

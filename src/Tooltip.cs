/*
 * Provides one shared tooltip driven through static methods. Init must run before any of them,
 * because each one dereferences instance. Show sets the text, sizes the background to it and fades
 * in, unless Settings.Tooltips is off and force is false, in which case it fades to 0.
 * Hide(source) only acts for the object that last called Show. While shown, LateUpdate follows the
 * mouse each frame, mirroring near the right edge and clamping to the view.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Mivitec {
    public class Tooltip : MonoBehaviour {
        static Tooltip instance;
        public SpriteRenderer sprite;
        public TextMeshPro text;
        public Camera cam;
        public SpriteAlphaGroup alphaGroup;
        public float fadeInDelay = 0.4f;
        public float fadeInDuration = 0.1f;
        public float fadeOutDuration = 0.1f;

        public string Text {
            get => text.text;
            set => text.text = value;
        }
        
        public void Init() {
            instance = this;
        }

        object source;
        public static void Show(string text, object source, float overrideDelay, bool force = false) {
            if (!instance.enabled) {
                return;
            }
            
            instance.source = source;
            var alreadyShowing = instance.alphaGroup.DOKill();

            instance.text.text = text;
            var size = instance.text.GetPreferredValues();
            // The background keeps its width and is one unit taller than the text's preferred
            // height.
            instance.sprite.size = new Vector2(instance.sprite.size.x, size.y + 1);

            bool fadeIn = Settings.Tooltips || force;
            int alpha = fadeIn ? 1 : 0;
            var duration = fadeIn? instance.fadeInDuration : instance.fadeOutDuration;

            var tween = instance.alphaGroup.DOFade(alpha, duration);
            // We don't want a delay if the tooltip was previously showing
            var delay = overrideDelay >= 0? overrideDelay : instance.fadeInDelay;
            if (alreadyShowing == 0 && delay > float.Epsilon) {
                tween.SetDelay(delay);
            }

            instance.updatePosition = true;
        }
        
        public static void Hide(object source) {
            if (!instance.enabled) {
                return;
            }
            // Matching the source stops one trigger's pointer exit from hiding a tooltip that
            // another trigger has since shown.
            if (source == instance.source) {
                Hide();
                instance.source = null;
            }
        }

        public static void Hide() {
            if (!instance.enabled) {
                return;
            }

            instance.updatePosition = false;
            instance.alphaGroup.DOKill();
            instance.alphaGroup.DOFade(0, instance.fadeOutDuration);
        }

        public static void Enable() {
            instance.enabled = true;
        }
        
        public static void Disable() {
            instance.enabled = false;
        }

        bool updatePosition;
        void LateUpdate() {
            if (!updatePosition || InputHelpers.ShouldIgnoreInput()) {
                return;
            }

            // Half-extents come from orthographicSize and aspect, and clamping uses them around
            // world x and y zero.
            float camSize = cam.orthographicSize;
            float camWidth = camSize * cam.aspect;
            var pos = cam.ScreenToWorldPoint(Input.mousePosition).SetZ(0);
            // When the pointer is within one background width of the right edge, the sprite and
            // the text both get x scale −1.
            if (pos.x > camWidth - sprite.bounds.size.x) {
                sprite.transform.localScale = text.transform.localScale = new Vector3(-1, 1, 1);
            }
            else {
                sprite.transform.localScale = text.transform.localScale = Vector3.one;
            }
            pos.x = Mathf.Clamp(pos.x, -camWidth, camWidth);
            // The lower bound is raised by the background height, which keeps the whole box above
            // the bottom edge.
            pos.y = Mathf.Clamp(pos.y, -camSize + sprite.size.y, camSize);
            sprite.transform.position = pos;
        }
    }
}

/*
 * Opens and closes the menu and shows its state. The sprite swaps between open and close icons,
 * the tooltip is hidden while the menu is open, and the material's desaturation tweens whenever
 * the button's enabled state changes. Init must run before use because it sets the static
 * instance, the material and the enable-state handler.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;

namespace Mivitec
{
    public class MenuButton : MonoBehaviour
    {
        public MenuController menu;
        public SpriteRenderer spriteRenderer;
        public Sprite openSprite;
        public Sprite closeSprite;
        public TooltipTrigger tooltip;
        public bool IsMenuShowing => menu.gameObject.activeInHierarchy;
        public float desaturationValue = 0.85f;
        public ButtonPlus button;
        public static MenuButton Instance { get; private set; }
        Material mat;

        public static void Init(MenuButton instance)
        {
            Instance = instance;
            // Reading .material gives this renderer its own material instance, so desaturation
            // tweens do not change other sprites.
            instance.mat = instance.spriteRenderer.material;
            instance.button.onEnableState += instance.OnEnableState;
        }

        public void Toggle(bool instant = false)
        {
            // The new state is the opposite of whether the menu object is currently active in the
            // hierarchy.
            var isOpen = !IsMenuShowing;
            menu.Toggle(isOpen, instant);
            if (isOpen) spriteRenderer.sprite = closeSprite;
            else
            {
                spriteRenderer.sprite = openSprite;
                if (Bootstrap.Instance.inTitle) gameObject.SetActive(false); // otherwise desaturate
            }
            tooltip.Hide();
            tooltip.SetActive(!isOpen);
        }

        public void ToggleUnity()
        {
            Toggle(false);
        }

        public void OnEnableState(bool enabled)
        {
            // Stops any running tween on the material without completing it, then fades to 0 when
            // enabled, or to desaturationValue when disabled, over 0.2 s.
            mat.DOKill(false);
            mat.DOFloat(enabled ? 0 : desaturationValue, "_Desaturation", 0.2f);
        }
    }
}

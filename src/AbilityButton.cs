using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// A button showing an effect's icon over its button sprite.
    /// </summary>
    public class AbilityButton : MonoBehaviour
    {
        public ButtonPlus button;
        public SpriteRenderer icon;
        public SpriteRenderer buttonSprite;

        public void SetActive(bool active) => gameObject.SetActive(active);
    }
}

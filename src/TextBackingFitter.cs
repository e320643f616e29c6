using TMPro;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// Sets a text and widens its sliced backing sprite to the text's width plus padding on each
    /// side.
    /// </summary>
    public class TextBackingFitter : MonoBehaviour
    {
        public TextMeshPro text;
        public SpriteRenderer backing;
        public float padding = 0.25f;

        public void SetAndFit(string value)
        {
            text.text = value;
            text.ForceMeshUpdate();
            backing.size = new Vector2(text.GetPreferredValues().x + padding * 2, backing.size.y);
        }
    }
}

/*
 * Scales the object so its SpriteMask sprite's bounds fill the RectTransform rect; for example, a
 * 200-wide rect over a 2-unit-wide sprite gives an x scale of 100.
 */
using UnityEngine;

namespace Mivitec
{
[RequireComponent(typeof(RectTransform))]
public class SpriteMaskRectTransformScaler : MonoBehaviour
{
    void Scale()
    {
        var rt = GetComponent<RectTransform>();
        var spriteMask = GetComponent<SpriteMask>();
        var sprite = spriteMask.sprite;
        rt.localScale = new Vector3(
            rt.rect.size.x / sprite.bounds.size.x,
            rt.rect.size.y / sprite.bounds.size.y,
            1);
    }
}

}

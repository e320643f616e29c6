using System.Collections.Generic;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// Shows one sprite per connector of a card side, spaced evenly on a circle.
    /// </summary>
    public class SymbolGroup : MonoBehaviour
    {
        [Tooltip("One sprite per connector, in ConnectorType bit order")]
        public Sprite[] sprites = new Sprite[6];
        public SpriteRenderer symbolPrefab;
        public float radius = 0.35f;
        [Tooltip("Angle in degrees of the first symbol, counter-clockwise from the right")]
        public float startAngle = 90f;
        /// <summary>
        /// The renderers in use, in connector order; spare ones are kept inactive for reuse.
        /// </summary>
        public List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
        List<SpriteRenderer> spare = new List<SpriteRenderer>();

        /// <summary>
        /// Single flags only: a combined flag rounds to a wrong slot, as in MasterSymbolData.Get.
        /// </summary>
        public Sprite GetConnectorSprite(ConnectorType single) => sprites[Mathf.RoundToInt(Mathf.Log((int)single, 2))];

        /// <summary>
        /// A single symbol sits at the centre.
        /// </summary>
        public void SetSymbols(ConnectorType symbols)
        {
            spare.AddRange(spriteRenderers);
            spriteRenderers.Clear();
            for (int bit = 1; bit <= (int)ConnectorType.Dog; bit <<= 1)
            {
                if (((int)symbols & bit) == 0) continue;
                SpriteRenderer r;
                if (spare.Count > 0)
                {
                    r = spare[0];
                    spare.RemoveAt(0);
                }
                else r = Instantiate(symbolPrefab, transform, false);
                r.gameObject.SetActive(true);
                r.sprite = GetConnectorSprite((ConnectorType)bit);
                spriteRenderers.Add(r);
            }
            foreach (var r in spare) r.gameObject.SetActive(false);

            int count = spriteRenderers.Count;
            for (int i = 0; i < count; i++)
            {
                float angle = (startAngle - i * 360f / count) * Mathf.Deg2Rad;
                float d = count == 1 ? 0 : radius;
                spriteRenderers[i].transform.localPosition = new Vector3(Mathf.Cos(angle) * d, Mathf.Sin(angle) * d, 0);
            }
        }
    }
}

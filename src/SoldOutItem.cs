/*
 * Holds the scene references for a sold-out item's sprite, bubble, highlight and sorting groups.
 */
using UnityEngine;
using UnityEngine.Rendering;
using TMPro;

namespace Mivitec
{
  public class SoldOutItem : MonoBehaviour
  {
    public SpriteRenderer spriteRenderer;
    public BoundingBoxFitter fitter;
    public SpriteRenderer bubble;
    public OutlineAnimation highlight;
    public SortingGroup mainGroup;
    public SortingGroup overlayGroup;
  }
}

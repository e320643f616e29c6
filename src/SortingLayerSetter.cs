/*
 * Applies the sortingLayerName layer to renderers, TextMeshPro objects, SortingGroups and Canvases
 * below this object, inactive ones included. SetAll changes only the layer. SetRecursivelyOrdered
 * also gives each object a rising sortingOrder, visiting the hierarchy depth-first from
 * startIndex.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using TMPro;

namespace Mivitec
{
  public class SortingLayerSetter : MonoBehaviour
  {
    private static IEnumerable<string> GetSortingLayers()
    {
      return SortingLayer.layers.Select((layer) => layer.name);
    }

    public string sortingLayerName = "Default";

    private void SetAll()
    {
      var id = SortingLayer.NameToID(sortingLayerName);

      foreach (var t in GetComponentsInChildren<SpriteRenderer>(true))
        t.sortingLayerName = sortingLayerName;

      foreach (var t in GetComponentsInChildren<TextMeshPro>(true))
        t.sortingLayerID = id;

      foreach (var t in GetComponentsInChildren<SortingGroup>(true))
        t.sortingLayerName = sortingLayerName;

      foreach (var t in GetComponentsInChildren<Canvas>(true))
        t.sortingLayerName = sortingLayerName;
    }

    public int startIndex;

    /// <summary>
    /// Returns true if any of Renderer, TextMeshPro, SortingGroup or Canvas was set. A
    /// MeshRendererSortingOrder component is updated but does not count as a change.
    /// </summary>
    private bool SetObject(Transform t, int index)
    {
      bool changed = false;

      var id = SortingLayer.NameToID(sortingLayerName);

      var r = t.GetComponent<Renderer>();
      if (r != null)
      {
        r.sortingLayerID = id;
        r.sortingOrder = index;
        changed = true;
      }

      var m = t.GetComponent<MeshRendererSortingOrder>();
      if (m != null)
      {
        m.sortingLayer = sortingLayerName;
        m.orderInLayer = index;
        m.Set();
      }

      var tmp = t.GetComponent<TextMeshPro>();
      if (tmp != null)
      {
        tmp.sortingLayerID = id;
        tmp.sortingOrder = index;
        changed = true;
      }

      var sg = t.GetComponent<SortingGroup>();
      if (sg != null)
      {
        sg.sortingLayerID = id;
        sg.sortingOrder = index;
        changed = true;
      }

      var canvas = t.GetComponent<Canvas>();
      if (canvas != null)
      {
        canvas.sortingLayerID = id;
        canvas.sortingOrder = index;
        changed = true;
      }

      return changed;
    }

    private void SetRecursivelyOrdered()
    {
      var children = GetComponentsInChildren<SortingGroup>(true);

      // Lists every SortingGroup found, inactive ones included, before ordering goes on.
      if (children.Length > 0)
        Debug.LogWarning("Sorting groups on " + string.Join(", ", children.Select((sg) => sg.name)));

      SetRecursively(transform, startIndex);
    }

    /// <summary>
    /// The index goes up at most once per transform, and objects with nothing to sort don't use
    /// one. For example, with startIndex 5, a root renderer gets 5, a bare child is skipped, its
    /// child renderer gets 6, and the next sibling gets 7.
    /// </summary>
    private int SetRecursively(Transform t, int index)
    {
      if (SetObject(t, index))
        index++;

      for (int i = 0; i < t.childCount; i++)
        index = SetRecursively(t.GetChild(i), index);

      return index;
    }
  }
}

/*
 * Applies the inspector's sorting layer name and order to this object's MeshRenderer when it
 * starts, also in edit mode, and again whenever Set is called.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(MeshRenderer))]
public class MeshRendererSortingOrder : MonoBehaviour
{
    public MeshRenderer meshRenderer;

    public string sortingLayer;

    public int orderInLayer;


    void Awake()
    {
        // This replaces any renderer assigned in the inspector, and Set depends on it having run
        // first.
        this.meshRenderer = GetComponent<MeshRenderer>();
    }


    void Start()
    {
        this.Set();
    }


    public void Set()
    {
        this.meshRenderer.sortingLayerName = this.sortingLayer;
        this.meshRenderer.sortingOrder = this.orderInLayer;
    }
}

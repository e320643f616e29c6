/*
 * Drives a dissolve effect over a group of sprite and mesh renderers. Init swaps the assigned
 * materials for per-instance copies, the Set methods gather renderers, fit a world rectangle
 * around them and push the texture, transform and rectangle into every material, and Reveal or
 * Dissolve tween the shared _T value. Init must run before SetRendererMaterials for the renderers
 * to receive the copies. SetRectFromRenderers must run before SetMaterialDissolveRects for the
 * rectangle to cover them.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

namespace Mivitec
{
    public class WorldSpaceDissolver : MonoBehaviour
    {
        /// <summary>
        /// TextMat reads index 1, so the one-element default must be enlarged before text renderers
        /// are used.
        /// </summary>
        [Tooltip("0 = Sprites, 1 = Text")]
        public Material[] mats = new Material[1];

        public List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
        public List<MeshRenderer> textRenderers = new List<MeshRenderer>();

        List<Renderer> allRenderers = new List<Renderer>();

        /// <summary>
        /// As min and max, this default runs from (-19.2, -10.8) to (19.2, 10.8) around the origin.
        /// </summary>
        public Bounds bounds = new Bounds(Vector3.zero, new Vector3(38.4f, 21.6f, 0));   //default to the camera bounds
        public Texture2D texture;
        bool initialized = false;

        public Material SpriteMat {
            get { return mats[0]; }
            set { mats[0] = value; }
        }

        public Material TextMat {
            get { return mats[1]; }
            set { mats[1] = value; }
        }

        /// <summary>
        /// The getter reads only the sprite material while the setter writes every entry, so the
        /// two agree only when every material's _T is changed through this setter.
        /// </summary>
        public float T {
            get {
                if(mats.Length == 0) return 0f;

                return SpriteMat.GetFloat("_T");
            }
            set {
                foreach(var mat in mats) mat.SetFloat("_T", value);
            }
        }

        public void Init()
        {
            if(initialized) return;
            //first, make instances of all of the materials
            for(int i = 0; i < mats.Length; i++)
            {
                // The copies keep _T changes off the shared asset. Null slots are skipped here,
                // but the other methods expect every slot to be filled.
                if(mats[i] != null)
                    mats[i] = Instantiate(mats[i]);
            }
            initialized = true;
        }

        public void SetMaterialDissolveTextures()
        {
            foreach(var mat in mats)
                mat.SetTexture("_DissolveTex", texture);
        }

        public void SetMaterialDissolveTransforms(Vector3 scale, float rotation = 0f)
        {
            var rotQ = Quaternion.AngleAxis(rotation, Vector3.forward);
            foreach(var mat in mats)
                mat.SetMatrix("_DissolveTransform", Matrix4x4.TRS(Vector3.zero, rotQ, scale));
        }

        public void SetMaterialDissolveRects()
        {
            foreach(var mat in mats)
            {
                mat.SetVector("_WorldSpaceDissolveRect", new Vector4(bounds.min.x, bounds.min.y, bounds.max.x, bounds.max.y));
            }
        }

        public void SetRenderersFromChildren(Transform parent, bool includeInactive = false)
        {
            spriteRenderers.Clear();
            parent.GetComponentsInChildren(includeInactive, spriteRenderers);
            textRenderers.Clear();
            parent.GetComponentsInChildren(includeInactive, textRenderers);
        }

        public void SetRectFromRenderers()
        {
            allRenderers.Clear();
            allRenderers.AddRange(spriteRenderers);
            allRenderers.AddRange(textRenderers);

            if(allRenderers.Count == 0) {
                return;
            }

            // Starting from a zero-size box at the first renderer's position and growing it by
            // each renderer's bounds gives the smallest box around all of them. With no renderers,
            // the earlier return leaves the previous bounds in place.
            bounds = new Bounds(allRenderers[0].transform.position, Vector3.zero);
            foreach(var r in allRenderers) {
                bounds.Encapsulate(r.bounds);
            }
        }

        public void SetRendererMaterials()
        {
            foreach(var sr in spriteRenderers)
                sr.sharedMaterial = SpriteMat;

            foreach(var tr in textRenderers)
                tr.sharedMaterial = TextMat;
        }

        public Tweener Reveal(float duration)
        {
            // SetTarget(this) ties the tween to this component, so DOTween.Kill(this) can stop it.
            // Reveal runs _T to 1 and Dissolve runs it to 0.
            return DOTween.To( () => T, f => T = f, 1.0f, duration).SetTarget(this);
        }

        public Tweener Dissolve(float duration)
        {
            return DOTween.To( () => T, f => T = f, 0.0f, duration).SetTarget(this);
        }

    #region Debug
        void OnDrawGizmosSelected()
        {
            var oldColor = Gizmos.color;
            Gizmos.color = Color.red;
            // Rect keeps only x and y, so the box is drawn at the bounds centre on z = 0 with zero
            // depth.
            var rect = new Rect(bounds.center, bounds.size);
            Gizmos.DrawWireCube(rect.position, rect.size);
            Gizmos.color = oldColor;
        }
    #endregion
    }
}

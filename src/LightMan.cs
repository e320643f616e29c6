/*
 * Publishes up to three symbol lights to shaders as global values. Each frame, every registered
 * light writes its rectangle and alpha into the slot given by its ID. Remove, Reset and OnDisable
 * zero the slots and push them at once, so shaders stop seeing lights that are gone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mivitec
{
    [ExecuteInEditMode]
    public class LightMan : MonoBehaviour
    {
        public List<SymbolLight> lights = new List<SymbolLight>();

        /// <summary>
        /// Static, so all LightMan instances share the same three slots, and a light ID must be 0,
        /// 1 or 2.
        /// </summary>
        private static Vector4[] positions = new Vector4[3];
        private static Vector4 alphas = Vector4.zero;

        private const string kPositionId = "_SymbolLightPos";
        private const string kAlphaId = "_SymbolLightAlpha";
        
        private void Update()
        {
            Vector2 off;

            for (int i = 0; i < lights.Count; i++)
            {
                var light = lights[i];
                var id = light.ID;
                var pos = light.transform.position;
                off = light.size / 2;
                
                // Stored as min x, min y, max x, max y; a 2 by 1 light at (5,5) gives (4, 4.5, 6,
                // 5.5).
                positions[id] = new Vector4(pos.x - off.x, pos.y - off.y,
                    pos.x + off.x, pos.y + off.y);
                
                alphas[id] = light.alpha;
            }

            Shader.SetGlobalVectorArray(kPositionId, positions);
            Shader.SetGlobalVector(kAlphaId, alphas);
        }

        public void Remove(SymbolLight light)
        {
            lights.Remove(light);
            var i = light.ID;
            positions[i] = Vector4.zero;
            alphas[i] = 0;
            Shader.SetGlobalVectorArray(kPositionId, positions);
            Shader.SetGlobalVector(kAlphaId, alphas);
        }

        public static void Reset()
        {
            for (int i = 0; i < 3; i++)
            {
                positions[i] = Vector4.zero;
                alphas[i] = 0f;
            }

            Shader.SetGlobalVectorArray(kPositionId, positions);
            Shader.SetGlobalVector(kAlphaId, alphas);
        }
        
        private void OnDisable()
        {
            Reset();
        }
    }
}

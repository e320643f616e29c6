using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// A rectangular light of size world units centred on this transform, drawn by LightMan in
    /// its channel's slot.
    /// </summary>
    public class SymbolLight : MonoBehaviour
    {
        public LightChannel channel;
        public Vector2 size = Vector2.one;
        public float alpha = 1f;
        LightMan lightMan;

        public int ID => (int)channel;

        public SymbolLight Init(LightMan lightMan)
        {
            this.lightMan = lightMan;
            lightMan.lights.Add(this);
            return this;
        }

        void OnDestroy()
        {
            if (lightMan != null) lightMan.Remove(this);
        }
    }
}

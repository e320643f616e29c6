/*
 * Singleton asset holding an array of asset references to illustration data.
 */
using UnityEngine;

namespace Mivitec
{
    public class MasterIllustrationData : ScriptableSingleton<MasterIllustrationData>
    {
        public AssetReferenceIllustrationData[] data;
    }
}

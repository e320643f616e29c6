using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// Keeps a field serialized but out of the inspector.
    /// </summary>
    public class HiddenAttribute : PropertyAttribute
    {
    }
}

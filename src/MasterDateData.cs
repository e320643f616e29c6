/*
 * Date list asset holding DateData entries, creatable from the Unity asset menu.
 */
using UnityEngine;

namespace Mivitec
{
    [CreateAssetMenu(menuName = "Project Thunder/Date Data")]
    public class MasterDateData : DataList<MasterDateData, DateData>
    {
    }
}

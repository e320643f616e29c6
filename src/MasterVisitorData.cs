/*
 * Asset listing visitors, each an id paired with a portrait sprite, creatable from the Unity asset
 * menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mivitec
{
    [System.Serializable]
    public class VisitorData
    {
        public string id;
        public Sprite portrait;
    }

    [CreateAssetMenu(fileName = "visitor_data", menuName = "Project Thunder/Visitor Data")]
    public class MasterVisitorData : ScriptableObject
    {
        public List<VisitorData> data;
    }
}

// The scene table's "Map" scene (see Scenes.cs).
using UnityEngine;

namespace Mivitec.Host
{
    public static partial class Scenes
    {
        static void Map() => Controller<MapController>("Map");
    }
}

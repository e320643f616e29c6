// The scene table's "Game" scene (see Scenes.cs).
using UnityEngine;

namespace Mivitec.Host
{
    public static partial class Scenes
    {
        static void Game() => Controller<LocationController>("Game");
    }
}

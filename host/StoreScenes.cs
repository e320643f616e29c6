// The scene table's "Store" and "Cycle End" scenes (see Scenes.cs).
using UnityEngine;

namespace Mivitec.Host
{
    public static partial class Scenes
    {
        static void Store() => Controller<StoreController>("Store");

        static void CycleEnd() => Controller<CycleEndController>("Cycle End");
    }
}

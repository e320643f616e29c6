// The scene table's "Store" and "Cycle End" scenes (see Scenes.cs).
using UnityEngine;

namespace Mivitec.Host
{
    public static partial class Scenes
    {
        static void Store()
        {
            var s = Root("Store").AddComponent<StoreController>();
            // Four shelf slots (Init drops slots 2-4 in the first cycles). Each is an item view with its
            // button, its sprite under the sprite parent (child 0, which the earthquake shakes) and its tooltip.
            for (int i = 1; i <= 4; i++) {
                var view = Add<QuestItemView>(s, "item" + i);
                view.gameObject.AddComponent<ButtonPlus>();
                Move(view.spriteRenderer, view.spriteParent);
                view.tooltipTrigger.name = "tooltip";
                s.items.Add(view);
            }
            // The sold-out prefab's fitter fits its own sprite.
            var soldOut = new GameObject("soldOutPrefab") { isPrefab = true }.AddComponent<SoldOutItem>();
            soldOut.fitter.spriteRenderer = soldOut.spriteRenderer;
            s.soldOutPrefabs.Add(soldOut);
            s.sellPopup.gameObject.SetActive(false);
            s.sellPopup.writer.text = s.sellPopup.text;
            s.sellPopup.continueButton.name = "next";
            s.scrim.gameObject.SetActive(false);
            s.gameObject.SetActive(true);
        }

        static void CycleEnd()
        {
            var c = Root("Cycle End").AddComponent<CycleEndController>();
            // A renderer per illustration layer; Init turns on those it uses.
            c.renderers = new[] { Add<SpriteRenderer>(c, "layer1", false), Add<SpriteRenderer>(c, "layer2", false) };
            c.gameObject.SetActive(true);
        }
    }
}

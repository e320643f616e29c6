/*
 * Tests views built with AddComponent on fresh GameObjects: grid layout, the card frame a card
 * picks, and wave motion driven frame by frame through EngineLoop. Each test destroys its object
 * at the end, and xUnit runs tests that share the "EngineLoop" collection one after another.
 */
using UnityEngine;
using Xunit;

namespace Mivitec.Tests
{
    /// <summary>Views built as AddComponent builds them: their references are blank placeholders.</summary>
    [Collection("EngineLoop")]
    public class ViewTests
    {
        /// <summary>
        /// Passing false creates the object inactive, so a test can set fields before the component
        /// becomes active, as the fatigue test does with its sprite.
        /// </summary>
        static T Make<T>(bool active = true) where T : Component
        {
            var g = new GameObject(typeof(T).Name);
            g.SetActive(active);
            return g.AddComponent<T>();
        }

        [Fact]
        public void ACentredGridCentresTheRowsItFillsAndItsShortLastRow()
        {
            var grid = Make<CardViewGrid>();
            grid.rowCount = 4;
            grid.minCardsForSecondRow = 1;
            grid.center = true;
            grid.spacing = new Vector2(2, 2);
            for (int i = 0; i < 5; i++)
                grid.Add(Make<CardView>(), null);

            // Five cards in four rows fill three rows of two, the last holding one card in the middle.
            grid.SetTargets();
            // With spacing 2, columns sit at x -1 and 1 and rows at y 2, 0 and -2, so the grid is
            // centred on the origin.
            Assert.Equal(new[] { new Vector3(-1, 2), new Vector3(1, 2), new Vector3(-1, 0), new Vector3(1, 0), new Vector3(0, -2) }, grid.targets);
            Object.DestroyImmediate(grid.gameObject);
        }

        [Fact]
        public void ACardViewShowsTheFatigueFrameOnlyForAFatigueCard()
        {
            var view = Make<CardView>(false);
            // This sprite stands for the normal frame that a non-fatigue card must show.
            var frame = view.mainRenderer.sprite = new Sprite();
            view.gameObject.SetActive(true);

            view.SetAll(new Card(-1, CardDef.Fatigue, PlayerType.PC));
            Assert.Same(view.data.fatigueSprite, view.mainRenderer.sprite);
            // A second, ordinary card checks that the fatigue frame does not stick once it has
            // been shown.
            view.SetAll(new Card(-1, new CardDef { input = ConnectorType.Circle, output = ConnectorType.Square }, PlayerType.PC));
            Assert.Same(frame, view.mainRenderer.sprite);
            Object.DestroyImmediate(view.gameObject);
        }

        [Fact]
        public void AWaveRisesFromWhereTheObjectStands()
        {
            EngineLoop.Install();
            var waver = Make<Waver>();
            waver.transform.localPosition = new Vector3(0, 2, 0);
            // Both ranges set to (1, 1) fix the wave size and duration at 1, so y must stay
            // between 2 and 3.
            waver.waveSizeRange = waver.waveDurationRange = Vector2.one;
            EngineLoop.RunFrame();
            for (int i = 0; i < 30; i++) {
                EngineLoop.RunFrame();
                Assert.InRange(waver.transform.localPosition.y, 2f, 3f);
            }
            Object.DestroyImmediate(waver.gameObject);
        }
    }
}

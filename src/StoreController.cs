/*
 * Builds the store scene from the save: the player's inventory is laid out on shuffled item slots,
 * items the story reports as sold get a sold-out overlay and a click-to-open sell popup, and low
 * reputation fills empty slots with filler sprites. Load picks the sound and transition, runs Init
 * and then reveals the scene; on cycle 4 outside an ending cycle it also shakes the camera and
 * drops alternate items. Init must run before Continue, which reads the save, the endingCycle
 * flag, noteY and the trimmed items list that Init sets. OnDestroy releases the portrait assets
 * that Init loaded.
 */
using UnityEngine;
using System.Threading;
using UniRx.Async;
using DG.Tweening;
using System.Collections.Generic;
using Ink.Runtime;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.AddressableAssets;
using System.Linq;

namespace Mivitec
{
    public class StoreController : SceneController<StoreController>
    {
        public EventSystem eventSystem;

        // Popup
        public SpriteRenderer scrim;
        public ButtonPlus continueButton;
        public List<QuestItemView> items;
        public List<SoldOutItem> soldOutPrefabs;
        public SellPopup sellPopup;
        public GameObject note;
        public SpriteRenderer background;
        public Sprite cataclysmBackground;
        public List<Sprite> filler;
        public MasterVisitorData visitorData;

        // Animation
        public Vector2 itemFlyVector = new Vector2(5, -20);
        public float itemFlyDuration = 1.2f;
        public AnimationCurve gravityCurve;
        public AK.Wwise.Event wooshEvent;
        
        /// <summary>
        /// Portrait asset references loaded for sold items; being a set, an NPC whose portraits are
        /// used by several items is stored and released once.
        /// </summary>
        private HashSet<AssetReferenceGameObject> unload = new HashSet<AssetReferenceGameObject>();
        private SaveManager save;
        private bool endingCycle;
        /// <summary>
        /// The note's original local y, saved before Init moves it to 14, so Continue can tween it
        /// back.
        /// </summary>
        private float noteY;
        /// <summary>
        /// Bark lines gathered from sold items; after layout, their unlock entries are removed from
        /// the story lists.
        /// </summary>
        private List<BarkLine> removeUnlocks = new List<BarkLine>(20);
        public bool shakeFade;
        public float shakeDuration = 3;
        public float shakeStrength = 0.5f;
        public int shakeVibrato = 25;
        public Ease shakeEase = Ease.Linear;
        public float fallSpeed = 50;
        public float fallY = -25;
        public Vector2 fallXRange = new Vector2(-10, 10);
        public Ease fallEase = Ease.InQuad;
        public Vector2 fallDelayRange = new Vector2(0, 1.25f);
        
        public async static UniTask Load(SaveManager save, bool endingCycle)
        {
            // An ending cycle only sets the sound cycle when it is cycle 1.
            if (!endingCycle || save.Cycle == 1)
                Sound.SetCycle(save.Cycle);

            if (!endingCycle && save.Cycle == 4)
            {
                Sound.SetLocationEarthquake();
                await SceneMan.LoadIn("Store", OverlayTransitionType.Splotch);
                await Instance.Init(save, endingCycle);
                Instance.scrim.enabled = false;
                Instance.scrim.gameObject.SetActive(true);
                // Amplitude is multiplied by the screen shake setting converted to an int.
                // Auto-kill is off so the tween can be awaited below and then killed explicitly.
                var tween = Camera.main.DOShakePosition(Instance.shakeDuration, Instance.shakeStrength * Utilities.Int(Settings.ScreenShake),
                    Instance.shakeVibrato, fadeOut: Instance.shakeFade).SetEase(Instance.shakeEase).SetAutoKill(false);
                for (int i = 0; i < Instance.items.Count; i++)
                {
                    var itemView = Instance.items[i];
                    // Items above world y 0 sort at 11 and the rest at 10, so upper items draw
                    // over lower ones while they fall.
                    itemView.spriteRenderer.sortingOrder = itemView.transform.position.y > 0 ? 11 : 10;
                    itemView.transform.GetChild(0).DOShakePosition(Instance.shakeDuration, Instance.shakeStrength, Instance.shakeVibrato, fadeOut: Instance.shakeFade);

                    // Only even-index slots fall. Each moves relative by a random x in fallXRange
                    // and by fallY at fallSpeed units per second, starting after 1 plus 0 to 1.25
                    // seconds. Slots were shuffled in Init, so which items fall follows that
                    // shuffle.
                    if (i % 2 == 0)
                    {
                        itemView.transform.DOLocalMove(
                            new Vector3(Random.Range(Instance.fallXRange.x, Instance.fallXRange.y), Instance.fallY, 0),
                            Instance.fallSpeed
                        ).SetRelative().SetSpeedBased().SetEase(Instance.fallEase).SetDelay(1 + Random.Range(Instance.fallDelayRange.x, Instance.fallDelayRange.y));
                    }
                }
                await SceneMan.RevealScene();
                // Waits only for the camera shake; falling items may still be moving when the
                // scrim is restored.
                await tween.Async();
                Instance.scrim.gameObject.SetActive(false);
                Instance.scrim.enabled = true;
                tween.Kill();
                Sound.SetLocationPostEarthquake();
            }
            else
            {
                Sound.SetLocationStore();
                await SceneMan.LoadIn("Store");
                await Instance.Init(save, endingCycle);
                await SceneMan.RevealScene();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var u in unload)
            {
                u.ReleaseAssetIfLoaded();
            }
        }

        public async UniTask Init(SaveManager save, bool endingCycle)
        {
            Timeline.Instance.HideImmediate();

            this.save = save;
            this.endingCycle = endingCycle;

            var r = save.Story.GetStoreReputation();
            // On cycle 5, reputation above Decent keeps the normal background even during the
            // cataclysm.
            bool coreTrust = save.Cycle == 5 && r > Reputation.Decent;
            if (save.IsCataclysm && !coreTrust)
                background.sprite = cataclysmBackground;
            List<string> inventory = save.GetInventory();

            foreach (var view in items)
                view.gameObject.SetActive(false);

            if (endingCycle)
                continueButton.alphaGroup.Alpha = 0;

            // Cycle 1, and cycle 2 outside an ending cycle, use fewer slots. Indices 3, 2, 1 are
            // removed from highest to lowest so each removal leaves the next index unshifted.
            if (save.Cycle == 1 || (!endingCycle && save.Cycle == 2))
            {
                items.RemoveAt(3);
                items.RemoveAt(2);
                items.RemoveAt(1);
            }

            // The note only appears on ending cycles up to cycle 1. It is parked at local y 14 and
            // flies back in during Continue.
            if (endingCycle && save.Cycle <= 1)
            {
                var localPos = note.transform.localPosition;
                noteY = localPos.y;
                localPos.y = 14;
                note.transform.localPosition = localPos;
            }
            else
            {
                note.SetActive(false);
            }


            // Seed is inventory count times the cycle on ending cycles, or times cycle minus 1
            // otherwise. For example, 3 items at the end of cycle 2 and 3 items at the start of
            // cycle 3 both seed 6, so the two views shuffle slots and filler the same way.
            Utilities.PushRandomState(inventory.Count * (endingCycle ? save.Cycle : save.Cycle - 1));
            items.ShuffleInPlace();
            filler.ShuffleInPlace();
            Utilities.PopRandomState();

            // Inventory beyond the number of slots is not shown.
            int count = Mathf.Min(inventory.Count, items.Count);

            removeUnlocks.Clear();

            for (int i = 0; i < count; i++)
            {
                var itemId = inventory[i];
                var view = items[i];
                QuestItem item = MasterItemData.Instance.Get(itemId);
                view.gameObject.SetActive(true);
                view.Init(item);
                view.Center();
                
                ButtonPlus button = view.GetComponent<ButtonPlus>();
                
                if (endingCycle)
                {
                    button.interactable = false;
                    // Items start offset by the negated fly vector, with x mirrored for odd
                    // indices. With (5, -20), even items start at (-5, 20) and odd items at (5,
                    // 20) from their slot; Continue's flight returns them.
                    Vector2 flyVector = -itemFlyVector;
                    flyVector.x *= i % 2 == 0 ? 1 : -1;
                    view.transform.Translate(flyVector, Space.World);
                }
                else
                {
                    List<BarkLine> text = new List<BarkLine>();
                    Sprite sprite = null;
                    SpriteRenderer bubble = null;
                    OutlineAnimation highlight = null;
                    // GetSoldItem fills the bark lines and the buyer details, and its result alone
                    // decides whether the item can be clicked.
                    button.interactable = save.Story.GetSoldItem(itemId, text, out NPCData npc, out ExpressionType expression, out string visitorId);
                    
                    if (button.interactable)
                    {
                        var root = view.spriteRenderer.transform.parent;
                        // The original item renderer is replaced by a random sold-out prefab. The
                        // prefab shows the same sprite, gets the same sorting order and is
                        // recentered with the given offsets.
                        var soldOut = Instantiate(soldOutPrefabs.RandomElement(), root, false);
                        var fitter = soldOut.fitter;
                        fitter.spriteRenderer.sprite = view.spriteRenderer.sprite;
                        fitter.Fit();
                        soldOut.mainGroup.sortingOrder = view.spriteRenderer.sortingOrder;
                        soldOut.overlayGroup.sortingOrder = view.spriteRenderer.sortingOrder;

                        Destroy(view.spriteRenderer.gameObject);
                        view.spriteRenderer = soldOut.spriteRenderer;
                        view.Center(new Vector2(0.42f, 0.4f), new Vector2(1, 0.75f));
                        soldOut.overlayGroup.transform.SetParent(view.spriteParent.transform, true);
                        
                        bubble = soldOut.bubble;
                        highlight = soldOut.highlight;

                        // Bubbles pop in staggered 0.1 s per slot, for example 0.8 s, 0.9 s and
                        // 1.0 s for the first three. The callback shares the highlight variable
                        // with the click handler, so a click before it fires leaves it null and no
                        // highlight is turned on.
                        bubble.transform.DOScale(0, 0.3f).From().SetDelay(0.8f + i * 0.1f).OnComplete(() =>
                        {
                            if (highlight != null && highlight.gameObject)
                                highlight.SetHighlighted(true);
                        });
                        
                        if (npc != null)
                        {
                            // The NPC's portrait prefab is loaded through Addressables and the
                            // sprite matching the expression is taken. Its reference is kept for
                            // release in OnDestroy.
                            var portraitsRef = save.story.GetPortraits(npc);
                            var go = await portraitsRef.LoadAssetIfUnloadedAsync();
                            sprite = go.GetComponent<NPCView>().GetSprite(expression);
                            unload.Add(portraitsRef);
                        }
                        else
                        {
                            // Visitors without NPC data take their portrait from the visitor table
                            // by id.
                            sprite = visitorData.data.Find(d => d.id == visitorId).portrait;
                        }
                    }
                        
                    removeUnlocks.AddRange(text);
                    button.onClick.AddListener(async () =>
                    {
                        scrim.gameObject.SetActive(true);
                        if (highlight != null)
                        {
                            bubble.transform.DOKill();
                            bubble.DOFade(0, 0.2f);
                            highlight.SetHighlighted(false);
                            highlight = null;
                        }

                        await scrim.DOFade(0.7f, 0.2f).Async();
                        await sellPopup.Show(sprite, text);
                        await scrim.DOFade(0, 0.2f).Async();
                        scrim.gameObject.SetActive(false);
                    });
                }
            }
            
            foreach (var barkLine in removeUnlocks)
            {
                // Lines with an empty or null unlock id unlock nothing and are skipped.
                if (!string.IsNullOrEmpty(barkLine.unlockId))
                {
                    save.story.RemoveListItem(barkLine.unlockSource, barkLine.unlockId);
                }
            }
            
            // Bad reputation fills every spare slot, up to the number of filler sprites. Decent
            // reputation with fewer than 3 items fills at most 2. For example, Decent with 1 item,
            // 5 slots and 4 fillers gives min(4, 4) = 4, capped to 2, so slots 1 and 2 get filler.
            if (r == Reputation.Bad || (r == Reputation.Decent && count < 3))
            {
                int extra = Mathf.Min(items.Count - count, filler.Count);
                if (r == Reputation.Decent)
                    extra = Mathf.Min(extra, 2);
                for (int i = 0; i < extra; i++)
                {
                    var view = items[i + count];
                    var sprite = filler[i];
                    var rend = new GameObject("Filler").AddComponent<SpriteRenderer>();
                    rend.sprite = sprite;
                    rend.transform.position = view.transform.position;
                    Destroy(view);
                }
            }

            if (count < items.Count)
            {
                // Trims the list to the shown items so Continue animates only those.
                items.RemoveRange(count, items.Count - count);
            }
        }

        public async UniTask Continue(CancellationToken ct)
        {
            if (endingCycle)
            {
                Tween tween = null;
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    var t = item.transform;
                    int side = i % 2 == 0 ? 1 : -1;
                    // Each flight starts 0.4 s later per index, jittered by up to 0.1 s. The
                    // vertical move follows the gravity curve while the horizontal move runs
                    // alongside it, and the item sound plays at 36.4% of the flight. With a 1.2 s
                    // flight, item 2 starts near 0.8 s and sounds near 1.24 s. tween ends up
                    // holding the last item's sequence, which starts latest.
                    float waitTime = (i * 0.4f) + Random.Range(-0.1f, 0.1f);
                    tween = DOTween.Sequence()
                        .AppendInterval(waitTime).AppendCallback(() => { wooshEvent.Post(item.gameObject); })
                        .Append(t.DOBlendableLocalMoveBy(new Vector3(0, itemFlyVector.y, 0), itemFlyDuration).SetEase(gravityCurve))
                        .Join(t.DOBlendableLocalMoveBy(new Vector3(itemFlyVector.x * side, 0, 0), itemFlyDuration))
                        .InsertCallback(waitTime + itemFlyDuration * 0.364f, () => item.PlaySFX());
                }
                
                if (note.activeSelf)
                    tween = note.transform.DOLocalMoveY(noteY, 0.67f).SetDelay(Mathf.Max(0, items.Count - 1) * 0.083f + itemFlyDuration * 0.5f).SetEase(Ease.OutExpo);
                
                if (tween != null)
                    await tween.Async();
                await continueButton.FadeIn(0.2f).Async();
            }
            // Waits for the continue click; the token can cancel the wait.
            await continueButton.OnClickAsync(ct);
            

            if (!endingCycle)
            {
                // Outside an ending cycle, this reports the location and road ids planned for the
                // save's current cycle, then returns.
                var calendar = save.calendar[save.Cycle];
                Analytics.BeginCycle(calendar.locations.Select(d => d.id).ToArray(),
                    calendar.roads.Select(d => d.id).ToArray());
                return;
            }
            
            // Input is shut off before the end-cycle animation. Only the menu button is re-enabled
            // afterwards; the event system stays disabled here.
            continueButton.interactable = false;
            MenuButton.Instance.button.interactable = false;
            eventSystem.enabled = false;

            await DOVirtual.DelayedCall(0.5f, () => { }).Async();
            var color = scrim.color.a;
            scrim.gameObject.SetActive(true);
            // The scrim fades from 0 back up to the alpha it had before.
            scrim.SetAlpha(0);
            await scrim.DOFade(color, 0.5f).Async();
            // Fatigue passed to the timeline is capped at 10.
            await Timeline.Instance.DoEndCycleAnimation(Mathf.Min(10, save.GetFatigueCount()));

            MenuButton.Instance.button.interactable = true;
        }
    }
}

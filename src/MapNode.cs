/*
 * Drives the visuals of one map location: its label, fill, quest tabs, caravan flag and no-content
 * marker. SetNoContent switches the marker on at once, while AnimateNoContent plays the same
 * change as a tween sequence that scales the button and icon, draws a slash, and restores the
 * icon's parent and the flag when done. Reveal and RevealDoodle choose which renderers the
 * dissolver works on, then share RevealX. RevealX stores the default materials, swaps in dissolve
 * materials and returns a sequence whose final callback puts the stored materials back through
 * ResetMaterials.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Mivitec
{
    public class MapNode : MonoBehaviour
    {
        public LocationData data;
        public TextMeshPro label;
        public SpriteRenderer fill;
        public SpriteRenderer doodle;
        public ButtonPlus button; // this is empty sprite rendererwith bigger square collider to facilitate rollover and click/touch
        public SpriteRenderer noContentIcon;
        public TooltipTrigger noContentTooltip;

        public OutlineAnimation highlight;

        public WorldSpaceDissolver dissolver;
        public SpriteRenderer mainQuestTab;
        public SpriteRenderer sideQuestTab;
        public SpriteRenderer slash;
        public Sprite noSlashSprite;
        public Sprite hasSlashSprite;

        public TooltipTrigger mainTooltip;
        public TooltipTrigger sideTooltip;
        public TooltipTrigger caravanTooltip;
        public SpriteRenderer caravanFlag;

        /// <summary>
        /// RevealX overwrites this with the fill's shared material before dissolving, so any value
        /// set in the inspector is replaced on each reveal.
        /// </summary>
        public Material defaultSpriteMaterial;
        /// <summary>
        /// Captured in RevealX from the label's font material; ResetMaterials writes it back to
        /// every text renderer of the dissolver.
        /// </summary>
        Material defaultTextMaterial;

        public string Id => data.Id;
        public string InfoName => label.text;
        public string InfoSymbols => data.MajorSymbolsString;
        public LocationData Data => data;

        public Color noContentColor = Color.gray;

        public void SetNoContent()
        {
            noContentIcon.gameObject.SetActive(true);
            noContentTooltip.active = true;
            fill.color = noContentColor;
        }

        /// <summary>
        /// Cached shader property id for the squiggle arguments, used both to read and to tween the
        /// dissolve materials' vector.
        /// </summary>
        public static int squiggleArgsId = Shader.PropertyToID("_SquiggleArgs");

        public Sequence AnimateNoContent()
        {
            // Starts from the unslashed sprite in solid black; the last callback switches to the
            // slashed sprite in white.
            noContentIcon.sprite = noSlashSprite;
            noContentIcon.color = new Color(0f, 0f, 0f, 1f);

            var t = button.animationTarget;
            // The button pulse lasts about 1.08 s: a 0.042 wait, a dip to 0.9, a 0.125 wait, an
            // overshoot to 1.82, a 0.458 wait, then it settles through 0.9 back to 1.
            var button_animSeq = DOTween.Sequence()
                .AppendInterval(0.042f)
                .Append(t.DOScale(0.9f, 0.083f).SetEase(Ease.InBack))
                .AppendInterval(0.125f)
                .Append(t.DOScale(1.82f, 0.125f).SetEase(Ease.InBack))
                .AppendInterval(0.458f)
                .Append(t.DOScale(0.9f, 0.167f))
                .Append(t.DOScale(1f, 0.083f).SetEase(Ease.InBack));

            var parent = noContentIcon.transform.parent;
            // The icon moves under the node's own transform for the animation; its original parent
            // is kept in parent and restored in the closing callback.
            noContentIcon.transform.SetParent(transform);

            // The caravan flag is hidden during the animation and shown again at the end only if
            // it was active before.
            var flagActive = caravanFlag.gameObject.activeSelf;
            caravanFlag.gameObject.SetActive(false);

            // t is reused for the icon transform; the closing callback depends on this when it
            // reparents t.
            t = noContentIcon.transform;
            t.localScale = Vector3.one * 1.15f;
            var iconAnimSeq = DOTween.Sequence()
                .AppendInterval(0.125f)
                .AppendCallback(delegate ()
                {
                    noContentIcon.gameObject.SetActive(true);
                })
                .Append(t.DOScale(2.08f, 0.125f).SetEase(Ease.InBack))
                .AppendInterval(0.25f)
                .AppendCallback(delegate ()
                {
                    // Shown just before the following tween, which grows its width from zero up to
                    // its current size.
                    slash.gameObject.SetActive(true);
                })
                .Append(slash.DOSize(new Vector2(0, slash.size.y), 0.125f).From())
                .AppendInterval(0.083f)
                .Append(t.DOScale(0.9f, 0.167f))
                .AppendCallback(delegate ()
                {
                    // The end state matches SetNoContent's fill color; the slash renderer is
                    // hidden again once the slashed sprite takes over.
                    noContentIcon.sprite = hasSlashSprite;
                    noContentIcon.color = new Color(1f, 1f, 1f, 1f);
                    slash.gameObject.SetActive(false);
                    fill.color = noContentColor;
                })
                .Append(t.DOScale(1f, 0.083f).SetEase(Ease.InBack));

            // Both sequences start together, so the combined sequence ends with the longer button
            // pulse, at about 1.08 s compared with 0.96 s for the icon.
            var seq = DOTween.Sequence().Append(iconAnimSeq).Join(button_animSeq);

            return seq.AppendCallback(delegate ()
            {
                t.SetParent(parent);
                // Unlike SetNoContent, the tooltip is only enabled after the animation finishes.
                noContentTooltip.active = true;
                if (flagActive) caravanFlag.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// The dissolver's renderer lists must be filled before this runs. The setup calls run in
        /// order, ending with material assignment. The target squiggle vectors are read after T is
        /// set to 0, with Z set to 0, and are tweened over the last 0.15 s of the one-second
        /// reveal, starting at 0.85.
        /// </summary>
        Sequence RevealX()
        {
            // Stores the materials in use before the dissolve so that ResetMaterials can restore
            // them when the sequence completes.
            defaultSpriteMaterial = fill.sharedMaterial;
            defaultTextMaterial = label.fontSharedMaterial;

            dissolver.Init();
            dissolver.SetRectFromRenderers();
            dissolver.SetMaterialDissolveRects();
            dissolver.SetMaterialDissolveTextures();
            dissolver.SetRendererMaterials();

            dissolver.T = 0;
            var finalSpriteSquiggleArg = dissolver.SpriteMat.GetVector(squiggleArgsId).SetZ(0);
            var finalTextSquiggleArg = dissolver.TextMat.GetVector(squiggleArgsId).SetZ(0);

            return DOTween.Sequence()
                .Append(dissolver.Reveal(1f))
                .Insert(0.85f, dissolver.SpriteMat.DOVector(finalSpriteSquiggleArg, squiggleArgsId, 0.15f))
                .Join(dissolver.TextMat.DOVector(finalTextSquiggleArg, squiggleArgsId, 0.15f))
                .AppendCallback(ResetMaterials);
        }

        public Sequence Reveal()
        {
            // Refreshes the label's text mesh before the dissolver is set up from the renderers.
            label.ForceMeshUpdate();
            // Only the optional sprites that are active join the dissolver's list; unlike
            // RevealDoodle, the lists are not cleared first.
            if (mainQuestTab.gameObject.activeSelf) dissolver.spriteRenderers.Add(mainQuestTab);
            if (sideQuestTab.gameObject.activeSelf) dissolver.spriteRenderers.Add(sideQuestTab);
            if (caravanFlag.gameObject.activeSelf) dissolver.spriteRenderers.Add(caravanFlag);
            if (noContentIcon.gameObject.activeSelf) dissolver.spriteRenderers.Add(noContentIcon);

            return RevealX();
        }

        public Sequence RevealDoodle()
        {
            // Both lists are cleared so that only the doodle dissolves, and the later
            // ResetMaterials touches only the doodle.
            dissolver.spriteRenderers.Clear();
            dissolver.textRenderers.Clear();

            dissolver.spriteRenderers.Add(doodle);
            return RevealX();
        }

        /// <summary>
        /// Restores the materials captured by the last RevealX on every renderer currently in the
        /// dissolver's lists; it runs as the reveal sequence's final step.
        /// </summary>
        public void ResetMaterials()
        {
            foreach (var r in dissolver.spriteRenderers) r.sharedMaterial = defaultSpriteMaterial;
            foreach (var r in dissolver.textRenderers) r.sharedMaterial = defaultTextMaterial;
        }
    }
}

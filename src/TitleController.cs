/*
 * Runs the title screen: on wake it either switches on the scene's own bootstrap or destroys it
 * when a Bootstrap instance already exists. Go builds one DOTween sequence that fades out a
 * splotch overlay, pans the camera, dissolves a dog logo and, partway through the pan, dissolves
 * the game logo while the menu texts and the discord button fade in. In the Tutorial0 flow, Go
 * also removes the second menu entry. The buttons, texts and highlights lists are index-aligned,
 * and both the reveal and the hover animation in OnHighlight rely on that. The menu actions hand
 * off to confirmation popups, Bootstrap and scene loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AK.Wwise;
using DG.Tweening;
using Mivitec;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Mivitec {
public class TitleController : MonoBehaviour {
    public static TitleController Instance;

    [Header("References")]
    public Bootstrap bootstrap;
    public OverlayTransition dissolve;
    public Camera cam;
    public Transform panTarget;
    public SpriteRenderer logo;
    public ButtonPlus discordButton;
    public SpriteAlphaGroup discordTextGroup;
    public Texture2D logoDissolveTexture;
    public AK.Wwise.Event fadeEvent;
    public ButtonPlus startOverButton;
    public List<ButtonPlus> buttons;
    public List<TextMeshPro> texts;
    public List<OutlineAnimation> highlights;

    [Header("Animation Tuning")]
    public float cameraPanDuration = 4f;
    public Ease cameraPanEase = Ease.InOutQuad;
    public float dogLogoDissolveDuration = 1f;
    public float dogLogoDissolveDelay = 0.5f;
    public float gameLogoDissolveDuration = 3f;
    [Tooltip("Fraction of cameraPanDuration")]
    public float gameLogoDissolveStart = 0.75f;

    [Header("Delays relative to game logo dissolve start")]
    public float discordButtonFadeDelay = 0.3f;
    public float discordButtonFadeDuration = 1f;
    public float discordTextFadeDelay = 0.25f;
    public float discordTextFadeDuration = 1f;
    public float textRevealDelay = 0.5f;
    public float textRevealStagger = 0.2f;
    public float textRevealDuration = 2f;

    /// <summary>
    /// When no Bootstrap exists yet, the bootstrap object in this scene is activated and the title
    /// sound location is set. Otherwise that duplicate object is destroyed. Either way, inTitle is
    /// then set on whichever Bootstrap.Instance is current.
    /// </summary>
    void Awake() {
        Instance = this;
        if (Bootstrap.Instance == null) {
            bootstrap.gameObject.SetActive(true);
            Sound.SetLocationTitle();
        }
        else {
            Destroy(bootstrap.gameObject);
        }
        Bootstrap.Instance.inTitle = true;
    }

    /// <summary>
    /// Every button reports hover changes to OnHighlight, which moves all the buttons together.
    /// </summary>
    void Start() {
        foreach (var b in buttons) {
            b.onHighlight += OnHighlight;
        }
    }

    Material logoMat;

    /// <summary>
    /// Both materials are per-instance copies of the logo material, so each dissolve drives its own
    /// _T value. The dog tween still runs on its copy when dog is null, as it is from GoFast.
    /// </summary>
    public Sequence Go(SpriteRenderer dog) {
        var dogMat = Instantiate(logo.material);
        if (dog != null) {
            dog.material = dogMat;
        }
        logoMat = Instantiate(logo.material);
        logo.material = logoMat;
        logoMat.SetTexture("_DissolveTex", logoDissolveTexture);

        dissolve.Init();
        dissolve.material.color = Color.black;

        // For Tutorial0, the first entry is relabelled and its outline widened. Buttons from index
        // 2 onward are moved by the gap between the start-over button and the third text's
        // grandparent. Then entry 1 is removed from all three lists, so they stay index-aligned.
        // The move loop is bounded by texts.Count but indexes buttons, so the two lists must have
        // equal length.
        if (SaveManager.Instance.flowState == FlowState.Tutorial0) {
            texts[0].text = "BEGIN STORY";
            highlights[0].spriteRenderer.size = new Vector2(3.89f, highlights[0].spriteRenderer.size.y);
            float shift = startOverButton.transform.localPosition.y - texts[2].transform.parent.parent.localPosition.y;
            for (int i = 2; i < texts.Count; i++) {
                buttons[i].transform.Translate(0f, shift, 0f, Space.Self);
            }
            buttons.RemoveAt(1);
            texts.RemoveAt(1);
            highlights.RemoveAt(1);
            startOverButton.gameObject.SetActive(false);
        }

        fadeEvent.Post(dissolve.gameObject);

        // The pan and the dog dissolve start together after the fade-out, and the dog starts after
        // its own 0.5 s delay. Insert uses absolute time from the start of the whole sequence, so
        // with the defaults the game-logo part begins at 4 × 0.75 = 3 s. SetTarget(this) lets
        // DOTween.Kill(this) in LoadGame stop it.
        return DOTween.Sequence().Append(dissolve.FadeOut(OverlayTransitionType.Splotch))
            .Append(
                cam.transform.DOMoveY(panTarget.position.y, cameraPanDuration).SetEase(cameraPanEase))
            .Join(
                dogMat.DOFloat(0, "_T", dogLogoDissolveDuration).SetEase(Ease.Linear).SetDelay(dogLogoDissolveDelay))
            .Insert(cameraPanDuration * gameLogoDissolveStart, DoAnimation2())
            .SetTarget(this);
    }

    /// <summary>
    /// Complete(true) jumps the whole sequence to its end state and fires its callbacks, which
    /// shows the finished title screen at once.
    /// </summary>
    public void GoFast() {
        Go(null).Complete(true);
    }

    /// <summary>
    /// Resets the logo dissolve to 0 and hides every text and both discord groups before building
    /// the sequence, so nothing shows early. All insert times count from this nested sequence's own
    /// start. For example, text i starts at 0.5 + 0.2·i s, so the third text starts at 0.9 s.
    /// </summary>
    Sequence DoAnimation2() {
        logoMat.SetFloat("_T", 0);
        GraphicsHelpers.SetBounds(logoMat, logo.sprite);

        foreach (var text in texts) {
            text.alpha = 0;
        }

        discordButton.alphaGroup.Alpha = 0;
        discordTextGroup.Alpha = 0;

        var logoDelay = textRevealDelay;
        var sequence = DOTween.Sequence()
            .Append(logoMat.DOFloat(1, "_T", gameLogoDissolveDuration).SetEase(Ease.Linear));

        for (int i = 0; i < texts.Count; i++) {
            sequence.Insert(logoDelay + i * textRevealStagger, texts[i].DOReveal(10f, textRevealDuration, false, true));
        }

        sequence.Insert(discordButtonFadeDelay, discordButton.alphaGroup.DOFade(1, discordButtonFadeDuration))
            .Insert(discordTextFadeDelay, discordTextGroup.DOFade(1, discordTextFadeDuration));

        return sequence;
    }

    /// <summary>
    /// Instance is cleared before any prompt. Tweens targeting this controller are killed when the
    /// next scene starts loading. Saves with version below 1 need the popup to be confirmed;
    /// declining leaves the title screen up without loading.
    /// </summary>
    public async void LoadGame() {
        Instance = null;
        SceneMan.onWillLoadScene.AddListener(() => {
            DOTween.Kill(this);
        });
        if (SaveManager.Instance.version < 1) {
            var confirm = await GoHomePopup.Instance.GetConfirmationAsync("You are playing an old version of the story. You'll see the updated version once you finish the story or start over.", true);
            if (confirm) {
                Bootstrap.LoadInitialScene();
            }
        }
        else {
            Bootstrap.LoadInitialScene();
        }
    }

    /// <summary>
    /// Only after confirmation are save and flow reset, and then the normal LoadGame path runs.
    /// </summary>
    public async void StartOver() {
        var confirm = await GoHomePopup.Instance.GetConfirmationAsync("Are you sure you want to start over? This will delete your current playthrough progress.", true);
        if (confirm) {
            Bootstrap.Instance.ResetAndReinitializeSaveAndFlow();
            LoadGame();
        }
    }

    public void ShowSettings() {
        MenuButton.Instance.Toggle(false);
        MenuButton.Instance.gameObject.SetActive(true);
    }

    public void Quit() {
        Bootstrap.Quit();
    }

    public void OpenURL(string url) {
        Application.OpenURL(url);
    }

    public void LoadCredits() {
        SceneMan.LoadCredits().Forget();
    }

    public float textSpacing = -1.3f;
    public float textScooch = -0.25f;
    public float textScoochDuration = 0.2f;
    public Ease textScoochEase = Ease.OutQuart;

    /// <summary>
    /// The shared id 1234 lets each hover change kill the previous hover sequence before starting a
    /// new one. On highlight, the hovered button returns to 0, and the others move by sign(i −
    /// index) × textScooch. With index 1 and −0.25, button 0 rises 0.25 and buttons 2 and up drop
    /// 0.25. An unknown button leaves the index at buttons.Count, so all buttons rise. On
    /// unhighlight, only that button's outline is cleared and every button returns to 0.
    /// </summary>
    public void OnHighlight(ButtonPlus button, bool highlighted) {
        DOTween.Kill(1234);

        var sequence = DOTween.Sequence().SetId(1234);

        if (highlighted) {
            var buttonIndex = buttons.Count;
            for (int i = 0; i < buttons.Count; i++) {
                if (buttons[i] == button) {
                    buttonIndex = i;
                }
            }

            for (int i = 0; i < buttons.Count; i++) {
                var b = buttons[i];
                highlights[i].SetHighlighted(b == button);
                float offset = 0;
                if (i != buttonIndex) {
                    offset = Mathf.Sign(i - buttonIndex) * textScooch;
                }
                sequence.Insert(0f, b.animationTarget.transform.DOLocalMoveY(offset, textScoochDuration).SetEase(textScoochEase));
            }
        }
        else {
            for (int i = 0; i < buttons.Count; i++) {
                var b = buttons[i];
                if (b == button) {
                    highlights[i].SetHighlighted(false);
                }
                sequence.Insert(0f, b.animationTarget.transform.DOLocalMoveY(0, textScoochDuration).SetEase(textScoochEase));
            }
        }
    }
}
}

/*
 * Parses a markup string into plain text plus a list of nodes (text spans, bracketed begin and end
 * commands, and inserted pauses), then builds a DOTween sequence that reveals each span of a
 * TextMeshPro mesh by rewriting vertex colors. Write, Unwrite and the simple variants store the
 * running tween in the shared field, await it when text animation is enabled and otherwise
 * complete it at once, while Click completes it early. DoWrite caches the original colors and
 * positions before hiding the text, and the reveal, squiggle and curve routines read those caches,
 * so it must run first. Link tags start looping coroutines, which Unwrite stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using TMPro;
using DG.Tweening;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UniRx.Async;

namespace Mivitec
{
	public class Writer : MonoBehaviour
	{
		/// <summary>
		/// Four vertices per character quad, so 256 characters need 1024 cached vertex colors and
		/// positions.
		/// </summary>
		private const int kMaxCharacterCount = 256;
		private const int kMaxVertexCount = kMaxCharacterCount * 4;

		static readonly int glitchId = Shader.PropertyToID("_Glitch");
		static readonly int effectsId = Shader.PropertyToID("_Effects");
		/// <summary>
		/// Invariant culture makes "pause 0.5" format and parse with a '.' in any locale; Write
		/// formats pause commands and DoWrite parses all commands with it.
		/// </summary>
		static readonly System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;

		enum NodeType
		{
			BeginCommand,
			EndCommand,
			Text
		}

		/// <summary>
		/// start and length count only plain characters appended to the output, not rich text tag
		/// characters; command holds the bracket contents without the brackets or a leading '/'.
		/// </summary>
		struct Node
		{
			public NodeType type;
			public int start;
			public int length;
			public string command;
			public override string ToString()
			{
				return string.Format("Start: {0} length: {1} Args: {2}", start, length, command == null ? "null" : command);
			}
		}

		public TextMeshPro text;
		public DG.Tweening.Tween tween;
		public TextEffectData ed;
		public Transform cameraTransform;
		Color32[] cachedColors = new Color32[kMaxVertexCount];
		Vector3[] cachedPositions = new Vector3[kMaxVertexCount];
		/// <summary>
		/// Link effect coroutines started when the sequence starts; Unwrite stops and clears them.
		/// </summary>
		List<Coroutine> coroutines = new List<Coroutine>(2);
		StringBuilder builder = new StringBuilder(kMaxCharacterCount);
		List<Node> nodes = new List<Node>(20);
		/// <summary>
		/// One value per character, sent to Sound.SetTextEffectState as the reveal passes that
		/// character; DoWrite resets every entry before assigning link and alpha states.
		/// </summary>
		uint[] sfxStates = new uint[kMaxCharacterCount];
		List<Vector3> uvs = new List<Vector3>(kMaxVertexCount);
		/// <summary>
		/// Static, so it is shared by all Writer instances; Write resets it to -1 so the first
		/// visible character plays a blip.
		/// </summary>
		static int prevCharIndex = -1;
		/// <summary>
		/// Last state sent, so SetTextEffectState is only called when the state changes.
		/// </summary>
		uint prevSfxState;

		/// <summary>
		/// Closes the open span, if any, ending just before textIndex, and marks none open with -1;
		/// for example textStart 3 and textIndex 7 give start 3, length 4.
		/// </summary>
		void TryAddTextNode(int textIndex, ref int textStart)
		{
			if (textStart >= 0)
			{
				nodes.Add(new Node { type = NodeType.Text, start = textStart, length = textIndex - textStart });
				textStart = -1;
			}
		}

		public async UniTask WriteSimple(string text)
		{
			this.text.text = text;
			tween = this.text.DOReveal(ed.writeSize, ed.writeSpeed, true);
			if (Settings.TextAnimation) await DOTweenExtensions.Async(tween);
			else tween.Complete();
			tween = null;
		}

		public async UniTask UnwriteSimple()
		{
			tween = text.DOUnreveal(ed.unwriteSize, ed.unwriteSpeed, true);
			if (Settings.TextAnimation) await DOTweenExtensions.Async(tween);
			else tween.Complete();
			tween = null;
		}

		public async UniTask Write(string text)
		{
			// Seeds prevSfxState with the engine's current state so the first reveal compares
			// against it.
			AkSoundEngine.GetState(517733356, out prevSfxState);

			prevCharIndex = -1;
			text = text.Trim();
			builder.Clear();
			nodes.Clear();
			int outStart = 0, inIndex = 0, inLength = text.Length;
			int textStart = -1;
			bool onceEscape = false;

			// Find last closing comment
			int lastEndComment = inLength - 1;
			// Walks back over trailing tags and commands to the last real character; for
			// "Hi.[/shake]" the scan jumps from index 10 to the '[' at 3 and stops on '.', at 2.
			char c = text[lastEndComment];
			while (c == '>' || c == ']')
			{
				lastEndComment = text.LastIndexOf(c == '>' ? '<' : '[', lastEndComment - 1) - 1;
				c = text[lastEndComment];
			}

			while (inIndex < inLength)
			{
				char curChar = text[inIndex];
				// Handle rich text tags
				if (curChar == '<')
				{
					// Rich text tags are copied verbatim but do not advance outStart.
					while ((curChar = text[inIndex++]) != '>')
						builder.Append(curChar);
					builder.Append('>');
					continue;
				}

				// Handle events
				if (curChar == '[')
				{
					// A command ends the current text span so it applies between spans.
					TryAddTextNode(outStart, ref textStart);

					var node = new Node { type = NodeType.BeginCommand };
					if (text[++inIndex] == '/')
					{
						node.type = NodeType.EndCommand;
						++inIndex;
					}

					int commandStartIndex = inIndex;
					// Moves inIndex past ']'; the substring between the command start and ']'
					// becomes the command.
					inIndex = text.IndexOf(']', commandStartIndex + 1) + 1;
					node.command = text.Substring(commandStartIndex, inIndex - commandStartIndex - 1);
					nodes.Add(node);
					continue;
				}

				// Handle normal characters
				inIndex++;
				// '^' is dropped and the next character is taken literally: it is never treated as
				// an escape or a pause.
				if (curChar == '^' && !onceEscape)
				{
					onceEscape = true;
					continue;
				}

				if (textStart == -1)
					textStart = outStart;

				outStart++;
				builder.Append(curChar);

				float pauseDuration;
				// A pause follows the character only if the next character is not also a pause
				// character, so "..." pauses once, after the last dot; it must also lie before
				// lastEndComment and not be directly followed by "[p".
				if (inIndex < inLength && !onceEscape && ed.TryGetValue(curChar, out pauseDuration))
				{
					// HACK: to detect the final instance
					bool addPause = (!ed.Contains(text[inIndex]) && inIndex < lastEndComment);

					// BIGGER HACK: Allow a $p$p$p
					if (inIndex < inLength - 7 && text[inIndex] == '[' && text[inIndex + 1] == 'p')
						addPause = false;

					if (addPause)
					{
						TryAddTextNode(outStart, ref textStart);
						// Added after the span is closed, so the interval plays once this
						// character has been revealed.
						nodes.Add(new Node
						{
							type = NodeType.BeginCommand,
							command = string.Format(ci, "pause {0}", pauseDuration)
						});
					}
				}

				onceEscape = false;
			}

			// Flushes the final open span.
			TryAddTextNode(outStart, ref textStart);

			this.text.text = builder.ToString();
			// Text must be assigned first because DoWrite rebuilds the mesh from it.
			tween = DoWrite(ed.writeSpeed, ed.writeSize);

			if (Settings.TextAnimation) await DOTweenExtensions.Async(tween);
            else tween.Complete();
			tween = null;
		}

		public async UniTask Unwrite()
		{
			// Copy color buffer
			var colors = text.textInfo.meshInfo[0].colors32;
			// Snapshots the current colors as the targets that the reverse reveal fades from.
			int vertexCount = text.textInfo.meshInfo[0].vertexCount;
			for (int i = 0; i < vertexCount; ++i)
				cachedColors[i] = colors[i];

			// Reverse reveal over every character, sweeping alpha down to zero.
			tween = CreateRevealTween(colors, 0, text.textInfo.characterCount - 1,
				ed.unwriteSpeed, ed.unwriteSize, reverse: true);
			if (Settings.TextAnimation) await DOTweenExtensions.Async(tween);
            else tween.Complete();

			// Link effects keep running until the fade has finished.
			foreach (var c in coroutines)
				StopCoroutine(c);
			coroutines.Clear();
			tween = null;
		}

        public void Click()
        {
            // The field is cleared before Complete, so a second click finds nothing to complete.
            var t = tween;
            if (t != null)
            {
                tween = null;
                t.Complete();
            }
        }

		Sequence DoWrite(float speed, float size)
		{
			text.ForceMeshUpdate();

			var textInfo = text.textInfo;
			var meshInfo = textInfo.meshInfo[0];
			var vertices = meshInfo.vertices;
			var color32s = meshInfo.colors32;
			int vertexCount = meshInfo.vertexCount;

			// Caches each vertex's target color and position, then hides the vertex with the text
			// color at zero alpha.
			var col = text.color.SetAlpha(0f);
			for (int i = 0; i < vertexCount; ++i)
			{
				cachedColors[i] = color32s[i];
				color32s[i] = col; // set alpha.
				cachedPositions[i] = vertices[i];
			}

			for (int i = 0; i < sfxStates.Length; ++i)
				sfxStates[i] = 1160234136u;

			text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);


			// Set effect uvs

			var characterCount = textInfo.characterCount;
			uvs.Clear();
			// UV channel 2 gets each visible character's quad corners with z set to its index plus
			// 0.5, four entries per visible character.
			for (int i = 0; i < characterCount; ++i)
			{
				var c = textInfo.characterInfo[i];
				if (c.isVisible)
				{
					float index = (float)i + 0.5f;
					uvs.Add(new Vector3(0, 0, index));
					uvs.Add(new Vector3(0, 1, index));
					uvs.Add(new Vector3(1, 1, index));
					uvs.Add(new Vector3(1, 0, index));

					// Visible characters whose own alpha is below 200 get a separate sfx state.
					if (c.isVisible && c.color.a < 200)
						sfxStates[i] = 3611874997u;
				}
			}

			// Fill remainder of buffer
			int end = meshInfo.mesh.vertexCount - uvs.Count;
			for (int i = 0; i < end; ++i)
				uvs.Add(Vector3.zero);

			meshInfo.mesh.SetUVs(2, uvs);
			text.fontMaterial.SetVector(effectsId, new Vector4(-1, -1, -1, -1));


			// Create the tween.

			var s = DOTween.Sequence().SetTarget(text);

			float curSpeed = speed;
			float curSize = size;
			// The integer screen shake setting scales shake strength; 0 gives a strength of zero.
			int screenShake = Utilities.Int(Settings.ScreenShake);
			bool isShaking = false;
			float shakeStrength = 0.0f, shakeStrengthAdd = 0.0f;
			int shakeCount = 0;
			bool sinWave = false;

			foreach (var node in nodes)
			{
				switch (node.type)
				{
					case NodeType.BeginCommand:
					{
						// Commands are space-separated, such as "pause 0.3", "shake 0.5 0.2 10" or
						// "speed 40 3"; unknown names are ignored.
						string[] tokens = node.command.Split(' ');
						switch (tokens[0])
						{
							case "pause":
							s.AppendInterval(float.Parse(tokens[1], ci));
							break;

							case "robo":
							sinWave = true;
							break;

							case "shake":
							isShaking = true;
							// With DOShakePosition's parameters, tokens[1] becomes the shake
							// duration, tokens[2] times the setting becomes the strength, and
							// tokens[3] becomes the vibrato.
							shakeStrength = float.Parse(tokens[1], ci);
							shakeStrengthAdd = float.Parse(tokens[2], ci);
							shakeCount = int.Parse(tokens[3], ci);
							break;

							case "speed":
							curSpeed = float.Parse(tokens[1], ci);
							curSize = float.Parse(tokens[2], ci);
							break;
						}
						break;
					}

					case NodeType.EndCommand:
					{
						switch (node.command)
						{
							case "robo":
							sinWave = false;
							break;

							case "shake":
							isShaking = false;
							break;

							// Ending a speed command restores the arguments passed to DoWrite.
							case "speed":
							curSpeed = speed;
							curSize = size;
							break;
						}
						break;
					}

					case NodeType.Text:
					{
						if (isShaking)
						{
							s.AppendCallback(() =>
							{
								Sound.Play_text_VO_screen_shake(gameObject);
							});
						}

						if (sinWave)
						{
							// The end index is inclusive, hence length minus one.
							s.Append(CreateRoboTween(color32s, node.start, node.start + node.length - 1, curSpeed));
						}
						else
						{
							s.Append(CreateRevealTween(color32s, node.start, node.start + node.length - 1,
								curSpeed, curSize));
						}

						if (isShaking)
						{
							// Joined, so the shake runs alongside this span's reveal rather than
							// after it.
							s.Join(cameraTransform.DOShakePosition(shakeStrength, shakeStrengthAdd * screenShake,
								shakeCount).SetEase(Ease.Linear));
						}

						break;
					}
				}
			}

			// Setup link callbacks.
			var linkInfo = text.textInfo.linkInfo;
			int linkCount = text.textInfo.linkCount;
			s.OnStart(() =>
			{
				for (int i = 0; i < linkCount; ++i)
				{
					var info = linkInfo[i];
					int start = info.linkTextfirstCharacterIndex;
					int length = info.linkTextLength;
					var tokens = info.GetLinkID().Split(' ');
					IEnumerator iter = null;

					switch (tokens[0])
					{
						case "squiggle":
							iter = Squiggle(start, length, float.Parse(tokens[1], ci) * text.fontSize);
							for (int j = start; j < start + length; ++j)
								sfxStates[j] = 3823044812u;
							break;

						case "curve":
							iter = Curve(start, length, float.Parse(tokens[1], ci), float.Parse(tokens[2], ci) * text.fontSize);
							for (int j = start; j < start + length; ++j)
								sfxStates[j] = 1769061634u;
							break;

						case "glitch":
							iter = Glitch(start, length);
							for (int j = start; j < start + length; ++j)
								sfxStates[j] = 1380965534u;
							break;
					}

					if (iter != null)
						coroutines.Add(StartCoroutine(iter));
				}
			});

			return s;
		}

		Tween CreateRevealTween(Color32[] colorBuffer, int startIndex, int endIndex, float speed, float size, bool reverse = false)
		{
			if (endIndex < 0)
				endIndex = text.textInfo.characterCount - 1;

			float t = 0;
			// One character per 1/speed seconds; 10 characters at speed 20 take 0.5 s, and a
			// negative endIndex means the rest of the text.
			float duration = (endIndex + 1 - startIndex) / speed;
			var tween = DOTween.To(() => t, (v) => t = v, 1.0f, duration)
				.OnUpdate(() => RevealColor(text, colorBuffer, cachedColors, t, size, startIndex, endIndex, reverse))
				.SetEase(Ease.Linear).SetTarget(text);

			return tween;
		}

        // 'ci' = current index
        static void MaybePlaySound(int ci, int startIndex, int endIndex, TMP_TextInfo textInfo)
        {
            // check if a new character has been uncovered
            for (int i = prevCharIndex + 1; i <= ci; ++i)
            {
                // Plays at most one blip per call, for the first newly passed visible character in
                // the span, then jumps prevCharIndex to ci so skipped characters never play.
                if (i >= startIndex && i <= endIndex && textInfo.characterInfo[i].isVisible)
                {
                    Sound.Play_text_VO_single(Bootstrap.Instance.gameObject);
                    prevCharIndex = ci;
                    break;
                }
            }
        }

		/// <summary>
		/// A soft edge size characters wide sweeps from -size to length as t goes from 0 to 1. With
		/// length 10, size 2 and t 0.5, the edge spans 4 to 6: index 4 is fully revealed, 5 half,
		/// and 6 still hidden. In reverse the two colors swap, so revealed characters fade out.
		/// </summary>
		public void RevealColor(TextMeshPro text, Color32[] colorBuffer, Color32[] targetColors,
			float t, float size, int startIndex, int endIndex, bool reverse)
		{
			var textInfo = text.textInfo;

			int length = endIndex + 1 - startIndex;
			float start =  Mathf.Lerp(-size, length, t);
			float end = start + size;

                                 // inverted to fade out text
			if (!reverse)
			{
				// The sound state comes from the character at the leading edge, clamped into the
				// span.
				int tt = Mathf.CeilToInt(startIndex + end);
				tt = Mathf.Clamp(tt, startIndex, endIndex);

				uint sfx = sfxStates[tt];
				if (prevSfxState != sfx)
					Sound.SetTextEffectState(prevSfxState = sfx);

                MaybePlaySound(tt, startIndex, endIndex, textInfo);
            }

			for (int i = startIndex; i <= endIndex; i++)
			{
				var charInfo = textInfo.characterInfo[i];
				if (charInfo.isVisible)
				{
					int index = i - startIndex;
					int vertexIndex = charInfo.vertexIndex;
					Color32 clearColor = targetColors[vertexIndex];
					Color32 opaque = clearColor;
					if (reverse)
						clearColor = clearColor.SetAlpha(0);
					else
						opaque = opaque.SetAlpha(0);
					Color32 color;

					// The left vertices use the character index and the right ones index + 0.5, so
					// each glyph fades across its width.
					color = Color32.Lerp(opaque, clearColor, Mathf.InverseLerp(end, start, index + 0));
					colorBuffer[vertexIndex + 0] = color;
					colorBuffer[vertexIndex + 1] = color;
					color = Color32.Lerp(opaque, clearColor, Mathf.InverseLerp(end, start, index + 0.5f));
					colorBuffer[vertexIndex + 2] = color;
					colorBuffer[vertexIndex + 3] = color;
				}
			}

			textInfo.meshInfo[0].colors32 = colorBuffer;
			text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
		}

		Tween CreateRoboTween(Color32[] colorBuffer, int startIndex, int endIndex, float speed)
		{
			float t = 0;
			float duration = (endIndex + 1 - startIndex) / speed;
			var tween = DOTween.To(() => t, (v) => t = v, 1.0f, duration)
				.OnUpdate(() => RoboReveal(text, colorBuffer, cachedColors, t, startIndex, endIndex))
				.SetEase(Ease.Linear).SetTarget(text);

			return tween;
		}

		/// <summary>
		/// Hard step reveal: ct counts the characters shown. With start 0, end 9 and t 0.35, ct is
		/// floor(3.5) = 3, so characters 0 to 2 take their target color and the rest keep what the
		/// buffer already holds.
		/// </summary>
		public void RoboReveal(TextMeshPro text, Color32[] colorBuffer, Color32[] targetColors,
			float t, int startIndex, int endIndex)
		{
			var textInfo = text.textInfo;

			int ct = Mathf.FloorToInt(Mathf.Lerp(startIndex, endIndex + 1, t));

			// tti is the last revealed character, or one before the span when nothing is shown
			// yet.
			int tti = ct - 1;
			if (tti >= 0)
			{
				uint sfx = sfxStates[tti];
				if (prevSfxState != sfx)
					Sound.SetTextEffectState(prevSfxState = sfx);
			}

            MaybePlaySound(tti, startIndex, endIndex, textInfo); 

            for (int i = startIndex; i <= endIndex; i++)
			{
				var charInfo = textInfo.characterInfo[i];
				if (charInfo.isVisible)
				{
					int vertexIndex = charInfo.vertexIndex;
					var color = i < ct ? targetColors[vertexIndex] : colorBuffer[vertexIndex];

					colorBuffer[vertexIndex + 0] = color;
					colorBuffer[vertexIndex + 1] = color;
					colorBuffer[vertexIndex + 2] = color;
					colorBuffer[vertexIndex + 3] = color;
				}
			}

			textInfo.meshInfo[0].colors32 = colorBuffer;
			text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
		}

		/// <summary>
		/// Every 0.1 s, offsets each visible character's four vertices randomly within
		/// ±maxVertexOffset from the cached positions, so the offsets never accumulate; it loops
		/// until stopped.
		/// </summary>
		IEnumerator Squiggle(int start, int length, float maxVertexOffset)
		{
			var textInfo = text.textInfo;
			while (true)
			{
				for (int i = start; i < start + length; ++i)
				{
					var charInfo = textInfo.characterInfo[i];
					if (charInfo.isVisible)
					{
						var original = cachedPositions;
						var vertices = textInfo.meshInfo[0].vertices;
						int ci = charInfo.vertexIndex;
						for (int j = 0; j < 4; ++j)
							vertices[ci + j] = original[ci + j] + new Vector3(Random.Range(-maxVertexOffset, maxVertexOffset), Random.Range(-maxVertexOffset, maxVertexOffset), 0);
					}
				}

				text.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices);

				yield return new WaitForSeconds(0.1f);
			}
		}

		IEnumerator Curve(int start, int length, float rate, float scale)
		{
			var textInfo = text.textInfo;
			var accum = 0f;
			var lengthf = (float)length;
			var curve = ed.curve;
			while (true)
			{
				for (int i = start; i < start + length; ++i)
				{
					var charInfo = textInfo.characterInfo[i];
					if (charInfo.isVisible)
					{
						var original = cachedPositions;
						var vertices = textInfo.meshInfo[0].vertices;
						int ci = charInfo.vertexIndex;
						// Each character's fraction along the link plus the phase accum selects
						// its curve height; in a 4-character link the third character evaluates at
						// 0.5 + accum.
						float t = (i - start) / lengthf;
						float height = curve.Evaluate(t + accum) * scale;
						for (int j = 0; j < 4; ++j)
							vertices[ci + j] = original[ci + j] + new Vector3(0, height, 0);
					}
				}

				text.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices);

				// The phase advances by rate per second and is wrapped with % 1.
				accum += Time.deltaTime * rate;
				accum %= 1f;

				yield return null;
			}
		}

		IEnumerator Glitch(int start, int length)
		{
			var mat = text.fontMaterial;
			// z and w carry the link's character range, from start to start + length.
			mat.SetVector(effectsId, new Vector4(-1, -1, start, start + length));

			while (true)
			{
				float runLength = Random.value * 0.4f;
				float offset = Random.value * 0.4f;
				// Randomizes the glitch bands again after a random wait of under 0.1 s.
				mat.SetVector(glitchId, new Vector4(Random.value - runLength, Random.value + runLength,
					Random.value - offset, Random.value + offset));

				yield return new WaitForSeconds(Random.value * 0.1f);
			}
		}
	}
}

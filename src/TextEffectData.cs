/*
 * Keeps the writer's reveal and unwrite settings as an editable asset and answers which characters
 * pause the reveal and for how long, using a lookup built from the serialized pause list on the
 * first query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// Writer settings: reveal speeds (characters per second), fade band sizes (characters) and
    /// the pause after each punctuation mark.
    /// </summary>
    [CreateAssetMenu(fileName = "text_effect_data", menuName = "Project Thunder/Text Effect Data")]
    public class TextEffectData : ScriptableObject
    {
        [Serializable]
        public struct Pause
        {
            public char character;
            public float seconds;
        }

        public float writeSize = 4f;
        public float writeSpeed = 40f;
        public float unwriteSize = 4f;
        public float unwriteSpeed = 80f;
        public AnimationCurve curve;
        public List<Pause> pauses = new List<Pause>
        {
            new Pause { character = '.', seconds = 0.3f },
            new Pause { character = '!', seconds = 0.3f },
            new Pause { character = '?', seconds = 0.3f },
            new Pause { character = ',', seconds = 0.15f },
        };

        Dictionary<char, float> map;

        /// <summary>
        /// The lookup is built once and then cached, so edits to pauses made after the first
        /// TryGetValue or Contains call are not seen by either method.
        /// </summary>
        Dictionary<char, float> Map
        {
            get
            {
                // Built on first use; Unity cannot serialize a dictionary.
                if (map == null)
                {
                    map = new Dictionary<char, float>();
                    // A character listed twice keeps the seconds of its last entry, because each
                    // assignment overwrites the one before.
                    foreach (var p in pauses) map[p.character] = p.seconds;
                }
                return map;
            }
        }

        /// <summary>
        /// A character with no pause entry gives false, with seconds set to 0.
        /// </summary>
        public bool TryGetValue(char c, out float seconds) => Map.TryGetValue(c, out seconds);

        public bool Contains(char c) => Map.ContainsKey(c);
    }
}

/*
 * Turns Ink story tags into event callbacks. Each tag is split on spaces, its first word picks the
 * event, and the following words become its arguments. Subscribers attach to the events, and Clear
 * detaches them all.
 */
using System;
using Ink.Runtime;
using UnityEngine;

namespace Mivitec
{
    public class InkTagParser
    {
        public event Action<string> onExp;
        public event Action<string> onSfx;
        public event Action<string, string> onSold;
        public event Action onUnsold;
        public event Action<string> onMood;
        public event Action<string> onDefault;

        // Chooses a knot name and returns the corresponding string.
        public string ParseTags(Story story, string storyPathString)
        {
            // The path is chosen before Continue so that the returned text and currentTags both
            // belong to the first line at that path.
            story.ChoosePathString(storyPathString);
            string s = story.Continue();
                
            ParseTags(story);
            return s;
        }
        
        // Sends the current line's tags to their respective functions.
        public void ParseTags(Story story)
        {
            var tags = story.currentTags;
            
            for (int i = 0; i < tags.Count; i++)
            {
                ParseTag(tags[i]);
            }
        }

        public void ParseTag(string tag)
        {
            // Runs of spaces produce no empty tokens, so "sold  a b" splits into sold, a and b.
            string[] tokens = tag.Split(
                new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            
            switch (tokens[0])
            {
                case "exp":
                {
                    onExp?.Invoke(tokens[1]);
                    break;
                }

                case "sfx":
                {
                    onSfx?.Invoke(tokens[1]);
                    break;
                }

                case "sold":
                {
                    // The third token is optional: "sold x y" passes x and y, while "sold x"
                    // passes x and null.
                    if (tokens.Length > 2)
                    {
                        onSold?.Invoke(tokens[1], tokens[2]);
                    }
                    else
                    {
                        onSold?.Invoke(tokens[1], null);
                    }

                    break;
                }

                case "unsold":
                {
                    onUnsold?.Invoke();
                    break;
                }
                
                case "mood":
                {
                    onMood?.Invoke(tokens[1]);
                    break;
                }
                
                // Unknown keywords pass on the whole original tag, not the split tokens.
                default:
                {
                    onDefault?.Invoke(tag);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes every subscriber from all six events, so later tags reach no handler until new
        /// ones are added.
        /// </summary>
        public void Clear()
        {
            onExp = null;
            onSfx = null;
            onSold = null;
            onUnsold = null;
            onMood = null;
            onDefault = null;
        }
    }
}

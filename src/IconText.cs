/*
 * Pairs a sprite with text for serialized fields; HasText is false when the text is null or empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ink.Runtime;
using Path = Lib.Path;
using C = Mivitec.Utilities;
using I = Ink.Runtime.InkList;
using UniRx;
using UniRx.Async;
using ST = Mivitec.StoryText;


namespace Mivitec{
	[System.Serializable]
	public struct IconText{
		public Sprite icon;
		public string text;
		public bool HasText => !string.IsNullOrEmpty( text );
	}
}

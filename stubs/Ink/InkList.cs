// Stands in for the ink runtime's InkList and InkListItem, mirroring inkjs lists.
using System;
using System.Collections.Generic;
using System.Linq;
using Jint;
using Jint.Native;

namespace Ink.Runtime
{
    public struct InkListItem : IEquatable<InkListItem>
    {
        public readonly string originName;
        public readonly string itemName;

        public InkListItem(string originName, string itemName)
        {
            this.originName = originName;
            this.itemName = itemName;
        }

        public string fullName => (originName ?? "?") + "." + itemName;
        public override string ToString() => fullName;
        public bool Equals(InkListItem other) => originName == other.originName && itemName == other.itemName;
        public override bool Equals(object obj) => obj is InkListItem other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(originName, itemName);
    }

    // A list read from ink keeps its inkjs list (js): changes made here are written through to it.
    public class InkList : Dictionary<InkListItem, int>
    {
        internal Story story;
        internal JsValue js;
        readonly List<string> initialOriginNames = new List<string>();

        public InkList() { }

        public InkList(InkList otherList) : base(otherList)
        {
            story = otherList.story;
            initialOriginNames.AddRange(otherList.originNames);
        }

        internal static InkList FromJs(Story story, JsValue js, JsValue items, JsValue origins)
        {
            var list = new InkList { story = story };
            var a = items.AsArray();
            for (uint i = 0; i + 2 < a.Length; i += 3)
                list.Add(new InkListItem(Story.Str(a[i]), Story.Str(a[i + 1])), (int)a[i + 2].AsNumber());
            foreach (var n in origins.AsArray()) list.initialOriginNames.Add(n.AsString());
            list.js = js;
            return list;
        }

        public List<string> originNames => initialOriginNames.Concat(Keys.Select(k => k.originName)).Where(n => n != null).Distinct().ToList();

        public void AddItem(string itemName)
        {
            if (story == null) throw new InvalidOperationException("Could not add the item " + itemName + " to a list that isn't known to a story.");
            var r = story.js.Call("addItem", story.s, story.ToJs(this), itemName);
            // A null answer from the inkjs addItem call adds nothing and raises no error, whereas
            // the ink runtime throws when the item is in none of the list's origin lists.
            if (!r.IsNull()) Add(new InkListItem(Story.Str(r.Get(0)), Story.Str(r.Get(1))), (int)r.Get(2).AsNumber());
        }

        public bool ContainsItemNamed(string itemName) => Keys.Any(k => k.itemName == itemName);

        public InkList Without(InkList listToRemove)
        {
            var result = new InkList(this);
            foreach (var item in listToRemove.Keys) result.Remove(item);
            return result;
        }

        public new void Add(InkListItem key, int value)
        {
            base.Add(key, value);
            Write(key, value);
        }

        public new int this[InkListItem key]
        {
            get => base[key];
            set
            {
                base[key] = value;
                Write(key, value);
            }
        }

        public new bool Remove(InkListItem key)
        {
            if (js != null) story.js.Call("ldel", js, key.originName, key.itemName);
            return base.Remove(key);
        }

        public new void Clear()
        {
            if (js != null) story.js.Invoke(js, "clear");
            base.Clear();
        }

        void Write(InkListItem key, int value)
        {
            if (js != null) story.js.Call("lset", js, key.originName, key.itemName, value);
        }

        public override string ToString() =>
            string.Join(", ", this.OrderBy(kv => kv.Value).ThenBy(kv => kv.Key.originName).Select(kv => kv.Key.itemName));
    }
}

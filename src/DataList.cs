using System.Collections.Generic;
using UnityEngine;

namespace Mivitec
{
    /// <summary>
    /// A singleton asset holding a list of items looked up by id.
    /// </summary>
    public abstract class DataList<TSelf, TItem> : ScriptableSingleton<TSelf>
        where TSelf : DataList<TSelf, TItem>
        where TItem : IIdentifier
    {
        public List<TItem> data = new List<TItem>();

        /// <summary>
        /// Returns null when no item has the id.
        /// </summary>
        public TItem Get(string id) => data.Find(d => d.Id == id);
    }

    /// <summary>
    /// A DataList whose items are assets of their own.
    /// </summary>
    public abstract class DataAssetList<TSelf, TItem> : DataList<TSelf, TItem>
        where TSelf : DataAssetList<TSelf, TItem>
        where TItem : ScriptableObject, IIdentifier
    {
    }
}

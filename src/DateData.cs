/*
 * Serializable date entry that pairs an id and a date type with a tint color and exposes the id
 * through IIdentifier.
 */
using System;
using UnityEngine;

namespace Mivitec
{
    [Serializable]
    public class DateData : IIdentifier
    {
        public string id;
        public DateType type;
        public Color color = Color.white; // UI tinting
        public string Id => id;
    }
}

/*
 * Lays out a row of character buttons so the selected one sits at local x 0 at full scale and
 * upright, while the others shrink to unselectedScale and keep a small random tilt. Init parents
 * the buttons and picks one tilt per button. GetTargets then fills the shared targets list with
 * one Target per button, and Layout animates each button toward its Target. Init must run before
 * GetTargets, because the tilts are read with the same index as items.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Mivitec {
    public class CharacterSelectLayoutGroup : MonoBehaviour {
        public List<CharacterSelectButton> items;
        
        public float unselectedScale;

        public float width;
        public float selectedSpacing;

        public Action<int, bool> onLayout;
        
        [Serializable] public struct Target { public Vector3 position; public Quaternion rotation; public Vector3 scale; }
        
        public List<Target> targets = new List<Target>();

        /// <summary>
        /// Tilt in degrees for each button, between -5 and 5, indexed like items. It is drawn once
        /// per Init, so a button keeps the same tilt across layouts.
        /// </summary>
        private List<float> rotations = new List<float>();
        
        public CharacterSelectLayoutGroup Init(List<CharacterSelectButton> items) {
            this.items = items;
            rotations.Clear();
            foreach (var b in items) {
                b.transform.SetParent(transform, false);
                rotations.Add(UnityEngine.Random.Range(-5f, 5f));
            }
            
            return this;
        }

        /// <summary>
        /// Each button takes width*scale along x, centred on its position, and the selected one
        /// gets selectedSpacing extra on both sides; all positions are then shifted so the selected
        /// button lands at 0. Example: width 100, unselectedScale 0.5, selectedSpacing 10, three
        /// items, selectedIndex 1 gives 25, 110, 195, which become -85, 0, 85. selectedIndex must
        /// be a valid index, or reading its position throws.
        /// </summary>
        public void GetTargets(int selectedIndex) {
            targets.Clear();
            float accumulatedWidth = 0f;
            for (int i = 0; i < items.Count; i++) {
                Target t = new Target();
                bool selected = i == selectedIndex;
                // Fires before this item's Target is built, once per item, with whether it is the
                // selected one.
                onLayout?.Invoke(i, selected);
                var scale = selected ? 1f : unselectedScale;
                t.scale = new Vector3(scale, scale, 1f);
                
                var halfWidth = width * scale * 0.5f;
                var extraWidth = selected ? selectedSpacing : 0f;
                accumulatedWidth += halfWidth + extraWidth;
                t.position = new Vector3(accumulatedWidth, 0f, 0f);
                accumulatedWidth += halfWidth + extraWidth;
                t.rotation = Quaternion.AngleAxis(selected ? 0f : rotations[i], Vector3.forward);
                targets.Add(t);
            }

            var xOff = targets[selectedIndex].position.x;
            for (int i = 0; i < targets.Count; i++) {
                var t = targets[i];
                t.position = new Vector3(t.position.x - xOff, 0f, 0f);
                targets[i] = t;
            }
        }

        public Sequence Layout(int selected, float slideDuration, float unselectedDelay) {
            GetTargets(selected);
            this.DOKill(false);
            var seq = DOTween.Sequence();
            for (int i = 0; i < items.Count; i++) {
                var item = items[i];
                var t = targets[i];
                var delay = i == selected ? 0f : unselectedDelay;
                // Rotate and scale are joined to the move, so all three start at the same delay;
                // only x is animated, and y and z stay as they are.
                seq.Insert(delay, item.transform.DOLocalMoveX(t.position.x, slideDuration))
                    .Join(item.transform.DORotate(t.rotation.eulerAngles, slideDuration))
                    .Join(item.transform.DOScale(t.scale, slideDuration));
            }

            return seq;
        }
    }
}

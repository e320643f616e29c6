/*
 * Draws a sprite as a beam from the first card's right connector to the second card's left
 * connector, and moves two sprite masks onto the cards. Show stores the cards and activates the
 * beam; Hide deactivates it.
 */
using UnityEngine;

namespace Mivitec
{
    public class Laser : MonoBehaviour
    {
        public SpriteRenderer sr;
        public Squiggler squiggler;
        public SpriteMask mask0, mask1;
        public CardView view0, view1;

        public Color Color
        {
            get => sr.color;
            set => sr.color = value;
        }
        
        public void Show(CardView view0, CardView view1)
        {
            this.view0 = view0;
            this.view1 = view1;
            
            gameObject.SetActive(true);
            mask0.gameObject.SetActive(true);
            mask1.gameObject.SetActive(true);

            // Places the beam at once instead of waiting for the next frame's Update.
            Update();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            mask0.gameObject.SetActive(false);
            mask1.gameObject.SetActive(false);
        }

        private void Update()
        {
            var point0 = view0.rightConnector.position;
            var point1 = view1.leftConnector.position;

            var distance = Vector2.Distance(point0, point1);
            sr.size = new Vector2(distance, sr.size.y);

            sr.transform.position = point0;
            var u = point1 - point0;
            // Gives the direction from start to end in degrees, converted from radians; a vector
            // pointing straight up gives 90.
            var single = 57.29578f * Mathf.Atan2(u.y, u.x);
            sr.transform.rotation = Quaternion.AngleAxis(single, Vector3.forward);

            mask0.transform.position = view0.transform.position;
            mask1.transform.position = view1.transform.position;
        }
    }
}

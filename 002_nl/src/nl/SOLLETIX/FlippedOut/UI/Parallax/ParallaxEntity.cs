/*
 * Draws one tile of a parallax layer. Init sizes the tile to 1.1 times the screen, copies the
 * layer's sprite and colour, can fit its height to the sprite's aspect ratio, and places it in the
 * layer's grid around the centre. For an animated sprite change it first clones itself so the
 * clone keeps the old picture, then swaps its own sprite and passes both rects to
 * CustomAnimations.FadeTransition. A layer without a sprite collapses the tile to zero size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace nl.SOLLETIX.FlippedOut.UI.Parallax
{
    [RequireComponent(typeof(Image))]
    public class ParallaxEntity : MonoBehaviour
    {

        Image parallaxImage;
        ParallaxManager.ParallaxLayer layer;

        RectTransform RectTransform
        {
            get
            {
                return (RectTransform)transform;
            }
        }


        /// <summary>
        /// index is the tile's cell in a grid of size cells. resize asks for the aspect-based
        /// height, and anim asks for the crossfade when the sprite differs.
        /// </summary>
        public void Init(ParallaxManager.ParallaxLayer layer, Vector2Int index, Vector2Int size, bool resize, bool anim)
        {
            this.layer = layer;

            RectTransform.sizeDelta = new Vector2(Screen.width * 1.1f, Screen.height * 1.1f);
   
            parallaxImage = GetComponent<Image>();
            
            if (layer.Sprite)
            {
                if (anim && parallaxImage.sprite != layer.Sprite)
                {
                    // The clone must be made before the sprite is replaced; otherwise it would
                    // already carry the new sprite.
                    GameObject oldElement = Instantiate(this.gameObject);
                    oldElement.transform.SetParent(this.transform.parent, false);
                    parallaxImage.sprite = layer.Sprite;
                    CustomAnimations.FadeTransition(oldElement.GetComponent<RectTransform>(), this.gameObject.GetComponent<RectTransform>());
                }
                else
                {
                    parallaxImage.sprite = layer.Sprite;
                }

                parallaxImage.color = layer.Color;

                if (resize)
                {
                    Resize();
                }
            }
            else
            {
                RectTransform.sizeDelta = new Vector2(0f, 0f);
            }

            SetPosition(index, size);
        }
       
        /// <summary>
        /// Height is the width times the sprite's height/width ratio times YScale, clamped to
        /// 0..1.1 screen heights. On a 1000x600 screen with a 500x250 sprite, 1100 / 500 * 250
        /// gives 550 at YScale 1; at YScale 2 it would be 1100, clamped to 660.
        /// </summary>
        void Resize()
        {
            RectTransform.sizeDelta = new Vector2(
                  RectTransform.sizeDelta.x,
                  Mathf.Clamp(Screen.width * 1.1f / parallaxImage.sprite.rect.width * parallaxImage.sprite.rect.height * layer.YScale, 0f, Screen.height * 1.1f)
                  );
        }

        void SetPosition(Vector2Int index, Vector2Int totalSize)
        {
            // Integer division centres the grid. For a size of 3, -3/2 is -1, so indices 0, 1 and
            // 2 map to offsets -1, 0 and 1, and the middle tile sits at the origin. Multiplying by
            // sizeDelta per axis places the tiles edge to edge.
            Vector2Int offset = new Vector2Int(-totalSize.x / 2, -totalSize.y / 2) + index;
            RectTransform.anchoredPosition = (Vector2)offset * RectTransform.sizeDelta;
        }
    }
}

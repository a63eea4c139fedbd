/*
 * Scrolls layered background images behind a moving focal point. Awake picks a camera, records the
 * focal point's position and calls InitialiseElements, which builds a layer RectTransform per
 * ParallaxLayer holding a 3x3 grid of mirrored ParallaxEntity tiles and stores them in
 * layerElements. Each Update, once a focal point and a Grid are both set, the focal point's
 * movement is measured the short way round the grid's wrap and applied to every layer, scaled by
 * the layer's speed factor. LoopingBackground then moves tiles that drift off screen to the
 * opposite side. UpdateSpriteForLayer swaps a layer's sprite on the existing tiles with a
 * crossfade.
 */
using System.Collections.Generic;
using System.Linq;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace nl.SOLLETIX.FlippedOut.UI.Parallax
{
    [RequireComponent(typeof(Canvas))]
    public class ParallaxManager : MonoBehaviour
    {


        /// <summary>
        /// Settings for one layer, also used as the key of layerElements. It overrides neither
        /// Equals nor GetHashCode, so lookups match by instance, not by equal values.
        /// </summary>
        [System.Serializable]
        public class ParallaxLayer 
        {

            [SerializeField, Tooltip("The Sprite of this backgroundLayer")]
            Sprite sprite;
            [SerializeField, Tooltip("Scale of height based on the width"), Range(0.1f, 5f)]
            float yScale;
            [SerializeField, Tooltip("The speed of the backgrounds, scales by itself for each layer"), Range(0f, 2)]
            float factor;
            [SerializeField, Tooltip("Color of the sprite image")]
            Color color;

            public ParallaxLayer(Sprite sprite, float yScale, float speedFactor, Color imageColor)
            {
                this.sprite = sprite;
                this.yScale = yScale;
                factor = speedFactor;
                color = imageColor;
            }

            public Sprite Sprite { get => sprite; }
            public float YScale { get => yScale; }
            public float SpeedFactor { get => factor; }
            public Color Color { get => color; }

            /// <summary>
            /// Changes only the stored sprite; the tiles take it up when ReplaceSprites runs, as in
            /// UpdateSpriteForLayer.
            /// </summary>
            public void UpdateSprite(Sprite sprite)
            {
                this.sprite = sprite;
            }
        }


        [SerializeField, Tooltip("Prefab for an element of parallax (a layer)"), FormerlySerializedAs("backgroundParentPrefab")]
        GameObject elementPrefab;

        public nl.SOLLETIX.FlippedOut.LevelObjects.Grid Grid { get; private set; }

        [Tooltip("the backgrounds will move related to the focalPoints position")] [SerializeField] Transform focalPoint;

        [Space(5)]
        [Header("Layers from back to front")]
        [Header("Background (Layer 0) is stretched to 1.1x screensize")]
        [SerializeField, Tooltip("ParallaxLayers from back to front"), FormerlySerializedAs("backgroundLayers")] ParallaxLayer[] layerData;

        Camera cam;
        /// <summary>
        /// Maps each layer settings instance to its layer RectTransform and its grid of tiles
        /// indexed [x, y].
        /// </summary>
        readonly Dictionary<ParallaxLayer, KeyValuePair<RectTransform, ParallaxEntity[,]>> layerElements = new Dictionary<ParallaxLayer, KeyValuePair<RectTransform, ParallaxEntity[,]>>();
        /// <summary>
        /// Index 0 governs x movement and index 1 y movement; true lets that axis move.
        /// </summary>
        readonly bool[] movementAxes = new bool[] { true, true };

        Canvas canvas;
        // Velocity without z-axis (forward) movement.
        Vector3 baseVelocity = Vector3.zero;
        /// <summary>
        /// Tiles per layer on each axis. LoopingBackground jumps a tile by exactly this many tile
        /// sizes and flips its mirroring, which keeps the alternating mirror pattern only because
        /// the count is odd.
        /// </summary>
        Vector2Int size = new Vector2Int(3, 3);

        /// <summary>
        /// Vector3.zero also means "not recorded yet" in Update.
        /// </summary>
        Vector3 previousFocalPosition = Vector3.zero;

        /// <summary>
        /// The arguments mean "clamp", so they are stored inverted: ClampMovementOnAxes(true,
        /// false) holds layers still horizontally but lets them move vertically.
        /// </summary>
        public void ClampMovementOnAxes(bool x, bool y)
        {
            movementAxes[0] = !x;
            movementAxes[1] = !y;
        }

        public void SetGrid(nl.SOLLETIX.FlippedOut.LevelObjects.Grid grid)
        {
            Grid = grid;
        }

        public void SetFocalPoint(Transform newFocalPoint)
        {
            focalPoint = newFocalPoint;
        }
        
        /// <summary>
        /// Builds the layers first if none exist yet, then returns each layer RectTransform with
        /// its speed factor in a new dictionary.
        /// </summary>
        public Dictionary<RectTransform, float> GetElementsAndSpeed()
        {
            if (layerElements.Count.Equals(0))
            {
                InitialiseElements();
            }
            
            Dictionary<RectTransform, float> elements = new Dictionary<RectTransform, float>();
            foreach (KeyValuePair<ParallaxLayer, KeyValuePair<RectTransform, ParallaxEntity[,]>> pair in layerElements)
            {
                elements.Add(pair.Value.Key, pair.Key.SpeedFactor);
            }
            
            return elements;
        }

        /// <summary>
        /// A null camera is ignored and the previous one kept. canvas is only set in Awake, so this
        /// must not be called before Awake.
        /// </summary>
        public void SetCamera(Camera newCamera)
        {
            if (newCamera == null)
                return;

            canvas.worldCamera = newCamera;
            cam = newCamera;

        }

        /// <summary>
        /// Rebuilds every layer from layerData and may be called again. It first destroys the tiles
        /// and layer objects it built before, then every other child of this object. Object.Destroy
        /// takes effect at the end of the frame, so the children are still present while these
        /// loops run.
        /// </summary>
        public void InitialiseElements()
        {
            //Destroy all background layer elements that were present.
            foreach (KeyValuePair<ParallaxLayer, KeyValuePair<RectTransform, ParallaxEntity[,]>> pair in layerElements)
            {
                if (pair.Value.Value != null)
                {
                    ParallaxEntity[,] previousEntities = pair.Value.Value;
                    int xLength = previousEntities.GetLength(0);
                    int yLength = previousEntities.GetLength(1);

                    for (int x = 0; x < xLength; x++)
                    {
                        for (int y = 0; y < yLength; y++)
                        {
                            ParallaxEntity element = previousEntities[x, y];
                            Destroy(element.gameObject);
                        }
                    }
                }
                if (pair.Value.Key != null)
                    Destroy(pair.Value.Key.gameObject);
            }
            layerElements.Clear();

            // Cleans up all other elements made in this script for this parallax background.
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            // Layers are built in layerData order, back to front. Each is a child of this canvas
            // at unit scale and the origin, sized 1.1 times the screen like its tiles.
            for (int i = 0; i < layerData.Length; i++)
            {
                ParallaxLayer layer = layerData[i];

                //Creates a new layer object.
                GameObject layerObject = new GameObject($"Layer {i}:{(layer.Sprite ? layer.Sprite.name : "noSprite")}", typeof(RectTransform));
                layerObject.transform.SetParent(transform);
                layerObject.transform.localScale = Vector3.one;
                layerObject.transform.localPosition = Vector3.zero;

                RectTransform layerRectTransform = (RectTransform)layerObject.transform;
                layerRectTransform.sizeDelta = new Vector2(Screen.width * 1.1f, Screen.height * 1.1f);

                // Mirroring flags: y flips after every tile, and at the end of each column x flips
                // and y flips once more, so with 3 rows each column restarts at true. With 3x3
                // tiles the x sign runs -,+,- across columns and the y sign -,+,- down rows, so
                // each tile is the mirror image of its neighbours.
                bool[] mirroring = { true, true };

                // Adds size x size element to the layer.
                ParallaxEntity[,] initElements = new ParallaxEntity[size.x, size.y];
                for (int x = 0; x < size.x; x++)
                {
                    for (int y = 0; y < size.y; y++)
                    {

                        // The prefab must carry a ParallaxEntity. Layer 0 keeps the full 1.1x
                        // screen size, while later layers that have a sprite get an aspect-based
                        // height; the first build never crossfades.
                        ParallaxEntity parEntity = Instantiate(elementPrefab, layerRectTransform).GetComponent<ParallaxEntity>();
                        initElements[x, y] = parEntity;

                        parEntity.name = "ParallaxEntity " + x + "-" + y;

                        RectTransform currentEntityRectTransform = (RectTransform)parEntity.transform;
       
                        currentEntityRectTransform.sizeDelta = layerRectTransform.sizeDelta;
                        // The sign multiplies the prefab's existing scale, so a prefab scale of 1
                        // becomes -1 or 1 on each axis.
                        currentEntityRectTransform.localScale = new Vector3(
                            (mirroring[0] ? -1 : 1) * currentEntityRectTransform.localScale.x,
                            (mirroring[1] ? -1 : 1) * currentEntityRectTransform.localScale.y,
                            currentEntityRectTransform.localScale.z
                        );
                        //init the backgroundSize and position and sprite
                        parEntity.Init(
                            layer,
                            new Vector2Int(x, y),
                            size,
                            (i != 0 && layer.Sprite != null),
                            false
                            );

                        mirroring[1] = !mirroring[1];
                    }
                    mirroring[0] = !mirroring[0];
                    mirroring[1] = !mirroring[1];
                }

                // Assigning by key replaces any earlier entry for the same layer instance.
                layerElements[layer] = new KeyValuePair<RectTransform, ParallaxEntity[,]>(layerRectTransform, initElements);
            }
        }

        /// <summary>
        /// layerIndex must be a valid index into layerData, and the layers must already be built,
        /// because ReplaceSprites looks the layer up in layerElements.
        /// </summary>
        public void UpdateSpriteForLayer(int layerIndex, Sprite sprite)
        {
            layerData[layerIndex].UpdateSprite(sprite);
            ReplaceSprites(layerData[layerIndex]);
        }

        /// <summary>
        /// The canvas's own camera is preferred, and the focal point is tried as a camera
        /// otherwise. If neither gives one, cam stays unset and LoopingBackground does nothing
        /// until SetCamera is called.
        /// </summary>
        void Awake()
        {
            canvas = GetComponent<Canvas>();

            //Normally this will be the right camera.
            if (canvas.worldCamera)
            {
                SetCamera(canvas.worldCamera);
            }

            //If the canvas doesn't have a camera we try the focalpoint.
            else if (focalPoint)
            {
                SetCamera(focalPoint.GetComponent<Camera>());
            }

            // Recording the position now makes the first Update see no movement.
            if (focalPoint)
            {
                previousFocalPosition = focalPoint.position;
            }
            
            InitialiseElements();
        }

        void Update()
        {
            // If there is no focal point then there is nothing to react to.
            if (!focalPoint || !Grid)
                return;
            
            //First frame gets skipped
            if (previousFocalPosition.Equals(Vector3.zero))
            {
                // A recorded position of zero counts as unset, so that frame moves nothing; a
                // focal point resting exactly at the origin is re-read the same way and also gives
                // zero movement.
                previousFocalPosition = focalPoint.position;
            }

            //Only accounts for x and y movement
            Vector2 distToTravel = Vector2.zero;

            // The current position is the start and the previous one the goal, so the result is
            // previous minus current and layers move against the focal point. A focal point moving
            // 2 units right gives -2, and a layer with speed factor 0.5 then moves 1 unit left.
            distToTravel = ShortestDistanceCurrentAndPreviousPos(focalPoint.position, previousFocalPosition);

            if (!movementAxes[0])
            {
                distToTravel.x = 0;
            }

            if (!movementAxes[1])
            {
                distToTravel.y = 0;
            }

            baseVelocity = distToTravel;

            for (int i = 0; i < layerData.Length; i++)
            {
                // Layers move in world space through transform.position. Every instance in
                // layerData must be a key in layerElements, or the lookup throws
                // KeyNotFoundException.
                layerElements[layerData[i]].Key.transform.position += baseVelocity * (layerData[i].SpeedFactor);
            }
            
            previousFocalPosition = focalPoint.position;

            LoopingBackground();
        }

        /// <summary>
        /// Moves the elements to loop the background, Fuk yeah!
        /// </summary>
        void LoopingBackground()
        {
            // Without a camera, tile visibility can't be tested, so no tile wraps.
            if (!cam)
                return;

            foreach (KeyValuePair<RectTransform, ParallaxEntity[,]> kvp in layerElements.Values)
            {   
                // Enumerating a layer's transform yields its tiles, each cast to RectTransform.
                // Tiles the camera still sees are left where they are.
                foreach (RectTransform currentElementRectTransform in kvp.Key)
                {
                    if (currentElementRectTransform.IsVisibleFrom(cam))
                        continue;

                    Vector2 toMoveToAnchor = currentElementRectTransform.anchoredPosition;
                    Vector3 toMoveToScale = currentElementRectTransform.localScale;
                    
                    // The tile's screen rect is built around its centre's screen point, with
                    // sizeDelta as its size, and compared with the canvas pixel rect. A tile jumps
                    // only when it is past an edge by more than 0.8 of its width sideways or 0.2
                    // of its height vertically.
                    Vector2 pos = RectTransformUtility.WorldToScreenPoint(cam, currentElementRectTransform.position);
                    
                    //Rect holds the pos and size of the UI element
                    Rect elementRect = new Rect(pos - (currentElementRectTransform.sizeDelta / 2), currentElementRectTransform.sizeDelta);

                    //Delta helps with jumping the element.
                    Vector2 delta = new Vector2(elementRect.width * 0.8f, elementRect.height * 0.2f);


                    // Lateral movement

                    // Right of Screen
                    if (elementRect.xMin > canvas.pixelRect.xMax + delta.x)
                    {
                        // A tile past the right edge moves left by three tile widths to the far
                        // side of the grid. Its x mirroring flips because it lands in a column of
                        // the other parity. For 1100-wide tiles the margin is 880 and the jump is
                        // 3300.
                        toMoveToAnchor.x -= size.x * elementRect.width;
                        toMoveToScale.x *= -1;
                    }
                    // Left of Screen
                    else if (elementRect.xMax < canvas.pixelRect.xMin - delta.x)
                    {
                        toMoveToAnchor.x += size.x * elementRect.width;
                        toMoveToScale.x *= -1;
                    }
                    // Top of Screen
                    if (elementRect.yMin > canvas.pixelRect.yMax + delta.y)
                    {
                        // The vertical axis works the same way, and a horizontal and a vertical
                        // jump can happen in the same frame.
                        toMoveToAnchor.y -= size.y * elementRect.height;
                        toMoveToScale.y *= -1;

                    }
                    // Bottom of Screen
                    else if (elementRect.yMax < canvas.pixelRect.yMin - delta.y)
                    {
                        toMoveToAnchor.y += size.y * elementRect.height;
                        toMoveToScale.y *= -1;
                    }

                    // Prevents setting it when there was no change.
                    if (!toMoveToAnchor.Equals(currentElementRectTransform.anchoredPosition))
                    {
                        // Scale only changes together with the position, so checking the anchor
                        // covers both.
                        currentElementRectTransform.localScale = toMoveToScale;
                        currentElementRectTransform.anchoredPosition = toMoveToAnchor;
                    }
                }

            }

        }


        /// <summary>
        /// Replace changed sprites.
        /// </summary>
        /// <param name="data"></param>
        void ReplaceSprites(ParallaxLayer data)
        {
            // data must be a key built by InitialiseElements. A layer whose sprite is now null is
            // hidden instead of re-initialised, and setting a sprite again reactivates it.
            RectTransform layerRectTransform = layerElements[data].Key;

            if (data.Sprite == null)
            {
                layerRectTransform.gameObject.SetActive(false);
                return;
            }

            layerRectTransform.gameObject.SetActive(true);
            // Renames the layer like InitialiseElements does, using its index in layerData.
            layerRectTransform.name = $"Layer {layerData.ToList().IndexOf(data)}:{data.Sprite.name}";

            for (int x = 0; x < size.x; x++)
            {
                for (int y = 0; y < size.y; y++)
                {
                    ParallaxEntity parEntity = layerElements[data].Value[x, y];

                    // Re-initialises each tile with crossfade on, resized unless this is layer 0.
                    // Init also recomputes the tile's anchoredPosition from its grid cell.
                    parEntity.Init(
                        data,
                        new Vector2Int(x, y),
                        size,
                        data.Equals(layerData[0]) ? false : true,
                        true
                        );

                }
            }
        }

        /// <summary>
        /// Calculates the shortest distance between the current position and the goal position.
        /// Returns the x and y distance.
        /// </summary>
        /// <param name="startPos">The start position.</param>
        /// <param name="goalPos">The goal position.</param>
        /// <returns></returns>
        Vector2 ShortestDistanceCurrentAndPreviousPos(Vector3 startPos, Vector3 goalPos)
        {
            // If the previous position is the goal position then the distance is 0.
            if (startPos == goalPos)
                return Vector2.zero;

            // Get the 2 directions.            
            Vector2 distance = (Vector2)(goalPos - startPos);
            // With the current position as start and the previous one as goal, forwardDistance is
            // the gap going round the wrap one way, and backwardDistance is the same gap the other
            // way. With Width 10, current x 9.5 and previous x 0.5: the direct distance is -9,
            // forward is 10 - 9.5 + 0.5 = 1, and backward is -(20 - 1) = -19.
            Vector2 forwardDistance = new Vector2(Grid.Width - startPos.x + goalPos.x, Grid.Height - startPos.y + goalPos.y);
            Vector2 backwardDistance = new Vector2(-(2 * Grid.Width - forwardDistance.x), -(2 * Grid.Height - forwardDistance.y));

            Vector2 returnVector = distance;

            // Check if another distance is shorter than the one in the backwards direction.
            float lesserDistance = Mathf.Abs(forwardDistance.x) < Mathf.Abs(backwardDistance.x) ? forwardDistance.x : backwardDistance.x;
            // The shorter of forward and backward replaces the direct distance only if it is
            // shorter still. In the example, 1 beats -9, so a jump across the grid counts as a
            // 1-unit move. For current 2 and previous 1, forward is 9 and backward -11, so the
            // direct -1 is kept.
            if (Mathf.Abs(lesserDistance) < Mathf.Abs(returnVector.x))
                returnVector.x = lesserDistance;

            // Check if another distance is shorter than the one in the backwards direction.            
            lesserDistance = Mathf.Abs(forwardDistance.y) < Mathf.Abs(backwardDistance.y) ? forwardDistance.y : backwardDistance.y;
            if (Mathf.Abs(lesserDistance) < Mathf.Abs(returnVector.y))
                returnVector.y = lesserDistance;

            return returnVector;
        }
    }
}

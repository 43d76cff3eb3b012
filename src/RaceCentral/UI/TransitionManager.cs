/*
 * Runs a full-screen tile transition that covers the screen before a scene change and uncovers it
 * afterwards. Start builds a grid of tile images once. CloseScene and OpenScene each start a
 * repeating invoke (CloseAnimation or OpenAnimation) that moves every tile's frame one step per
 * tick, ring by ring around an origin. Closing uses the tile under the mouse as the origin, moves
 * frames toward 0 and then loads the preloader scene through GoToScene. Opening uses the grid
 * centre and moves frames back up to the last graphic. The object survives scene loads, so one
 * instance runs both halves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RaceCentral.UI
{
    public class TransitionManager : MonoBehaviour
    {
        /// <summary>
        /// Grid cell whose x and y are signed offsets from the current origin tile; Frame is the
        /// index into TransitionGraphics shown by Img.
        /// </summary>
        public class Tile
        {
            public int x, y;
            public Image Img;
            public int Frame;

            public Tile(int _x, int _y, Image _img, int _frame)
            {
                x = _x;
                y = _y;
                Img = _img;
                Frame = _frame;
            }
            /// <summary>
            /// Largest of |x| and |y|, so each ring is a square outline around the origin: the
            /// origin is ring 0 and tile (-3, 2) is ring 3.
            /// </summary>
            public int Ring
            {
                get
                {
                    int vertailu = 0;

                    if (Mathf.Abs(x) > Mathf.Abs(y))
                    {
                        vertailu = Mathf.Abs(x);
                    }
                    else
                    {
                        vertailu = Mathf.Abs(y);
                    }

                    return vertailu;
                }
            }
        }

        private static TransitionManager _instance;

        /// <summary>
        /// Found lazily with FindObjectOfType on first use and cached; stays null if no
        /// TransitionManager exists.
        /// </summary>
        public static TransitionManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<TransitionManager>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Filled row by row in Start, with x changing fastest; the SetOrigo methods rely on this
        /// order when they reassign coordinates by list index.
        /// </summary>
        List<Tile> Tiles = new List<Tile>();
        Vector2 TileSize = new Vector2(24f, 24f);

        public GameObject TilePrefab, TilesParent;
        public Sprite[] TransitionGraphics;
        public Image Mask;

        /// <summary>
        /// The animations step this one ring per tick; MaxRing is its starting value for closing.
        /// </summary>
        int CurrentRing;
        int MaxRing;
        CanvasGroup cg;

        int cWidth;
        int cHeight;
        /// <summary>
        /// Makes each SetOrigo method reassign coordinates only once per animation; cleared when an
        /// animation finishes so the next one can set its own origin.
        /// </summary>
        bool Initialized;
        CloseSceneBehaviour closeBehavior;

        void Awake()
        {
            // Keeps the tiles alive through the scene load that GoToScene starts, so OpenScene can
            // uncover the next scene with the same grid.
            DontDestroyOnLoad(gameObject);

            cg = GetComponent<CanvasGroup>();
        } 

        void Start()
        {
            // Two extra tiles per axis cover partial tiles at the edges: an 800 by 600 rect gives
            // 33 + 2 = 35 columns and 25 + 2 = 27 rows, 945 tiles.
            cWidth = (int)(GetComponent<RectTransform>().rect.width / TileSize.x)+2;
            cHeight = (int)(GetComponent<RectTransform>().rect.height / TileSize.y)+2;

            int tilesAmount = (cWidth) * (cHeight);

            int xAxis = 0;
            int yAxis = 0;

            int halfX = cWidth / 2;
            int halfY = cHeight / 2;

            int startingX = halfX * -1;
            int startingY = halfY * -1;

            // MaxRing is the full tile count along the longer side, not half of it, because a
            // mouse origin at an edge makes rings as large as cWidth - 1.
            if (cWidth > cHeight)
                MaxRing = cWidth;
            else
                MaxRing = cHeight;

            for (int i = 0; i < tilesAmount; i++)
            {
                GameObject go = Instantiate<GameObject>(TilePrefab);
                go.transform.SetParent(TilesParent.transform, false);
                go.transform.localPosition = new Vector3(xAxis * TileSize.x, yAxis * TileSize.y, 0f);
                go.transform.localScale = new Vector3(1, 1, 1);

                // Every tile starts on the last graphic, which is where OpenAnimation stops and
                // where CloseAnimation counts down from; the sprite itself is not assigned here.
                Tiles.Add(new Tile(startingX + xAxis, startingY + yAxis, go.GetComponent<Image>(), TransitionGraphics.Length - 1));

                xAxis++;

                if (xAxis >= cWidth)
                {
                    xAxis = 0;
                    yAxis++;
                }
            }

            // Moves the parent by minus half the rect so the grid, laid out from (0, 0) in
            // positive steps, starts from the rect's lower-left corner.
            TilesParent.transform.localPosition = new Vector3(GetComponent<RectTransform>().rect.width / 2f * -1f, GetComponent<RectTransform>().rect.height / 2f * -1f, 0f);
        }

        void SetOrigoMouse()
        {
            if (!Initialized)
            {

                Initialized = true;
                int tilesAmount = (cWidth) * (cHeight);

                int xAxis = 0;
                int yAxis = 0;

                // The mouse's screen fraction picks the origin column and row: with the mouse at
                // 25% of the width and 35 columns, halfX is 8, so column 8 gets x = 0.
                int halfX = (int)((Input.mousePosition.x / Screen.width) * cWidth);
                int halfY = (int)((Input.mousePosition.y / Screen.height) * cHeight);

                int startingX = halfX * -1;
                int startingY = halfY * -1;

                if (cWidth > cHeight)
                    MaxRing = cWidth;
                else
                    MaxRing = cHeight;

                for (int i = 0; i < tilesAmount; i++)
                {
                    Tiles[i].x = startingX + xAxis;
                    Tiles[i].y = startingY + yAxis;
                    xAxis++;

                    if (xAxis >= cWidth)
                    {
                        xAxis = 0;
                        yAxis++;
                    }
                }
            }
        }

        void SetOrigoMiddle()
        {
            if (!Initialized)
            {

                Initialized = true;
                int tilesAmount = (cWidth) * (cHeight);

                int xAxis = 0;
                int yAxis = 0;

                int halfX = cWidth / 2;
                int halfY = cHeight / 2;

                int startingX = halfX * -1;
                int startingY = halfY * -1;

                if (cWidth > cHeight)
                    MaxRing = cWidth;
                else
                    MaxRing = cHeight;

                for (int i = 0; i < tilesAmount; i++)
                {
                    Tiles[i].x = startingX + xAxis;
                    Tiles[i].y = startingY + yAxis;
                    xAxis++;

                    if (xAxis >= cWidth)
                    {
                        xAxis = 0;
                        yAxis++;
                    }
                }
            }
        }

        /// <summary>
        /// One step per call: tiles within CurrentRing of the centre advance one frame, and the
        /// ring widens by one. Stops when every tile reaches the last frame.
        /// </summary>
        void OpenAnimation()
        {
            // Called on every tick, but only the first tick after Initialized is cleared moves the
            // origin to the centre.
            SetOrigoMiddle();

            int tilecount = 0;
            for (int i = 0; i < Tiles.Count; i++)
            {
                // Each tile moves at most one frame per tick, so a ring reaches the last graphic
                // Length - 1 ticks after CurrentRing first reaches it.
                if (Tiles[i].Ring <= CurrentRing && Tiles[i].Frame < TransitionGraphics.Length - 1)
                {
                    Tiles[i].Frame += 1;
                    Tiles[i].Img.sprite = TransitionGraphics[Tiles[i].Frame];
                }
                if(Tiles[i].Frame != TransitionGraphics.Length - 1)
                {
                    tilecount++;
                }
            }

            CurrentRing = CurrentRing + 1;

            if(tilecount == 0)
            {
                // The method name is passed as a string and must match the InvokeRepeating call in
                // OpenScene.
                CancelInvoke("OpenAnimation");
                Initialized = false;
            }
        }

        /// <summary>
        /// Counts CurrentRing down from MaxRing so the outer rings step back toward frame 0
        /// first. When all tiles are at frame 0 it stops and loads the preloader scene.
        /// </summary>
        void CloseAnimation()
        {
            // The origin moves to the tile under the mouse only on the first tick of a close.
            SetOrigoMouse();
                
            int tilecount = 0;
            for (int i = 0; i < Tiles.Count; i++)
            {
                // Outer rings step first: with MaxRing 35 and a centred origin whose largest ring
                // is 17, the first 18 ticks change nothing and ring 17 starts on tick 19. Once
                // CurrentRing goes negative, every remaining tile keeps stepping until it reaches
                // 0.
                if (Tiles[i].Ring >= CurrentRing && Tiles[i].Frame > 0)
                {
                    Tiles[i].Frame -= 1;
                    Tiles[i].Img.sprite = TransitionGraphics[Tiles[i].Frame];
                }
                if(Tiles[i].Frame != 0)
                {
                    tilecount++;
                }
            }

            CurrentRing = CurrentRing - 1;

            if(tilecount == 0)
            {
                CancelInvoke("CloseAnimation");
                Initialized = false;
                // The scene loads only after the repeating invoke is cancelled and every tile
                // shows frame 0.
                GoToScene();
            }
        }

        public void GoToScene() {
            // Releases the input blocking that CloseScene turned on, so the next scene can receive
            // clicks through this canvas.
            cg.blocksRaycasts = false;
            Mask.raycastTarget = false;
            GameManager.LoadScene(Enums.Scene.PreloaderScene, false);
        }

        public void CloseScene()
        {
            // Counting down from MaxRing makes the outermost ring for any origin the first one to
            // move.
            CurrentRing = MaxRing;
            Mask.raycastTarget = true;
            cg.blocksRaycasts = true;
            // Starts with no delay and ticks every 0.03 s while blocking raycasts, so clicks
            // cannot reach the scene being closed.
            InvokeRepeating("CloseAnimation", 0, 0.03f);
        }

        public void OpenScene()
        {
            CurrentRing = 0;
            Mask.raycastTarget = false;
            cg.blocksRaycasts = false;
            // Waits 0.2 s before the first tick, then ticks every 0.05 s.
            InvokeRepeating("OpenAnimation", 0.2f, 0.05f);
        }

        public void ResetInteractability() {
            // Turns off only the canvas group's raycast blocking; the Mask's raycastTarget is left
            // as it is.
            cg.blocksRaycasts = false;
        }
    }
}

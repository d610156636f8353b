/*
 * Builds a darkness level for each tile in the visible window of the dungeon and draws it as black
 * overlays. Each frame, UpdateDecorLights resets the window from the map, lights queued by the Add
 * methods are summed into 16.16 fixed-point values by BuildLightMap, MinimumLightForPlayer raises
 * the player's surroundings, and Draw tints one overlay per tile. lightMap holds the raw
 * fixed-point sums and readyLightMap the quantised levels 0 to 16, with -1 marking tiles that stay
 * fully black. Both arrays are indexed relative to the window origin stored by Init. The single
 * shared instance comes from GetInstance.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Dugen;

namespace   TellaNor
{
    public class LightMap
    {
        /// <summary>
        /// Shared instance, created on the first call to GetInstance.
        /// </summary>
        private static LightMap instance = null;

        //these two are public but do not set them from public
        public static int   MAX_COLORS = 17;
        /// <summary>
        /// Level forced on the tiles around the player; quantised levels below CUTOFF_LIGHT are set
        /// to 0, so the lowest lit level is 5.
        /// </summary>
        public const int    MINIMUM_LIGHT = 12;
        public const int    CUTOFF_LIGHT = 5;
        /// <summary>
        /// Capacity of lightsArray; Add calls beyond it are dropped until Clear resets the count.
        /// </summary>
        private static int  MAX_LIGHTS = 32;
        /// <summary>
        /// Represents 1.0 in 16.16 fixed point, so an intensity of 0.5 becomes 32768.
        /// </summary>
        private static int  MAX_INTENSITY = 65536;

        /// <summary>
        /// Index of the next free slot in lightsArray; only Clear resets it, so queued lights stay
        /// counted until then.
        /// </summary>
        private static int  allLights = 0;   //number of currently added lights

        //this is int[,] but we store fixed point floats like 0.169 * 65536.0f
        private int[,]  lightMap = null;

        //this is just int, what we get when we multiply 0.169 * 65536.0f and divide by 4096
        //within that structure we add all the lights together and do MINIMUM_LIGHT for PLAYER
        private int[,]  readyLightMap = null;

        //size of current rectangle we process (MUST be aligned to actiual draw position)
        private int     width = 0, height = 0;

        /// <summary>
        /// Fetched from tileTextureWrapper by ReloadResources, so it can be fetched again after
        /// content is reloaded.
        /// </summary>
        private Texture2D						tileTexture;
        private Texture2DWrapper				tileTextureWrapper;

        /// <summary>
        /// Region of the GUI texture that is stretched over each tile as the overlay; the tint
        /// colour decides how dark it looks.
        /// </summary>
        private Rectangle srcRect = new Rectangle (353, 353, 30, 30);
        /// <summary>
        /// Only Width and Height stay fixed at one sprite; Draw overwrites X and Y for every tile.
        /// </summary>
        private Rectangle destRect = new Rectangle (0, 300, DrawingSettings.spriteWidth, DrawingSettings.spriteHeight);

        //tile position (NOT pixel) when we add light source
        private int     orgX = 0, orgY = 0;

        //DungeonRectangle when we start rendering light map (in tiles)
        private int     rectX = 0, rectY = 0;

        //pixel position of the orgX, orgY
        private int     pixOrgX = 0, pixOrgY = 0;

        //pixel position of the end of rectangle
        private int     pixOffScreenX = 0, pixOffScreenY = 0;

        //simple converter - tile position (orgX, orgY) to real position pixOrgX, pixOrgY
        private int     pixOffX = 0, pixOffY = 0;

        //background light affect 0.0 - nothing, 0.8 - light black
        private int     bgLight = 0;

        /// <summary>
        /// Fixed pool of queued lights; the Add methods write the fields of the next slot in place.
        /// </summary>
        LightSource[] lightsArray = new LightSource[MAX_LIGHTS];

        private List<LightSource> lights = null;

        /// <summary>
        /// The index is the quantised light level: alpha drops by 16 per step, from 255 at level 0
        /// (fully black) to 0 at level 16, so level 12 gives alpha 63.
        /// </summary>
        public Color[] colorTable = new Color[] {
                    new Color(  0,  0,  0,  255 ),
                    new Color(  0,  0,  0,  239 ),
                    new Color(  0,  0,  0,  223 ),
                    new Color(  0,  0,  0,  207 ),
                    new Color(  0,  0,  0,  191 ),
                    new Color(  0,  0,  0,  175 ),
                    new Color(  0,  0,  0,  159 ),
                    new Color(  0,  0,  0,  143 ),
                    new Color(  0,  0,  0,  127 ),
                    new Color(  0,  0,  0,   111 ),
                    new Color(  0,  0,  0,   95 ),
                    new Color(  0,  0,  0,   79 ),
                    new Color(  0,  0,  0,   63 ),
                    new Color(  0,  0,  0,    47 ),
                    new Color(  0,  0,  0,     31 ),
                    new Color(  0,  0,  0,     15 ),
                    new Color(  0,  0,  0,     0 )	};


        /// <summary>
        /// Only GetInstance calls this; it starts with a 35 by 35 tile window at the map origin.
        /// </summary>
        LightMap()
        {
            tileTextureWrapper = ContentProxy.GetTexture2D("gui/base_gui", true);
            ReloadResources();

            Init(new DungeonRectangle(0, 0, 35, 35));
        }

        public static LightMap GetInstance()
        {
            if (instance == null) {
                instance = new LightMap();
            }
            return instance;
        }

        /// <summary>
        /// Does nothing if the wrapper is null, leaving tileTexture unchanged.
        /// </summary>
        public void ReloadResources ()
        {
            if (this.tileTextureWrapper != null) {
                tileTexture = this.tileTextureWrapper.GetTexture();
            }
        }

        //majority of time we check for 0 with this, but we can lower width/height on resize
        public void Init(DungeonRectangle rect)
        {
            // maxx and maxy are exclusive, so a rectangle from 0 to 35 gives 35 tiles.
            int testWidth   = rect.maxx - rect.x;
            int testHeight  = rect.maxy - rect.y;

            rectX = rect.x;
            rectY = rect.y;

            // Arrays are only ever grown: for a smaller window the larger arrays are kept, and all
            // loops use width and height to touch only their top-left part. Growing discards the
            // old values.
            if (testWidth != width || testHeight != height) {
                width = testWidth;
                height = testHeight;

                //initialise array
                if (lightMap == null) {
                    lightMap            = new int[width, height];
                    readyLightMap       = new int[width, height];
                    lights		        = new List<LightSource>();
                }
                //make array bigger if needed
                else if (lightMap.GetLength(0) < width || lightMap.GetLength(1) < height) {
                    //arrays automatically set to 0 (empty) on allocation
                    lightMap = new int[width, height];
                    readyLightMap = new int[width, height];
                }
            }
        }

        public int[,] GetReadyLightMap()
        {
            return readyLightMap;
        }

        //0 no light, 1 black
        public void SetBGLight(float value)
        {
            bgLight = (int)(MAX_INTENSITY * value);
        }

        /// <summary>
        /// Run this before BuildLightMap each frame: it is the only place lightMap is reset, so
        /// without it the light sums keep growing from frame to frame. It also marks the -1 tiles
        /// that BuildLightMap and Draw treat as dark.
        /// </summary>
        public void UpdateDecorLights(DungeonDrawTile[,] mapLayer, DungeonTile[,] map)
        {
            if (mapLayer == null)
                return;

            int dungeonX = rectX;
            int dungeonY = rectY;
            int mapWidth = mapLayer.GetLength(0);
            int mapHeight = mapLayer.GetLength(1);
            // readyX and readyY walk the window, while dungeonX and dungeonY walk the same tiles
            // in map coordinates, offset by rectX and rectY.
            for (int readyY = 0; readyY < height; readyY++) {
                dungeonX = rectX;
                for (int readyX = 0; readyX < width; readyX++, dungeonX++) {
                    if (dungeonY < 0 || dungeonY >= mapHeight || dungeonX < 0 || dungeonX >= mapWidth) {
                        lightMap[readyX, readyY] = 0;
                        readyLightMap[readyX, readyY] = -1;
                        continue;
                    }

                    if (map [dungeonX, dungeonY].empty || !map [dungeonX, dungeonY].visible) {
                        lightMap[readyX, readyY] = 0;
                        readyLightMap[readyX, readyY] = -1;
                        continue;
                    }

                    readyLightMap [readyX, readyY] = 0;
                    // The tile's own decor light becomes the base value. A light of 0.25 gives
                    // 16384, which on its own quantises to level 4 and is then cut to 0.
                    lightMap [readyX, readyY] = (int)(mapLayer[dungeonX, dungeonY].light * MAX_INTENSITY);
                }
                dungeonY++;
            }
        }

        public void Clear()
        {
            //arrays will be destroyed or resized in Init method

            allLights = 0;
        }

        //pos given in tile coordinates
        public void SetOrg(int orgX, int orgY)
        {
            // pixOffX and pixOffY are tile coordinates (origin plus window size) that
            // BuildLightMap uses as the far bound for accepting lights. pixOrg and pixOffScreen
            // hold the window's pixel bounds.
            this.orgX = orgX;
            this.orgY = orgY;

            pixOrgX = rectX * DrawingSettings.spriteWidth;
            pixOrgY = rectY * DrawingSettings.spriteHeight;
            pixOffX = orgX + width;
            pixOffY = orgY + height;

            pixOffScreenX = pixOrgX + width * DrawingSettings.spriteWidth;
            pixOffScreenY = pixOrgY + height * DrawingSettings.spriteHeight;
        }

        //x, y position on map of tile (indexes in DungeonTile[,])
        public void AddLightAtTile(int x, int y, float intensity)
        {
            // Once 32 lights are queued, further lights are ignored without notice.
            if (allLights == MAX_LIGHTS)
                return;

            lightsArray[allLights].intensity = (int)(intensity * MAX_INTENSITY);
            lightsArray[allLights].x = x;
            lightsArray[allLights].y = y;
            allLights++;
        }

        //x, y position on map of tile (indexes in DungeonTile[,]) DungeonPos instance
        public void AddLightAtTile(DungeonPos pos, float intensity)
        {
            // Same as the overload above, taking the tile from a DungeonPos.
            if (allLights == MAX_LIGHTS)
                return;

            lightsArray[allLights].intensity = (int)(intensity * MAX_INTENSITY);
            lightsArray[allLights].x = pos.X;
            lightsArray[allLights].y = pos.Y;
            allLights++;
        }

        //this will add light in fixed point with the position at the center of spriteWidth, spriteHeight
        public void AddLight(float x, float y, float intensity)
        {
            if (allLights == MAX_LIGHTS)
                return;

            lightsArray[allLights].intensity = (int)(intensity * MAX_INTENSITY);
            // Integer division turns the pixel position into a tile index, so every point inside a
            // sprite maps to that sprite's tile.
            lightsArray[allLights].x = (int)(x / DrawingSettings.spriteWidth);
            lightsArray[allLights].y = (int)(y / DrawingSettings.spriteHeight);
            allLights++;
        }

        public void BuildLightMap()
        {
            //fixed point!
            int distance = 0, intensity = 0, lt = 0;

            int lightX, lightY;

            // A light is used only if its tile lies between the window origin and pixOffX/pixOffY,
            // so SetOrg must run first. Lights beyond the right or bottom edge but inside that
            // bound still add light to the window.
            for (int i = 0; i < allLights; i++) {
                //alow to go off level in x direction
                if (lightsArray[i].x <= pixOffX
                    && lightsArray[i].y <= pixOffY
                    && lightsArray[i].x >= rectX
                    && lightsArray[i].y >= rectY) {

                    lightX = lightsArray[i].x - rectX;
                    lightY = lightsArray[i].y - rectY;
                    intensity = lightsArray[i].intensity;

                    for (int x = 0; x < width; x++) {
                        for (int y = 0; y < height; y++) {
                            if (readyLightMap [x, y] == -1)
                                continue;

                            distance = ((x - lightX) * (x - lightX))
                                    + ((y - lightY) * (y - lightY));

                            // Light falls off as intensity over squared tile distance, in integer
                            // math. A 1.0 light (65536) adds 32768 one diagonal step away and
                            // 16384 two tiles away. Its own tile gets the full value.
                            lt = (distance != 0 ? (intensity / distance) : intensity);

                            lightMap [x, y] += lt;
                        }
                    }
                }
            }

            for (int x = 0; x < width; x++) {
                for (int y = 0; y < height; y++) {
                    if (readyLightMap [x, y] == -1)
                        continue;

                    // Dividing by 4096 maps 1.0 to level 16, so 32768 becomes 8 and 16384 becomes
                    // 4, which the cutoff then sets to 0. The clamp to 16 keeps every level a
                    // valid colorTable index.
                    readyLightMap [x, y] = (lightMap [x, y] / 4096);
                    if (readyLightMap [x, y] > 16)
                        readyLightMap [x, y] = 16;
                    if (readyLightMap [x, y] < CUTOFF_LIGHT)
                        readyLightMap[x, y] = 0;
                }
            }
        }

        //set minimum if player is standing
        //!? here we should know that player is standing somewhere
        public void MinimumLightForPlayer(DungeonPos pos)
        {
            //get player pos related position of light map
            DungeonPos playerRelPos = new DungeonPos(pos.X - rectX, pos.Y - rectY);

            // Call this after BuildLightMap, which overwrites readyLightMap. The loops cover the 3
            // by 3 block centred on the player and skip cells outside the window.
            for (int i = playerRelPos.X - 1; i < playerRelPos.X + 2; i++) {
                for (int j = playerRelPos.Y - 1; j < playerRelPos.Y + 2; j++) {

                    //BUT from previous draw turn we can have visible tiles
                    //with negative light normally we won't fall here inside
                    //because -1 is visible but inside dark
                    if (i >= 0 && i < width && j >= 0 && j < height && readyLightMap[i, j] < MINIMUM_LIGHT) {
                        readyLightMap[i, j] = MINIMUM_LIGHT;
                    }
                }
            }
        }

        //gets DungeonRectangle in step for light map
        public void Draw(SpriteBatch batch, RenderState renderState, DungeonRectangle rect)
        {
            if (readyLightMap == null)
                return;

            // rect must have the same size as the window given to Init, because readyLightMap is
            // read from index 0 whatever rect.x and rect.y are.
            Vector2 orgPos = renderState.offsetPos;
            destRect.Y = (int)orgPos.Y + rect.y * DrawingSettings.spriteHeight + DrawingSettings.spriteHeightRest;
            int curLight = 0;

            //used to jump to beginning of each line - we
            //need to track back X on rect.X of the destination
            int orgDestRectX = (int)orgPos.X + rect.x * DrawingSettings.spriteWidth;

            // These locals hide the fields of the same name and come from the rect passed in.
            int width = rect.maxx - rect.x;
            int height = rect.maxy - rect.y;
            for (int y = 0; y < height; y++) {
                destRect.X = orgDestRectX;
                for (int x = 0; x < width; x++) {
                    curLight = readyLightMap[x, y];
                    // Level 16 means full light, so no overlay is drawn. Tiles marked -1 get an
                    // opaque black overlay, and every other level gets its colorTable tint.
                    if (curLight != 16) {
                        if (curLight == -1) {
                            batch.Draw(tileTexture, destRect, srcRect, Color.Black);
                        }
                        else {
                            //any non-zero light color allow back (MINIMUM_LIGHT, CUTOFF_LIGHT)
                            batch.Draw(tileTexture, destRect, srcRect, colorTable[curLight]);
                        }
                    }

                    destRect.X += DrawingSettings.spriteWidth;
                }
                // After each row, X goes back to the window's left edge and Y moves down one
                // sprite.
                destRect.Y += DrawingSettings.spriteHeight;
            }
        }
    }
}

/*
 * Draws a fading health bar with a shield strip as one 16-vertex Unity mesh made of four coloured
 * quads. Callers report changes through setLifebarRatio and setShieldbarRatio, which reset a
 * shared timer, and they call update every frame. update turns that timer into an alpha and then
 * rebuilds the mesh through updateMesh. move and moveTo place the bar at the given position plus
 * the type's offset, clamped inside the display bounds. The mesh and its GameObject are created
 * only in game mode and are destroyed by free, while Clone builds a copy with its own arrays and
 * mesh.
 */
using UnityEngine;

using Scene;
using Gfx;
using Math;
using Util;

namespace Game {
    public class Lifebar : SceneObject {
        /// <summary>
        /// Fade timings in the units of update's elapsedTime: fade in over 0.25 after a change,
        /// hold until 3, then fade out over 0.75, so the bar is gone 3.75 after the last change.
        /// </summary>
        private static readonly float FADE_IN_TIME = 0.25f;
        private static readonly float FADE_OUT_TIME = 0.75f;
        private static readonly float FADE_OUT_DELAY = 3f;

        /// <summary>
        /// Life ratio thresholds for the fill colour: at or above 0.6 is healthy, at or above 0.3
        /// is warning, and anything below 0.3 is danger; for example, 0.45 picks warning.
        /// </summary>
        private static readonly float HEALTHY = 0.6f;
        private static readonly float WARNING = 0.3f;

        /// <summary>
        /// The border is the inset between the background quads and the fill quads, and it is also
        /// part of the strip heights computed in updateMesh.
        /// </summary>
        internal static readonly float LIFEBAR_BORDER_SIZE = 0.5f;

        private static readonly Color LIFEBAR_SHIELD_COLOR = Base.SHIELD_GREEN;

        private static readonly Color LIFEBAR_HEALTHY_COLOR = ColorUtil.GREEN;
        private static readonly Color LIFEBAR_WARNING_COLOR = ColorUtil.YELLOW;
        private static readonly Color LIFEBAR_DANGER_COLOR = ColorUtil.RED;

        /// <summary>
        /// These are used on the edge of the health fill away from the shield strip, which gives
        /// the fill a gradient against the full colour.
        /// </summary>
        private static readonly Color LIFEBAR_HEALTHY_DARK = ColorUtil.CreatePreMultipliedColor(LIFEBAR_HEALTHY_COLOR, 0.6f);
        private static readonly Color LIFEBAR_WARNING_DARK = ColorUtil.CreatePreMultipliedColor(LIFEBAR_WARNING_COLOR, 0.6f);
        private static readonly Color LIFEBAR_DANGER_DARK = ColorUtil.CreatePreMultipliedColor(LIFEBAR_DANGER_COLOR, 0.6f);

        private static readonly Color LIFEBAR_BG_COLOR = ColorUtil.BLACK;

        // Pre-defined object data
        private LifebarType type_;
        private Vector2 pos_;
        private Vector2 displayPos_;
        private Vector2 offset_;
        private float lifeRatio_;
        private float shieldRatio_;
        /// <summary>
        /// Time since either ratio last changed; update derives alpha_ from it.
        /// </summary>
        private float timeSinceLastChange_;

        // Object attributes
        private GameObject gameObj_;
        private Mesh mesh_;

        /// <summary>
        /// Opacity of the whole bar, kept in [0,1] by update. shieldAlpha_ follows it but drops to
        /// 0 while the shield ratio is 0 or less, which hides both shield quads.
        /// </summary>
        private float alpha_;
        private float shieldAlpha_;

        /// <summary>
        /// This box holds the type's extents placed at displayPos_, and its top corners anchor
        /// every vertex in updateMesh.
        /// </summary>
        private AABBox lifebarAABB_;

        // Bounds area
        private AABBox displayBounds_;

        // Mesh vertices
        private Vector3[] vertices_;
        /// <summary>
        /// The buffers hold four quads of four vertices each: 0-3 shield background, 4-7 bar
        /// background, 8-11 shield fill, 12-15 health fill.
        /// </summary>
        private Vector2[] uvs_;
        private Color32[] colors_;
        private int[] indices_;

        /// <summary>
        ///       Lifebar's constructor - Prepares the lifebar mesh and places it at the given position
        /// </summary>
        public Lifebar(Vector2 pos, Scene.SceneType sceneType, AABBox displayBounds, LifebarType type, float shieldRatio) : base(sceneType, ZGroup.LIFEBARS, 0) {
            pos_ = pos;
            offset_ = type.offset_;
            type_ = type;
            displayBounds_ = displayBounds;
            // Shrinks the bounds by the type's extents on each side, so clamping the display
            // position in move and moveTo keeps the bar that far from the original edges.
            displayBounds_.reset(displayBounds_.l_ + type.extents_.x,
                                displayBounds_.r_ - type.extents_.x,
                                displayBounds_.t_ + type.extents_.y,
                                displayBounds_.b_ - type.extents_.y);

            lifebarAABB_.reset(Vector2Util.ZERO, type.extents_);

            lifeRatio_ = 1.0f;
            shieldRatio_ = shieldRatio;
            // Starts the timer past the full fade-out so the bar stays hidden until the first
            // ratio change, since alpha_ also starts at 0.
            timeSinceLastChange_ = FADE_OUT_DELAY + FADE_OUT_TIME + 1f;
            alpha_ = 0;
            shieldAlpha_ = 0;

            // moveTo needs lifebarAABB_ and displayBounds_ to be set first.
            moveTo(pos);

            vertices_ = new Vector3[16];
            uvs_ = new Vector2[16];
            colors_ = new Color32[16];
            // Each quad is drawn as two triangles that use its four vertices in the same corner
            // order.
            indices_ = new int[] {  0, 1, 3, 
                                    0, 3, 2,
                                    4, 5, 7,
                                    4, 7, 6,
                                    8, 9, 11,
                                    8, 11, 10,
                                    12, 13, 15,
                                    12, 15, 14
                                };

            // Every quad maps the same unit UV square.
            uvs_[0] = uvs_[4] = uvs_[8] = uvs_[12] = Vector2Util.ZERO;
            uvs_[1] = uvs_[5] = uvs_[9] = uvs_[13] = Vector2Util.UNIT_X;
            uvs_[2] = uvs_[6] = uvs_[10] = uvs_[14] = Vector2Util.UNIT_Y;
            uvs_[3] = uvs_[7] = uvs_[11] = uvs_[15] = Vector2Util.ONE;

            if(EditorUtilWrapper.IN_GAME_MODE) {
                gameObj_ = new GameObject("LifebarGameObj", typeof(MeshRenderer), typeof(MeshFilter));
                MeshRenderer meshRenderer = gameObj_.GetComponent<MeshRenderer>();
                MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();

                meshRenderer.sharedMaterial = VectorArt.WHITE_MATERIAL;
                // MeshFilter.mesh gives this filter its own mesh instance, which free destroys.
                mesh_ = meshFilter.mesh;
                updateMesh();

                setGameObjRef(gameObj_);
            }
        }

        /// <summary>
        /// Copy used by Clone. The vertex, UV, colour and index arrays are cloned so the two bars
        /// never share buffers, and the cloned GameObject's MeshFilter yields its own mesh.
        /// </summary>
        private Lifebar(Lifebar o) : base(o) {
            type_ = o.type_;

            lifeRatio_ = o.lifeRatio_;
            shieldRatio_ = o.shieldRatio_;

            pos_ = o.pos_;
            displayPos_ = o.displayPos_;
            offset_ = o.offset_;
            
            lifebarAABB_ = o.lifebarAABB_;
            displayBounds_ = o.displayBounds_;

            timeSinceLastChange_ = o.timeSinceLastChange_;

            alpha_ = o.alpha_;
            shieldAlpha_ = o.shieldAlpha_;

            vertices_ = o.vertices_.Clone() as Vector3[];
            uvs_ = o.uvs_.Clone() as Vector2[];
            colors_ = o.colors_.Clone() as Color32[];
            indices_ = o.indices_.Clone() as int[];

            gameObj_ = GameObjectUtil.CloneGameObjWithSharedMaterials(o.gameObj_);
            // When the cloned GameObject is null, mesh_ stays unset.
            if(gameObj_ != null) {
                mesh_ = gameObj_.GetComponent<MeshFilter>().mesh;
            }
            setGameObjRef(gameObj_);
        }

        /// <summary>
        /// Sets alpha from the timer. During the first 0.25 after a change, alpha rises from its
        /// current value by elapsedTime/0.25 per call. Between 0.25 and 3 it is left as is. After 3
        /// it is 1 - (t - 3)/0.75; for example, t = 3.375 gives 0.5, and any t past 3.75 clamps to
        /// 0.
        /// </summary>
        public void update(float elapsedTime) {
            timeSinceLastChange_ += elapsedTime;
            if(timeSinceLastChange_ < FADE_IN_TIME)
            {
                alpha_ += elapsedTime / FADE_IN_TIME;
            }
            else if(timeSinceLastChange_ > FADE_OUT_DELAY)
            {
                float a = (timeSinceLastChange_ - FADE_OUT_DELAY) / FADE_OUT_TIME;
                alpha_ = 1 - a;
            }

            // Clamping caps the fade-in sum at 1 and floors the fade-out at 0, which also keeps
            // the byte conversions in the colour getters within 0-255.
            alpha_ = Mathf.Clamp01(alpha_);
            shieldAlpha_ = shieldRatio_ <= 0 ? 0 : alpha_;
            updateMesh();
        }

        /// <summary>
        /// Recomputes the display position from pos_ and the offset each time, so the offset is
        /// never accumulated; moveTo does the same with an absolute position.
        /// </summary>
        public void move(Vector2 dist) {
            pos_ += dist;
            displayPos_ = (pos_ + offset_);
            displayBounds_.clampPos(ref displayPos_);
            lifebarAABB_.moveTo(displayPos_);
        }

        public void moveTo(Vector2 pos) {
            pos_ = pos;
            displayPos_ = (pos_ + offset_);
            displayBounds_.clampPos(ref displayPos_);
            lifebarAABB_.moveTo(displayPos_);
        }

        /// <summary>
        /// Clamps the ratio to [0,1] and restarts the fade only on a real change, so setting the
        /// same value every frame still lets the bar fade out.
        /// </summary>
        public void setLifebarRatio(float ratio) {
            ratio = Mathf.Clamp01(ratio);
            if(lifeRatio_ != ratio)
            {
                lifeRatio_ = ratio;
                timeSinceLastChange_ = 0;
            }
        }

        /// <summary>
        /// Uses the same rule for the shield ratio; a ratio of 0 hides the shield quads on the next
        /// update through shieldAlpha_.
        /// </summary>
        public void setShieldbarRatio(float ratio) {
            ratio = Mathf.Clamp01(ratio);
            if(shieldRatio_ != ratio)
            {
                shieldRatio_ = ratio;
                timeSinceLastChange_ = 0;
            }
        }

        public float getLifebarRatio() {
            return lifeRatio_;
        }

        // DEPRECATED: Use vertex rendering as it's less expensive and easy to transform
        public override void render(int offsetX, int offsetY) {
        }

        /// <summary>
        /// Rebuilds all 16 vertices from the box's top corners. The shield background spans
        /// height-1+border along Y, and the bar background continues for height+2*border after it.
        /// Each fill is inset by the border and stretches from its left inset corner by its ratio.
        /// </summary>
        private void updateMesh() {
            //Backgrounds
            vertices_[0]  = (Vector3)lifebarAABB_.topLeft_;
            vertices_[1]  = (Vector3)lifebarAABB_.topRight_;
            vertices_[2]  = vertices_[0] + Vector3Util.UNIT_Y * (type_.height_-1 + LIFEBAR_BORDER_SIZE);
            vertices_[3]  = vertices_[1] + Vector3Util.UNIT_Y * (type_.height_-1 + LIFEBAR_BORDER_SIZE);
            vertices_[4]  = vertices_[2];
            vertices_[5]  = vertices_[3];
            vertices_[6]  = vertices_[4] + Vector3Util.UNIT_Y * (type_.height_+2*LIFEBAR_BORDER_SIZE);
            vertices_[7]  = vertices_[5] + Vector3Util.UNIT_Y * (type_.height_+2*LIFEBAR_BORDER_SIZE);

            //Health bar
            vertices_[12] = vertices_[4] + new Vector3(1, 1, 0) * LIFEBAR_BORDER_SIZE;
            // Lerping by lifeRatio_ sets the fill's right edge: at 1 it reaches the inset right
            // side and at 0.5 it stops halfway. At 0, vertices 13 and 15 coincide with 12 and 14,
            // so the quad has no area.
            vertices_[13] = Vector3.Lerp(vertices_[12], vertices_[5] + new Vector3(-1, 1, 0) * LIFEBAR_BORDER_SIZE, lifeRatio_);
            vertices_[14] = vertices_[6] - new Vector3(-1, 1, 0) * LIFEBAR_BORDER_SIZE;
            vertices_[15] = Vector3.Lerp(vertices_[14], vertices_[7] - new Vector3(1, 1, 0) * LIFEBAR_BORDER_SIZE, lifeRatio_);

            //Shield bar
            vertices_[8]  = vertices_[0] + new Vector3(1, 1, 0) * LIFEBAR_BORDER_SIZE;
            vertices_[9]  = Vector3.Lerp(vertices_[8], vertices_[1] + new Vector3(-1, 1, 0) * LIFEBAR_BORDER_SIZE, shieldRatio_);
            // The shield fill is inset at its outer edge and sides, but not along the edge it
            // shares with the bar background.
            vertices_[10] = vertices_[2] + new Vector3(1, 0, 0) * LIFEBAR_BORDER_SIZE;
            vertices_[11] = Vector3.Lerp(vertices_[10], vertices_[3] - new Vector3(1, 0, 0) * LIFEBAR_BORDER_SIZE, shieldRatio_);

            //Set colors
            //Shield bg
            colors_[0] = colors_[1] = colors_[2] = colors_[3] = shieldBgColor_;

            //Bar bg
            colors_[4] = colors_[5] = colors_[6] = colors_[7] = bgColor_;

            //Shield
            colors_[8] = colors_[9] = colors_[10] = colors_[11] = shieldColor_;

            //Bar
            colors_[12] = colors_[13] = barColor_;
            // The two edges of the health fill get different colours, so the mesh blends between
            // the full and dark colour across it.
            colors_[14] = colors_[15] = barDarkColor_;

            //Update mesh
            mesh_.Clear();
            mesh_.vertices = vertices_;
            mesh_.colors32 = colors_;
            mesh_.triangles = indices_;
            mesh_.uv = uvs_;
        }

        private Color32 bgColor_ {
            get {
                Color32 color = LIFEBAR_BG_COLOR;
                // The alpha byte is alpha_ * 255 truncated; for example, 0.5 gives 127.
                color.a = (byte)(alpha_ * 255);
                return color;
            }
        }

        private Color32 shieldBgColor_ {
            get {
                Color32 color = LIFEBAR_BG_COLOR;
                color.a = (byte)(shieldAlpha_ * 255);
                return color;
            }
        }

        private Color32 shieldColor_ {
            get {
                Color32 color = LIFEBAR_SHIELD_COLOR;
                color.a = (byte)(shieldAlpha_ * 255);
                return color;
            }
        }

        /// <summary>
        /// Picks the fill colour by checking the thresholds from healthy down, then applies the bar
        /// alpha; for example, a ratio of 0.3 gives warning and 0.29 gives danger.
        /// </summary>
        private Color32 barColor_ {
            get {
                Color32 color = LIFEBAR_DANGER_COLOR;

                if (lifeRatio_ >= HEALTHY) {
                    color = LIFEBAR_HEALTHY_COLOR;
                } else if(lifeRatio_ >= WARNING) {
                    color = LIFEBAR_WARNING_COLOR;
                }
                color.a = (byte)(alpha_ * 255);

                return color;
            }
        }

        private Color32 barDarkColor_ {
            get {
                Color32 color = LIFEBAR_DANGER_DARK;

                if(lifeRatio_ >= HEALTHY) {
                    color = LIFEBAR_HEALTHY_DARK;
                } else if(lifeRatio_ >= WARNING) {
                    color = LIFEBAR_WARNING_DARK;
                }
                color.a = (byte)(alpha_ * 255);

                return color;
            }
        }

        public override object Clone() {
            return new Lifebar(this);
        }

        /// <summary>
        /// Runs base.free first, then in game mode destroys the mesh and GameObject this bar
        /// created.
        /// </summary>
        public override void free() {
            base.free();

            if(EditorUtilWrapper.IN_GAME_MODE) {
                UnityEngine.Object.Destroy(mesh_);
                UnityEngine.Object.Destroy(gameObj_);
                gameObj_ = null;
            }
        }
    }
}

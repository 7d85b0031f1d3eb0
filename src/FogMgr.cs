/*
 * Keeps a fog-of-war mask: a small texture with one texel per eight world units, stretched over a
 * quad that covers the scene bounds. setBounds must run before render, because it builds the
 * texture, its pixel buffer and the quad mesh. Light sources are held both in a collision
 * broadphase, which answers hasLight queries, and in a circular linked list, which update and
 * render walk. A second list, the limbo, is drawn as well and is the one that free releases. Each
 * render refills the buffer with fog colour, cuts a soft transparent circle for every light near
 * the view, then uploads the texture.
 */
using System;
using UnityEngine;
using Util;
using Collision;
using Loading;
using Scene;
using Gfx;

namespace Game
{
    public class FogMgr : SceneObject
    {
        private static UnityEngine.Shader DEFAULT_SHADER = UnityEngine.Shader.Find("Sprites/Default");

        /// <summary>
        /// World units per mask texel; the game object is scaled by this so a quad measured in
        /// texels covers world space.
        /// </summary>
        private static readonly float MASK_SCALE_FACTOR = 8f;
        public static readonly float FOG_BLUR_RADIUS = 3f * 16f;
        public static readonly float SHADOW_WARNING_RADIUS = FOG_BLUR_RADIUS * 0.3f;

        /// <summary>
        /// Blur width in texels, set at the end of the constructor: (int)(48 / 8 + 0.5) = 6.
        /// </summary>
        internal int blurRadius_;
        /// <summary>
        /// Result slot written by hasLightCheck during a broadphase query and read back by hasLight
        /// once the query returns.
        /// </summary>
        private bool hasLight_;
        private bool enabled_;

        private UnityEngine.Color32 fogColor_;
        /// <summary>
        /// The fog colour with alpha 0; DrawBlurredCircle writes its RGB and scales only its alpha.
        /// </summary>
        private UnityEngine.Color32 maskColor_;

        private UnityEngine.Color32[] pixels_;
        private UnityEngine.Texture2D mask_;

        private UnityEngine.GameObject gameObj_;
        private UnityEngine.MeshRenderer renderer_;
        private UnityEngine.Mesh mesh_;

        private Math.AABBox bounds_ = new Math.AABBox();
        private Collision.CollisionPoly collRect_ = new Collision.CollisionPoly(0, 0, 0, 0);
        
        /// <summary>
        /// Sentinels of circular lists: an empty list's sentinel links to itself, so every walk
        /// stops when it gets back to the sentinel.
        /// </summary>
        private readonly LightSource lightSourceList_ = LightSource.DUMMY;
        private readonly LightSource lightSourceLimbo_ = LightSource.DUMMY;

        private readonly Collision.Broadphase<LightSource> lightSources_ = new CollisionTree<LightSource>(false);
        private readonly Collision.CollisionPoint queryShape_ = new Collision.CollisionPoint(Math.Vector2Util.ZERO);

        public FogMgr(SceneType sceneType)
            : this(sceneType, Util.ColorUtil.BLACK)
        {
        }

        public FogMgr(SceneType sceneType, UnityEngine.Color fogColor)
            : base(sceneType, ZGroup.FOG_OF_WAR)
        {
            enabled_ = true;

            gameObj_ = new UnityEngine.GameObject("FogMgr", typeof(UnityEngine.MeshRenderer), typeof(UnityEngine.MeshFilter));
            renderer_ = gameObj_.GetComponent<UnityEngine.MeshRenderer>();
            gameObj_.transform.localScale = new UnityEngine.Vector3(MASK_SCALE_FACTOR, MASK_SCALE_FACTOR, 0);
            gameObj_.transform.localPosition = new UnityEngine.Vector3(-blurRadius_, -blurRadius_, 0);

            renderer_.material = new UnityEngine.Material(DEFAULT_SHADER);
            renderer_.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer_.receiveShadows = false;

            setGameObjRef(gameObj_);

            fogColor_ = fogColor;
            maskColor_ = fogColor;
            maskColor_.a = 0;
            blurRadius_ = (int) (FOG_BLUR_RADIUS / MASK_SCALE_FACTOR + 0.5f);
        }

        public void setBounds(Math.AABBox bounds)
        {
            setBounds(bounds, getSceneType(), null);
        }

        public void setBounds(Math.AABBox bounds, SceneType sceneType)
        {
            setBounds(bounds, sceneType, null);
        }

        public void setBounds(Math.AABBox bounds, SceneType sceneType, ZGroup zGroup)
        {
            // Associate with the scene!
            setSceneType(sceneType);
            // Registers with the scene only once, so calling setBounds again does not add this
            // object twice.
            if (!inScene())
            {
                SceneMgr.Instance.addSceneObject(this);
            }
            if (zGroup == null)
            {
                setZGroup(ZGroup.FOG_OF_WAR);
            }
            else
            {
                setZGroup(zGroup);
            }

            bounds_ = bounds;
            // Texels needed to cover the bounds plus margin, e.g. width 160: 160 / 8 = 20, + 0.5 =
            // 20.5, ceil gives 21, + 1 gives 22.
            int texWidth = 1 + UnityEngine.Mathf.CeilToInt(bounds.width_    / MASK_SCALE_FACTOR + 0.5f);
            int texHeight = 1 + UnityEngine.Mathf.CeilToInt(bounds.height_  / MASK_SCALE_FACTOR + 0.5f);

            mask_ = new UnityEngine.Texture2D(texWidth, texHeight, UnityEngine.TextureFormat.ARGB32, false);
            pixels_ = mask_.GetPixels32();

            // Starts fully black until the first render fills in the fog colour and lights.
            pixels_.Reset(Util.ColorUtil.BLACK);
            mask_.SetPixels32(pixels_);
            mask_.Apply();

            UnityEngine.MeshFilter meshFilter;
            // The mesh is fetched once; later setBounds calls rewrite the same mesh's vertices.
            if (mesh_ == null)
            {
                meshFilter = gameObj_.GetComponent<UnityEngine.MeshFilter>();
                mesh_ = meshFilter.mesh;
            }
            // Quad corners in texel units, reaching one texel past each side; the transform's
            // scale of 8 turns them into world units.
            UnityEngine.Vector3[] meshVertices = new UnityEngine.Vector3[] {
				new UnityEngine.Vector3(-1,				-1,			0),
				new UnityEngine.Vector3(texWidth,		-1,			0),
				new UnityEngine.Vector3(-1,				texHeight,	0),
				new UnityEngine.Vector3(texWidth,		texHeight,	0)
			};
            mesh_.vertices = meshVertices;

            int[] meshTriangles = new int[] { 0, 1, 2, 2, 1, 3 };
            mesh_.triangles = meshTriangles;

            // Maps the quad's corners to the texture's corners, in the same order as the vertices.
            UnityEngine.Vector2[] meshUV = new UnityEngine.Vector2[] {
				Math.Vector2Util.ZERO,
				Math.Vector2Util.UNIT_X,
				Math.Vector2Util.UNIT_Y,
				Math.Vector2Util.ONE
			};
            mesh_.uv = meshUV;
        }

        public void update(float elapsedTime)
        {
            LightSource lSrc = lightSourceList_.next_;
            while (lSrc != lightSourceList_)
            {
                lSrc.update(elapsedTime);

                lSrc = lSrc.next_;
            }
        }

        public LightSource createLightSource(UnityEngine.Vector2 pos, float radius)
        {
            LightSource lightSource = new LightSource(pos, radius, this);
            lightSources_.addObject(lightSource);
            // Inserting before the sentinel appends at the tail, so update and render visit lights
            // in creation order.
            lightSourceList_.addBefore(lightSource);
            return lightSource;
        }

        public void toggle()
        {
            enabled_ = !enabled_;

            setVisible(enabled_);
        }

        public void setEnabled(bool enabled)
        {
            enabled_ = enabled;

            setVisible(enabled_);
        }

        public bool hasLight(UnityEngine.Vector2 pos)
        {
            // Must be cleared first, since the callback can only set it to true.
            hasLight_ = false;

            queryShape_.reset(pos);
            lightSources_.onCondCollisions(queryShape_, hasLightCheck);

            return hasLight_;
        }

        public bool hasLight(Collision.CollisionShape queryShape)
        {
            hasLight_ = false;

            lightSources_.onCondCollisions(queryShape, hasLightCheck);

            return hasLight_;
        }

        private bool hasLightCheck(LightSource lSrc)
        {
            // Any single overlapping light is enough, so the callback just records the hit; its
            // false return is handed back to onCondCollisions.
            hasLight_ = true;
            return false;
        }

        public override void render(int offsetX, int offsetY)
        {
            if (!enabled_)
                return;

            UnityEngine.Vector2 off = new UnityEngine.Vector2(offsetX, offsetY);

            // Each frame starts from full fog, so circles drawn in earlier frames do not linger.
            pixels_.Reset(fogColor_);

            // The visible rectangle in light coordinates, grown by the blur radius on every side,
            // so a light just off screen whose soft edge reaches into view is still drawn.
            collRect_.reset(
                -offsetX - FOG_BLUR_RADIUS,
                -offsetX + bounds_.width_ + FOG_BLUR_RADIUS,
                -offsetY - FOG_BLUR_RADIUS,
                -offsetY + bounds_.height_ + FOG_BLUR_RADIUS
            );

            LightSource lightSource;
            bool collidesWithPoly;
            
            lightSource = lightSourceList_.next_;
            while (lightSource != lightSourceList_)
            {
                collidesWithPoly = lightSource.collidesWithPoly(collRect_);
                if (collidesWithPoly)
                {
                    // Shifted by the render offset and divided by 8 to get texel coordinates
                    // within the mask.
                    DrawBlurredCircle(pixels_,
                        (lightSource.pos_ + off) / MASK_SCALE_FACTOR,
                        lightSource.renderRadius_ / MASK_SCALE_FACTOR,
                        blurRadius_,
                        maskColor_, mask_.width, mask_.height);
                }
                lightSource = lightSource.next_;
            }
            
            lightSource = lightSourceLimbo_.next_;
            while (lightSource != lightSourceLimbo_)
            {
                collidesWithPoly = lightSource.collidesWithPoly(collRect_);
                if (collidesWithPoly)
                {
                    DrawBlurredCircle(pixels_,
                        (lightSource.pos_ + off) / MASK_SCALE_FACTOR,
                        lightSource.renderRadius_ / MASK_SCALE_FACTOR,
                        blurRadius_,
                        maskColor_, mask_.width, mask_.height);
                }
                lightSource = lightSource.next_;
            }

            // Uploaded once after all circles are drawn rather than per light.
            mask_.SetPixels32(pixels_);
            mask_.Apply();

            renderer_.material.mainTexture = mask_;
            // Moves the quad opposite to the offset, matching the shift applied to light
            // positions.
            gameObj_.transform.localPosition = -off;
        }

        public static void DrawBlurredCircle(UnityEngine.Color32[] pixels, UnityEngine.Vector2 center, float radius, float blurRadius, UnityEngine.Color32 color, int texWidth, int texHeight)
        {
            // The rounded-up outer radius, squared, bounds the horizontal span of each row.
            float radiusMaxSqr = Math.MathUtil.Square(UnityEngine.Mathf.Ceil(radius + blurRadius));

            // Alpha ramps from 0 to 1 across a band twice the blur radius wide, ending at radius +
            // blurRadius.
            float blurInterval = 2.0f * blurRadius;

            int centerY = (int)center.y;
            int centerX = (int)center.x;
            // The row range is clamped to the texture so rows off the top or bottom are never
            // indexed.
            int minY = UnityEngine.Mathf.FloorToInt(UnityEngine.Mathf.Max(0, centerY - radius - blurRadius));
            int maxY = UnityEngine.Mathf.CeilToInt(UnityEngine.Mathf.Min(centerY + radius + blurRadius, texHeight - 1));
            int maxX = texWidth - 1;

            float maxRadius = radius + blurRadius;

            int tmpTexY;
            int sgndYFromCenter;
            float yFromCenterSqr;
            float tmpTexX;
            float xFromCenter;
            int minX, maxX_;
            int currTex;
            int texX;

            float adist;
            float alpha;

            UnityEngine.Color32 currColor;
            float oldAlpha;

            for (tmpTexY = minY; tmpTexY <= maxY; tmpTexY++)
            {
                sgndYFromCenter = centerY - tmpTexY;
                yFromCenterSqr = sgndYFromCenter * sgndYFromCenter;
                // Half-width of the circle on this row by Pythagoras; Max(0, ...) keeps the root
                // defined where the row lies outside the circle.
                tmpTexX = UnityEngine.Mathf.Sqrt(UnityEngine.Mathf.Max(0, radiusMaxSqr - sgndYFromCenter * sgndYFromCenter));

                // Start of this row in the flat row-major buffer.
                currTex = texWidth * tmpTexY;

                minX = UnityEngine.Mathf.FloorToInt(UnityEngine.Mathf.Max(0, centerX - tmpTexX));
                maxX_ = UnityEngine.Mathf.CeilToInt(UnityEngine.Mathf.Min(centerX + tmpTexX, maxX));

                for (texX = minX; texX <= maxX_; texX++)
                {
                    xFromCenter = texX - centerX;

                    alpha = UnityEngine.Mathf.Sqrt(xFromCenter * xFromCenter + yFromCenterSqr);
                    adist = maxRadius - alpha;
                    // With radius 10 and blur 6, maxRadius is 16 and the band is 12: distance 4
                    // gives 0, distance 10 gives 0.5, distance 16 or more gives 1 (left
                    // unchanged).
                    alpha = 1 - (adist / blurInterval);
                    alpha = UnityEngine.Mathf.Clamp01(alpha);

                    currColor = pixels[currTex + texX];
                    oldAlpha = currColor.a;
                    // Multiplying by the old alpha means overlapping lights only ever make a texel
                    // more transparent; oldAlpha is at most 255, so the product fits in a byte.
                    color.a = (byte)(alpha * oldAlpha);

                    pixels[currTex + texX] = color;
                }
            }
        }

        public override void free()
        {
            base.free();

            if (mesh_ != null)
            {
                // Reading MeshFilter.mesh gave this object its own mesh instance, so it is
                // destroyed along with the game object.
                UnityEngine.Object.Destroy(mesh_);
            }
            UnityEngine.Object.Destroy(gameObj_);

            // Step to the next node before freeing the previous one, because free() unlinks the
            // node it frees.
            LightSource light = lightSourceLimbo_.next_;
            // Only the limbo list's lights are freed here.
            while (light != lightSourceLimbo_)
            {
                light = light.next_;

                light.prev_.free();
            }
        }
    }
}

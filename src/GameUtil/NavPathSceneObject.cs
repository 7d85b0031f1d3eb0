/*
 * Draws a navigation path as a ribbon mesh of fixed width, with color pulses that travel along it
 * over time. In game mode the constructor creates a Unity GameObject with a renderer and mesh and
 * stores the path points and a color table. update only advances a clock. Each render call runs
 * updateVerts, which walks the points and emits pairs of edge vertices with pulse colors, then
 * turns every four vertices into two triangles. Colors are looked up by the pair of point types at
 * a segment's ends and scaled by alpha_. free destroys the meshes and the GameObject.
 */
using Gfx;
using Math;
using Nav;
using Scene;
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace GameUtil
{
    public class NavPathSceneObject : SceneObject
    {
        /// <summary>
        /// Each access builds a new, empty instance through the private parameterless constructor,
        /// with no GameObject, mesh or path.
        /// </summary>
        public static NavPathSceneObject DUMMY { get { return new NavPathSceneObject(); } }

        public static readonly float LINE_WIDTH = 3.0f;
        /// <summary>
        /// Pulses repeat every PULSE_LENGTH units along the path and move one PULSE_LENGTH every
        /// PULSE_DURATION seconds, about 66.7 units per second.
        /// </summary>
        public static readonly float PULSE_LENGTH = 200f;
        public static readonly float PULSE_DURATION = 3.0f;
        /// <summary>
        /// Indexed by a segment's starting point type, this stretches the pulse spacing on that
        /// segment; for type value 1 the fronts are 15 times farther apart.
        /// </summary>
        public static readonly float[] SPD_MODIFIERS = new float[] { 1.0f, 15.0f };

        /// <summary>
        /// Cleared and refilled by every updateVerts call. render reads them four at a time, two
        /// edge pairs per quad.
        /// </summary>
        private List<Vector2> vertPositions_ = new List<Vector2>();
        private List<Color32> vertColors_ = new List<Color32>();

        /// <summary>
        /// Table of segment colors indexed by SIZE × (start point type) + (end point type).
        /// startColors_ is the color reached at a pulse front and endColors_ the color just behind
        /// it.
        /// </summary>
        private Color[] startColors_ = new Color[MathUtil.Square((int)NavPathPointType.SIZE)];
        private Color[] endColors_ = new Color[MathUtil.Square((int)NavPathPointType.SIZE)];

        /// <summary>
        /// currTime_ only grows through update. offsetRatio_ shifts the pulse phase by that
        /// fraction of PULSE_LENGTH.
        /// </summary>
        private float currTime_ = 0f;
        private float offsetRatio_ = 0f;
        private float alpha_ = 0f;

        private List<NavPathPoint> navPoints_;
        private GameObject gameObj_;
        private Mesh mesh_;

        public NavPathSceneObject(NavGridPath navPath, SceneType sceneType, float offsetRatio, Color pathColor)
            : base(sceneType)
        {
            // The GameObject and mesh exist only in game mode, and render writes to mesh_, so
            // render depends on that mode.
            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                gameObj_ = new GameObject("NavPathSceneObject", typeof(MeshRenderer), typeof(MeshFilter));
                var renderer = gameObj_.GetComponent<Renderer>();
                var meshFilter = gameObj_.GetComponent<MeshFilter>();
                // Reading MeshFilter.mesh gives this filter its own mesh instance, which free
                // later destroys.
                mesh_ = meshFilter.mesh;

                renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = false;
                setGameObjRef(gameObj_);
            }

            offsetRatio_ = offsetRatio;
            // updateVerts reads indices 0 and 1 unconditionally, so the path needs at least two
            // points.
            navPoints_ = navPath.getPathPoints();
            setColor(pathColor);
        }

        /// <summary>
        /// Used by Clone. It copies the timing, alpha and offset and, in game mode, duplicates the
        /// GameObject with Instantiate.
        /// </summary>
        private NavPathSceneObject(NavPathSceneObject o)
            : base(o)
        {
            currTime_ = o.currTime_;
            alpha_ = o.alpha_;
            offsetRatio_ = o.offsetRatio_;

            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                // This will clone all the child objects too.
                gameObj_ = UnityEngine.Object.Instantiate(o.gameObj_);
                MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
                // Reading .mesh on the duplicated filter gives the clone its own mesh instance to
                // rebuild.
                mesh_ = meshFilter.mesh;
                setGameObjRef(gameObj_);
            }
        }

        private NavPathSceneObject()
            : base()
        {}

        public void setColor(Color color)
        {
            int numTypes = NavPathPointType.SIZE.val_;
            startColors_[numTypes * (int)NavPathPointType.NORMAL + (int)NavPathPointType.NORMAL] = ColorUtil.CreateColor(color, 0.5f);
            startColors_[numTypes * (int)NavPathPointType.NORMAL + (int)NavPathPointType.PORTAL_OPEN] = ColorUtil.CreateColor(color, 0.5f);
            startColors_[numTypes * (int)NavPathPointType.PORTAL_OPEN + (int)NavPathPointType.NORMAL] = ColorUtil.CreateColor(color, 0.5f);
            // A segment between two PORTAL_OPEN points uses lightened orange instead of the path
            // color.
            startColors_[numTypes * (int)NavPathPointType.PORTAL_OPEN + (int)NavPathPointType.PORTAL_OPEN] = ColorUtil.CreateColor(ColorUtil.LightenedCopy(ColorUtil.ORANGE, 0.15f), 0.5f);
            // End colors are start entries 0 to 3 darkened by 0.67, with 0.0167 as CreateColor's
            // second argument.
            endColors_[0] = ColorUtil.CreateColor(ColorUtil.DarkenedCopy(startColors_[0], 0.67f), 0.0167f);
            endColors_[1] = ColorUtil.CreateColor(ColorUtil.DarkenedCopy(startColors_[1], 0.67f), 0.0167f);
            endColors_[2] = ColorUtil.CreateColor(ColorUtil.DarkenedCopy(startColors_[2], 0.67f), 0.0167f);
            endColors_[3] = ColorUtil.CreateColor(ColorUtil.DarkenedCopy(startColors_[3], 0.67f), 0.0167f);
        }

        public void setAlpha(float alpha)
        {
            // Clamped to [0, 1]; updateVerts multiplies the alpha of every start and end color by
            // this value.
            alpha_ = Mathf.Clamp01(alpha);
        }

        public float getAlpha()
        {
            return alpha_;
        }

        public void update(float elapsedTime)
        {
            // Only advances the pulse clock; the geometry is rebuilt in render.
            currTime_ += elapsedTime;
        }

        public void applyNavPath(NavGridPath path)
        {
            // Replaces the point list; the next render builds its geometry from the new points.
            navPoints_ = path.getPathPoints();
        }

        public override void render(int offsetX, int offsetY)
        {
            updateVerts();
            int numVerts = vertPositions_.Count;
            Vector2[] posArray = vertPositions_.ToArray();
            Vector3[] verts3D = PolygonUtil.To3D(posArray);
            Color32[] colors = vertColors_.ToArray();
            // Every four vertices (a pair at one end of a quad, then a pair at the other end)
            // become the triangles (i+2, i+3, i+1) and (i+2, i, i+1). For example, 8 vertices give
            // 12 indices.
            int[] tris = new int[(numVerts / 4) * 6];
            int triIndex = -1;
            for (int i = 0; i < numVerts; i += 4)
            {
                tris[++triIndex] = i + 2;
                tris[++triIndex] = i + 3;
                tris[++triIndex] = i + 1;
                tris[++triIndex] = i + 2;
                tris[++triIndex] = i;
                tris[++triIndex] = i + 1;
            }
            // Clearing first lets the vertex count shrink between frames without the old triangle
            // indices pointing past the new vertex array.
            mesh_.Clear();
            mesh_.vertices = verts3D;
            mesh_.triangles = tris;
            // UVs are the raw 2D positions.
            mesh_.uv = posArray;
            mesh_.colors32 = colors;
        }

        /// <summary>
        /// Walks the path one segment at a time. It emits an edge pair at each segment end and two
        /// coincident pairs at each pulse front, so color ramps from endColor up to startColor
        /// across a pulse and jumps back at the front.
        /// </summary>
        private void updateVerts()
        {
            vertPositions_.Clear();
            vertColors_.Clear();

            // Calculates the amount of perc that has been emitted from previous elements at the start
            float remainingLength = PULSE_LENGTH * (currTime_ % PULSE_DURATION) / PULSE_DURATION;
            // remainingLength is the distance from the path start to the first pulse front. For
            // example, currTime_ 4.5 gives 200 × 1.5 / 3 = 100, and offsetRatio_ 0.25 makes it
            // (100 + 50) % 200 = 150. Because it grows with time, the fronts move forward along
            // the path.
            remainingLength = (remainingLength + PULSE_LENGTH * offsetRatio_) % PULSE_LENGTH;

            // Calculate offsets
            float halfWidth = LINE_WIDTH * 0.5f;
            Vector2 start;
            Vector2 mid;
            Vector2 end;
            Vector2 curr;
            Vector2 prevDir;
            Vector2 nextDir;

            // Initial positions
            bool wasCondensed = false;
            bool midCondensed = false;
            start = navPoints_[0].getPosition();
            mid = navPoints_[1].getPosition();
            prevDir = start - mid;
            prevDir.Normalize();
            nextDir = mid - start;
            Vector2 parallelOffset, lerpedOffset, endOffset;
            float length = nextDir.magnitude;
            nextDir.Normalize();
            float initialLength;

            // Prevs
            NavPathPointType prevType = navPoints_[0].getType();
            NavPathPointType nextType = navPoints_[1].getType();
            int index = (int)NavPathPointType.SIZE * (int)prevType + (int)nextType;
            Color startColor = startColors_[index];
            Color endColor = endColors_[index];
            startColor.a *= alpha_;
            endColor.a *= alpha_;

            // Do first point. It's so messy!
            parallelOffset = nextDir.PerpCopy();
            parallelOffset *= halfWidth;
            vertPositions_.Add(start - parallelOffset);
            vertPositions_.Add(start + parallelOffset);
            // Color at a point is lerp(endColor, startColor, 1 − remaining / PULSE_LENGTH): a full
            // PULSE_LENGTH before a front it is endColor, and at the front it is startColor.
            Color curColor = ColorUtil.LerpColor(endColor, startColor, 1f - remainingLength / PULSE_LENGTH);
            vertColors_.Add(curColor);
            vertColors_.Add(vertColors_.Last());
            prevType = nextType;
            prevDir = nextDir;

            // Subsequent points
            int numNavPoints = navPoints_.Count;
            // Each pass finishes segment start→mid and its joint with mid→end. With only two
            // points the loop is skipped, and the block after it draws the single segment.
            for (int i = 2; i < numNavPoints; ++i)
            {
                nextType = navPoints_[i].getType();
                end = navPoints_[i].getPosition();
                nextDir = end - mid;
                float nextLength = nextDir.magnitude;
                nextDir.Normalize();
                var borderOffset = GetBorderOffset(prevDir, nextDir, halfWidth);
                midCondensed = borderOffset.wasWeird_;
                endOffset = borderOffset.offset_;
                curr = start;
                initialLength = length;

                // Go ahead and normalize this based on spd multipliers of each point.
                remainingLength *= SPD_MODIFIERS[(int)prevType];

                // Depending on angle of approach, the direction of the line could be flipped
                if (prevDir == -nextDir)
                {
                    // At an exact reversal the joint offset is negated for this segment's closing
                    // pair and for the opening pair at mid. It is negated back before it becomes
                    // the next segment's start offset.
                    endOffset = -endOffset;
                }

                // After a joint that GetBorderOffset flagged, the two vertices of the pair just
                // emitted at that joint are swapped before this segment continues.
                if (wasCondensed)
                {
                    // Swap last two attributes
                    Vector2 tempVec2 = vertPositions_.Last();
                    vertPositions_[vertPositions_.Count - 1] = vertPositions_[vertPositions_.Count - 2];
                    vertPositions_[vertPositions_.Count - 2] = tempVec2;
                }

                // Each pulse front on this segment adds two coincident pairs: the startColor pair
                // closes the current quad and the endColor pair opens the next. Edge offsets blend
                // from parallelOffset at the segment start to endOffset at its end, by the
                // fraction of length still left.
                while (length > remainingLength)
                {
                    length -= remainingLength;
                    curr += prevDir * remainingLength;
                    lerpedOffset = Vector2Util.Lerp(endOffset, parallelOffset, length / initialLength);
                    vertPositions_.Add(curr - lerpedOffset);
                    vertPositions_.Add(curr + lerpedOffset);
                    vertColors_.Add(startColor);
                    vertColors_.Add(startColor);
                    vertPositions_.Add(curr - lerpedOffset);
                    vertPositions_.Add(curr + lerpedOffset);
                    vertColors_.Add(endColor);
                    vertColors_.Add(endColor);

                    // Fronts after the first are a full pulse apart, stretched by this segment's
                    // speed modifier.
                    remainingLength = PULSE_LENGTH * SPD_MODIFIERS[(int)prevType];
                }
                // Leftover distance carries into the next segment, converted back to unscaled
                // units. For example, 150 remaining on a 100-long segment with modifier 1 leaves
                // 50.
                remainingLength -= length;
                remainingLength /= SPD_MODIFIERS[(int)prevType];

                curColor = ColorUtil.LerpColor(endColor, startColor, 1f - remainingLength / PULSE_LENGTH);

                // Finish line
                curr += prevDir * length;
                // The closing pair at mid uses this segment's colors, and the opening pair right
                // after it uses the next segment's colors, so color can change at a joint.
                vertPositions_.Add(mid - endOffset);
                vertPositions_.Add(mid + endOffset);
                vertColors_.Add(curColor);
                vertColors_.Add(curColor);

                index = (int)NavPathPointType.SIZE * (int)prevType + (int)nextType;
                startColor = startColors_[index];
                endColor = endColors_[index];
                startColor.a *= alpha_;
                endColor.a *= alpha_;
                curColor = ColorUtil.LerpColor(endColor, startColor, 1f - remainingLength / PULSE_LENGTH);

                // Start new line
                vertPositions_.Add(mid - endOffset);
                vertPositions_.Add(mid + endOffset);
                vertColors_.Add(curColor);
                vertColors_.Add(curColor);

                if(prevDir == -nextDir)
                {
                    endOffset = -endOffset;
                }
                parallelOffset = endOffset;
                wasCondensed = midCondensed;
                start = mid;
                mid = end;
                length = nextLength;
                prevDir = nextDir;
                prevType = nextType;
            }
            // Final segment start→mid. Its offset at mid is a plain perpendicular of the segment,
            // since no further joint follows.
            index = (int)NavPathPointType.SIZE * (int)prevType + (int)nextType;
            startColor = startColors_[index];
            endColor = endColors_[index];
            startColor.a *= alpha_;
            endColor.a *= alpha_;

            // Fill in the blanks and finish out the lines
            prevDir = mid - start;
            length = prevDir.magnitude;
            prevDir.Normalize();
            endOffset = prevDir.PerpCopy();
            endOffset *= halfWidth;

            curr = start;
            initialLength = length;
            while (length > remainingLength)
            {
                length -= remainingLength;
                curr += prevDir * remainingLength;
                lerpedOffset = Vector2Util.Lerp(endOffset, parallelOffset, length / initialLength);
                vertPositions_.Add(curr - lerpedOffset);
                vertPositions_.Add(curr + lerpedOffset);
                vertColors_.Add(startColor);
                vertColors_.Add(startColor);
                vertPositions_.Add(curr - lerpedOffset);
                vertPositions_.Add(curr + lerpedOffset);
                vertColors_.Add(endColor);
                vertColors_.Add(endColor);

                // On this last segment the fronts are spaced by PULSE_LENGTH with no speed
                // modifier.
                remainingLength = PULSE_LENGTH;
            }
            vertPositions_.Add(mid - endOffset);
            vertPositions_.Add(mid + endOffset);
            // Here remainingLength has not been reduced by the last partial length, so that length
            // is subtracted when computing the end color.
            vertColors_.Add(ColorUtil.LerpColor(endColor, startColor, 1f - ((remainingLength - length) / PULSE_LENGTH)));
            vertColors_.Add(vertColors_.Last());
        }

        /// <summary>
        /// Miter offset at a joint: perpendicular to the bisector of the two directions and scaled
        /// by halfWidth / |dot|, so both edges keep the ribbon's width through the turn. For
        /// example, a 90° turn gives a dot of about 0.707 and an offset of 1.5 / 0.707 ≈ 2.12.
        /// </summary>
        private static BorderOffsetInfo GetBorderOffset(Vector2 prevDir, Vector2 nextDir, float halfWidth)
        {
            bool weird = false;
            Vector2 bisector = nextDir + prevDir;
            bisector.Normalize();
            Vector2 endOffset = bisector.PerpCopy();
            float dotVal = Vector2Util.Dot(nextDir, bisector);
            if (dotVal > 0f)
            {
                endOffset *= (halfWidth / dotVal);
            }
            else if (dotVal < 0f)
            {
                endOffset *= (halfWidth / -dotVal);
            }
            else
            {
                // A zero dot with a zero offset means the two directions cancel, a U-turn. A
                // perpendicular of nextDir is used instead, and the joint is flagged so
                // updateVerts swaps the following start pair.
                if (endOffset == Vector2Util.ZERO)
                {
                    weird = true;
                    endOffset = nextDir.PerpCopy();
                    endOffset.Normalize();
                }
                endOffset *= halfWidth;
            }
            return new BorderOffsetInfo(endOffset, weird);
        }

        public override object Clone()
        {
            NavPathSceneObject cloned = new NavPathSceneObject(this);
            return cloned;
        }

        public override void free()
        {
            // Just to be safe as we specifically allocated a new mesh for this game object. We
            // could run into edge cases where destroying the mesh in SceneObject.cs could start
            // deleting other meshes that GameObjectSceneObjects were using instead.
            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                // The true argument includes inactive children, so each child mesh is destroyed
                // before the GameObject itself.
                foreach (MeshFilter meshFilter
                    in gameObj_.GetComponentsInChildren<MeshFilter>(true))
                {
                    if (meshFilter != null && meshFilter.sharedMesh != null)
                    {
                        UnityEngine.Object.Destroy(meshFilter.sharedMesh);
                    }
                }
                UnityEngine.Object.Destroy(gameObj_);
            }
            base.free();
        }
    }
}

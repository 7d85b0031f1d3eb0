/*
 * Draws a stepped connector between two map buttons on the world map as a Unity mesh of quads. The
 * constructor routes a three- or four-point polyline between the buttons' positions. updateData
 * picks the look from the buttons' playable and won state: hidden, a solid grey strip or a
 * translucent green strip. When both ends are playable and the end is not won, render rebuilds the
 * strip each frame with pulses moving along it, timed by the clock that update advances. Both
 * vertex builders fill parallel position and color lists in groups of four, which applyToMesh
 * turns into triangles, and free destroys the mesh and GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

using Util;
using Math;

using Gfx;
using Scene;

namespace Game {
    public class MapPathSceneObject : SceneObject {
        /// <summary>
        /// Running total of the times passed to update; its remainder over PULSE_DURATION sets the
        /// pulse phase. It is only set in the constructors and by update.
        /// </summary>
        float currTime_;

        /// <summary>
        /// Polyline corners from the start button to the end button. The constructor always leaves
        /// 3 or 4 entries, which the vertex builders rely on when they read points_[0] and
        /// points_[1] unchecked.
        /// </summary>
        List<Vector2> points_ = new List<Vector2>();
        /// <summary>
        /// Parallel lists rebuilt on each vertex update, with entries in pairs straddling the line,
        /// so every four consecutive entries form one quad in applyToMesh.
        /// </summary>
        List<Vector2> vertPositions_ = new List<Vector2>();
        List<Color32> vertColors_ = new List<Color32>();

        MapButton startRef_;
        MapButton endRef_;

        /// <summary>
        /// Only created in game mode; outside it both stay null.
        /// </summary>
        GameObject gameObj_;
        Mesh mesh_;

        public MapPathSceneObject(MapButton startRef, MapButton endRef)
            : base(SceneType.WORLD_MAP, ZGroup.DEFAULT, 0) {
            if (EditorUtilWrapper.IN_GAME_MODE) {
                gameObj_ = new GameObject("MapPathSceneObject", typeof(MeshRenderer), typeof(MeshFilter));
                Renderer renderer = gameObj_.GetComponent<Renderer>();
                MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
                // Reading MeshFilter.mesh gives this object its own mesh instance, which free
                // later destroys through sharedMesh.
                mesh_ = meshFilter.mesh;

                renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = false;

                setGameObjRef(gameObj_);
            }

            // Outside game mode the path points are still computed even though nothing is drawn.
            currTime_ = 0;
            startRef_ = startRef;
            endRef_ = endRef;

            Vector2 startPos = startRef_.getPosition();
            Vector2 endPos = endRef_.getPosition();

            Vector2 diff = endPos - startPos;
            Vector2 absDiff = diff.AbsCopy();

            points_.Add(startPos);
            // A mostly horizontal gap gets a horizontal, vertical, horizontal step, with the
            // vertical run a random fraction alpha of the way across. E.g. start (0,0), end (10,2)
            // and alpha 0.5 give (0,0), (5,0), (5,2), (10,2). Both middle points share one x,
            // since start.x + diff.x*alpha equals end.x - diff.x*(1-alpha).
            if (absDiff.x > absDiff.y) {
                float alpha = WorldMap.RandGenerator.randFloatBetween(0.4f, 0.6f);
                points_.Add(startPos + new Vector2(diff.x * alpha, 0));
                points_.Add(endPos + new Vector2(-diff.x * (1 - alpha), 0));
            } else {
                // Otherwise the path rises or drops vertically to the end's height, then runs
                // horizontally, giving three points.
                points_.Add(startPos + new Vector2(0, diff.y));
            }
            points_.Add(endPos);

            // Draws the static states at once; the animated state waits for render.
            updateData();
        }

        /// <summary>
        /// Makes its own GameObject and mesh but shares the button references and copies the points
        /// and elapsed time, so the copy keeps the same route and pulse phase instead of rolling a
        /// new alpha.
        /// </summary>
        public MapPathSceneObject(MapPathSceneObject o)
            : base(SceneType.WORLD_MAP, ZGroup.DEFAULT, 0) {
            if (EditorUtilWrapper.IN_GAME_MODE) {
                gameObj_ = new GameObject("MapPathSceneObject", typeof(MeshRenderer), typeof(MeshFilter));
                Renderer renderer = gameObj_.GetComponent<Renderer>();
                MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
                mesh_ = meshFilter.mesh;

                renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = false;

                setGameObjRef(gameObj_);
            }

            currTime_ = o.currTime_;
            startRef_ = o.startRef_;
            endRef_ = o.endRef_;
            points_.AddRange(o.points_);

            updateData();
        }

        /// <summary>
        /// A start that is not playable hides the GameObject. A playable start with an unplayable
        /// end draws solid dark grey, and with a won end draws green at half alpha. A playable
        /// start with a playable, unwon end draws nothing here, leaving the mesh to render.
        /// </summary>
        public void updateData() {
            vertPositions_.Clear();
            vertColors_.Clear();

            if (!EditorUtilWrapper.IN_GAME_MODE) {
                return;
            }

            bool validStart = startRef_.isPlayable();
            bool validEnd = endRef_.isPlayable();

            if (validStart) {
                gameObj_.SetActive(true);
                if (validEnd) {
                    // If it's won before, it's unlocked already
                    if (endRef_.hasWon()) {
                        updateVerticesFullColor(ColorUtil.CreateColor(Base.SHIELD_GREEN, 0.5f));
                    }
                } else {
                    updateVerticesFullColor(ColorUtil.DARK_GREY);
                }
            } else {
                gameObj_.SetActive(false);
            }
        }

        /// <summary>
        /// Only advances the clock; the mesh changes on the next render.
        /// </summary>
        public void update(float elapsedTime) {
            currTime_ += elapsedTime;
        }

        public override void render(int offsetX, int offsetY) {
            // Rebuilds the mesh on every call, but only in the animated case that updateData
            // leaves undrawn.
            if (startRef_.isPlayable() && endRef_.isPlayable()) {
                if (!endRef_.hasWon()) {
                    updateVerticesAnimated();
                }
            }
        }

        /// <summary>
        /// Builds one quad per segment in a single color, with a vertex pair at each segment end
        /// offset half the line width to each side. Interior corners get the mitred offset from
        /// GetBorderOffset and are emitted twice, once closing the incoming quad and once opening
        /// the outgoing one. So n points yield 4(n-1) vertices, e.g. 12 for four points.
        /// </summary>
        private void updateVerticesFullColor(Color lineColor) {
            vertPositions_.Clear();
            vertColors_.Clear();

            float halfWidth = GameUtil.NavPathSceneObject.LINE_WIDTH * 0.5f;

            Vector2 prevPoint = points_[0];
            Vector2 currPoint = points_[1];
            Vector2 nextPoint;

            Vector2 prevDir = currPoint - prevPoint;
            prevDir.Normalize();
            Vector2 nextDir;

            Vector2 prevPerp = Vector2Util.PerpCopy(prevDir);
            prevPerp *= halfWidth;

            // The first pair gets a plain PerpCopy offset, as there is no incoming segment to
            // miter with.
            vertPositions_.Add(prevPoint - prevPerp);
            vertPositions_.Add(prevPoint + prevPerp);
            vertColors_.Add(lineColor);
            vertColors_.Add(lineColor);

            nextDir = prevDir;
            Vector2 currPerp;

            int pointsCount = points_.Count;
            for (int i = 2; i < pointsCount; ++i) {
                nextPoint = points_[i];
                nextDir = nextPoint - currPoint;
                float nextLineLen = nextDir.magnitude;
                nextDir.Normalize();

                currPerp = GetBorderOffset(prevDir, nextDir, halfWidth);

                // Round off
                vertPositions_.Add(currPoint - currPerp);
                vertPositions_.Add(currPoint + currPerp);
                vertColors_.Add(lineColor);
                vertColors_.Add(lineColor);

                // Repeat the same vertices to make it harsher between this and the next line
                vertPositions_.Add(currPoint - currPerp);
                vertPositions_.Add(currPoint + currPerp);
                vertColors_.Add(lineColor);
                vertColors_.Add(lineColor);

                prevPerp = currPerp;
                prevPoint = currPoint;
                currPoint = nextPoint;
                prevDir = nextDir;
            }

            // The end is squared off to the last segment's direction instead of mitred.
            nextDir = currPoint - prevPoint;
            nextDir.Normalize();
            currPerp = Vector2Util.PerpCopy(nextDir);
            currPerp *= halfWidth;

            vertPositions_.Add(currPoint - currPerp);
            vertPositions_.Add(currPoint + currPerp);
            vertColors_.Add(lineColor);
            vertColors_.Add(lineColor);

            applyToMesh();
        }

        /// <summary>
        /// Cuts the strip at pulse points spaced PULSE_LENGTH apart along the whole path, shifted
        /// by the time phase so they move from start toward end over each PULSE_DURATION. Each cut
        /// emits a waveColor pair closing the current quad and an identical pair in the faint
        /// lineColor opening the next. Color thus ramps up toward each pulse and drops sharply
        /// after it.
        /// </summary>
        private void updateVerticesAnimated() {
            vertPositions_.Clear();
            vertColors_.Clear();

            float cycleFrac = (currTime_ % GameUtil.NavPathSceneObject.PULSE_DURATION) / GameUtil.NavPathSceneObject.PULSE_DURATION;
            // accumulatedPathLength is the distance left before the next pulse. E.g. with
            // PULSE_LENGTH 4 and cycleFrac 0.25 the first pulse sits 1 unit from the start.
            float accumulatedPathLength = GameUtil.NavPathSceneObject.PULSE_LENGTH * cycleFrac % GameUtil.NavPathSceneObject.PULSE_LENGTH;

            float halfWidth = GameUtil.NavPathSceneObject.LINE_WIDTH * 0.5f;

            Vector2 prevPoint = points_[0];
            Vector2 currPoint = points_[1];
            Vector2 nextPoint;

            Vector2 prevDir = currPoint - prevPoint;
            float lineLen = prevDir.magnitude;
            prevDir.Normalize();

            Color waveColor = Base.SHIELD_GREEN;
            Color lineColor = Base.SHIELD_GREEN;
            waveColor.a = 0.5f;
            lineColor.a = 0.0167f;

            Vector2 prevPerp = Vector2Util.PerpCopy(prevDir);
            prevPerp *= halfWidth;

            vertPositions_.Add(prevPoint - prevPerp);
            vertPositions_.Add(prevPoint + prevPerp);
            // The nearer the first pulse, the closer the start color is to waveColor.
            Color currColor = ColorUtil.LerpColor(lineColor, waveColor, 1 - accumulatedPathLength / GameUtil.NavPathSceneObject.PULSE_LENGTH);
            vertColors_.Add(currColor);
            vertColors_.Add(currColor);

            Vector2 nextDir;
            nextDir = prevDir;
            Vector2 currPerp;

            int pointsCount = points_.Count;
            for (int i = 2; i < pointsCount; ++i) {
                nextPoint = points_[i];
                nextDir = nextPoint - currPoint;
                float nextLineLen = nextDir.magnitude;
                nextDir.Normalize();

                currPerp = GetBorderOffset(prevDir, nextDir, halfWidth);
                Vector2 pointOnLine = prevPoint;
                float currLineLength = lineLen;

                // E.g. a segment of length 10 with accumulatedPathLength 1 and PULSE_LENGTH 4 gets
                // pulses at 1, 5 and 9. That leaves lineLen 1, so the next segment starts with 3
                // to go.
                while (lineLen > accumulatedPathLength) {
                    lineLen -= accumulatedPathLength;
                    pointOnLine += prevDir * accumulatedPathLength;
                    // The offset blends from the previous corner's offset at the segment start to
                    // this corner's at its end, by the fraction of the segment still left.
                    Vector2 perpOffset = Vector2Util.Lerp(currPerp, prevPerp, lineLen / currLineLength);
                    vertPositions_.Add(pointOnLine - perpOffset);
                    vertPositions_.Add(pointOnLine + perpOffset);
                    vertColors_.Add(waveColor);
                    vertColors_.Add(waveColor);
                    vertPositions_.Add(pointOnLine - perpOffset);
                    vertPositions_.Add(pointOnLine + perpOffset);
                    vertColors_.Add(lineColor);
                    vertColors_.Add(lineColor);

                    // After the first pulse on a segment, the rest follow at full spacing.
                    accumulatedPathLength = GameUtil.NavPathSceneObject.PULSE_LENGTH;
                }
                // Carrying the remainder forward measures pulse spacing along the whole path,
                // across corners.
                accumulatedPathLength -= lineLen;
                currColor = ColorUtil.LerpColor(lineColor, waveColor, 1 - accumulatedPathLength / GameUtil.NavPathSceneObject.PULSE_LENGTH);

                // pointOnLine now reaches the corner, so the two pairs below coincide, closing
                // this segment's quad and opening the next.
                pointOnLine += prevDir * lineLen;

                // Round off
                vertPositions_.Add(pointOnLine - currPerp);
                vertPositions_.Add(pointOnLine + currPerp);
                vertColors_.Add(currColor);
                vertColors_.Add(currColor);

                // Repeat the same vertices to make it harsher between this and the next line
                vertPositions_.Add(currPoint - currPerp);
                vertPositions_.Add(currPoint + currPerp);
                vertColors_.Add(currColor);
                vertColors_.Add(currColor);

                prevPerp = currPerp;
                prevPoint = currPoint;
                currPoint = nextPoint;
                lineLen = nextLineLen;
                prevDir = nextDir;
            }

            // The last segment is cut the same way, from the last corner to the end point.
            nextDir = currPoint - prevPoint;
            lineLen = nextDir.magnitude;
            nextDir.Normalize();
            currPerp = Vector2Util.PerpCopy(nextDir);
            currPerp *= halfWidth;

            Vector2 lastPoint = prevPoint;
            float initialLineLength = lineLen;

            while (lineLen > accumulatedPathLength) {
                lineLen -= accumulatedPathLength;
                lastPoint += prevDir * accumulatedPathLength;
                Vector2 perpOffset = Vector2Util.Lerp(currPerp, prevPerp, lineLen / initialLineLength);
                vertPositions_.Add(lastPoint - perpOffset);
                vertPositions_.Add(lastPoint + perpOffset);
                vertColors_.Add(waveColor);
                vertColors_.Add(waveColor);
                vertPositions_.Add(lastPoint - perpOffset);
                vertPositions_.Add(lastPoint + perpOffset);
                vertColors_.Add(lineColor);
                vertColors_.Add(lineColor);

                accumulatedPathLength = GameUtil.NavPathSceneObject.PULSE_LENGTH;
            }
            accumulatedPathLength -= lineLen;

            vertPositions_.Add(currPoint - currPerp);
            vertPositions_.Add(currPoint + currPerp);
            vertColors_.Add(ColorUtil.LerpColor(lineColor, waveColor, 1 - accumulatedPathLength / GameUtil.NavPathSceneObject.PULSE_LENGTH));
            // Both end vertices take the same interpolated color.
            vertColors_.Add(vertColors_.Last());

            applyToMesh();
        }

        /// <summary>
        /// Returns the mitred corner offset: the PerpCopy of the bisector of both directions,
        /// scaled by halfWidth over the cosine between nextDir and that bisector. A 90-degree turn
        /// gives a cosine of about 0.707 and an offset of about 1.41 times halfWidth.
        /// </summary>
        private static Vector2 GetBorderOffset(Vector2 prevDir, Vector2 nextDir, float halfWidth) {
            Vector2 sumDir = nextDir + prevDir;
            sumDir.Normalize();
            Vector2 perpOffset = Vector2Util.PerpCopy(sumDir);

            float magn = Vector2Util.Dot(nextDir, sumDir);
            if (magn > 0) {
                perpOffset *= halfWidth / magn;
            } else if (magn < 0) {
                perpOffset *= halfWidth / -magn;
            } else {
                // A zero cosine arises when the directions cancel, as in a full reversal, leaving
                // a zero bisector. The code then falls back to PerpCopy of nextDir at plain half
                // width.
                if (perpOffset == Vector2Util.ZERO) {
                    perpOffset = Vector2Util.PerpCopy(nextDir);
                    perpOffset.Normalize();
                }
                perpOffset *= halfWidth;
            }

            return perpOffset;
        }

        /// <summary>
        /// Each group of four vertices, a pair at a segment start and a pair at its end, becomes
        /// triangles (2,3,1) and (2,0,1) relative to the group. The count must therefore be a
        /// multiple of four, which both builders keep. Positions double as UVs.
        /// </summary>
        private void applyToMesh() {
            int numVerts = vertPositions_.Count;
            Vector2[] innerArray = vertPositions_.ToArray();
            Vector3[] verts3 = PolygonUtil.To3D(innerArray);
            Color32[] colors = vertColors_.ToArray();
            // E.g. 12 vertices give 3 quads and 18 indices.
            int[] tris = new int[(numVerts / 4) * 6];

            int j = -1;
            for (int i = 0; i < numVerts; i += 4) {
                tris[++j] = i + 2;
                tris[++j] = i + 3;
                tris[++j] = i + 1;
                tris[++j] = i + 2;
                tris[++j] = i + 0;
                tris[++j] = i + 1;
            }

            // Clearing first keeps the new triangles from being checked against a stale, shorter
            // vertex array.
            mesh_.Clear();
            mesh_.vertices = verts3;
            mesh_.triangles = tris;
            mesh_.uv = innerArray;
            mesh_.colors32 = colors;
        }

        #region SceneObject
        public override object Clone() {
            MapPathSceneObject o = new MapPathSceneObject(this);
            return o;
        }

        public override void free() {
            if (EditorUtilWrapper.IN_GAME_MODE) {
                // Destroying the GameObject does not free a mesh instance made by reading
                // MeshFilter.mesh, so every filter's mesh, on inactive children too, is destroyed
                // first.
                MeshFilter[] filters = gameObj_.GetComponentsInChildren<MeshFilter>(true);
                for (int i = 0; i < filters.Length; ++i) {
                    MeshFilter filter = filters[i];
                    if (filter != null && filter.sharedMesh != null) {
                        GameObject.Destroy(filter.sharedMesh);
                    }
                }
                GameObject.Destroy(gameObj_);
            }

            base.free();
        }
        #endregion
    }
}

/*
 * Draws a closed outline as a mesh ribbon with colored pulses that travel around the loop over
 * time. The constructor measures the loop's perimeter and splits it into pulseCount equal pulse
 * spacings. It also appends the midpoint of the closing edge, so the ribbon starts and ends on a
 * straight edge rather than at a corner. update advances a clock, and each render rebuilds
 * parallel position and color lists from that clock, then packs them into four-vertex quads in the
 * Unity mesh. free destroys the mesh and game object.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game {
    
    
    public class ChipLineAnimSceneObject : Scene.SceneObject {
        
        /// <summary>
        /// Scratch buffers rebuilt on every render; positions and colors stay parallel, one color
        /// per vertex, and are always added in pairs (the two sides of the ribbon).
        /// </summary>
        private List<Vector2> vertPositions_ = new List<Vector2>();
        
        private List<Color32> vertColors_ = new List<Color32>();
        
        private float currTime_;
        
        private float offsetRatio_;
        
        private float alpha_;
        
        /// <summary>
        /// The caller's points copied, plus one extra point at the midpoint between the last and
        /// first points, which closes the loop.
        /// </summary>
        private System.Collections.Generic.List<UnityEngine.Vector2> points_;
        
        /// <summary>
        /// Perimeter of the closed loop, including the edge from the last point back to the first.
        /// </summary>
        private float totalLength_;
        
        private int pulseCount_;
        
        /// <summary>
        /// Distance between consecutive pulse heads along the loop; for example, a perimeter of 40
        /// with 4 pulses gives 10.
        /// </summary>
        private float pulseLength_;
        
        private GameObject gameObj_;
        
        private Mesh mesh_;
        
        private Color startColor_;
        
        private Color endColor_;
        
        public ChipLineAnimSceneObject(System.Collections.Generic.List<UnityEngine.Vector2> points, int pulseCount, float offsetRatio, UnityEngine.Color color, Scene.SceneType sceneType, Scene.ZGroup zgroup, int zIndex) : 
                base(sceneType, zgroup, zIndex) {
            if (Util.EditorUtilWrapper.IN_GAME_MODE) {
                gameObj_ = new GameObject("ChipLineAnimSceneObject", typeof(MeshRenderer), typeof(MeshFilter));
                UnityEngine.Renderer renderer = gameObj_.GetComponent<Renderer>();
                UnityEngine.MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
                // Reading MeshFilter.mesh gives this object its own mesh instance, which free
                // later destroys through sharedMesh.
                mesh_ = meshFilter.mesh;
                renderer.sharedMaterial = Gfx.VectorArt.WHITE_MATERIAL;
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = false;
                setGameObjRef(gameObj_);
            }
            this.alpha_ = 1;
            this.offsetRatio_ = offsetRatio;
            this.points_ = new System.Collections.Generic.List<UnityEngine.Vector2>(points);
            this.totalLength_ = 0;
            // Starting from the last point makes the first step measure the closing edge, so the
            // sum covers the whole loop.
            UnityEngine.Vector2 lastPt = Util.ListUtil.Last(points_);
            foreach (UnityEngine.Vector2 pt in points_) {
                totalLength_ += Math.Vector2Util.Dist(lastPt, pt);
                lastPt = pt;
            }
            // After the loop lastPt is the final point, so this adds the midpoint of the closing
            // edge.
            points_.Add((lastPt + points_[0])*0.5f);
            this.pulseCount_ = pulseCount;
            this.pulseLength_ = totalLength_ / pulseCount_;
            this.setColor(color);
        }
        
        private ChipLineAnimSceneObject(ChipLineAnimSceneObject o) : 
                base(o) {
            this.currTime_ = o.currTime_;
            this.alpha_ = o.alpha_;
            this.offsetRatio_ = o.offsetRatio_;
            this.points_ = new System.Collections.Generic.List<UnityEngine.Vector2>(o.points_);
            this.totalLength_ = o.totalLength_;
            this.pulseCount_ = o.pulseCount_;
            this.pulseLength_ = o.pulseLength_;
            this.startColor_ = o.startColor_;
            this.endColor_ = o.endColor_;
            if (Util.EditorUtilWrapper.IN_GAME_MODE) {
                // Instantiate copies the source's game object, and mesh_ is rebound to the clone's
                // filter so render writes into the copy.
                gameObj_ = UnityEngine.Object.Instantiate(o.gameObj_);
                UnityEngine.MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
                mesh_ = meshFilter.mesh;
                setGameObjRef(gameObj_);
            }
        }
        
        private ChipLineAnimSceneObject() {
        }
        
        public void move(UnityEngine.Vector2 dist) {
            this.gameObj_.transform.position = (this.gameObj_.transform.position + new Vector3(dist.x, dist.y));
        }
        
        public void moveTo(UnityEngine.Vector2 pos) {
            // The Vector2 is converted to a Vector3 with z = 0, unlike move, which keeps the
            // current z.
            this.gameObj_.transform.position = pos;
        }
        
        public void setColor(UnityEngine.Color color) {
            this.startColor_ = color;
            // startColor_ colors the bright head of each pulse and the darkened copy its dim tail;
            // alpha is replaced per frame from alpha_.
            this.endColor_ = Util.ColorUtil.DarkenedCopy(startColor_, 0.67f);
        }
        
        public void setAlpha(float alpha) {
            alpha_ = alpha;
        }
        
        public float getAlpha() {
            return alpha_;
        }
        
        public void update(float elapsedTime) {
            currTime_ += elapsedTime;
        }
        
        /// <summary>
        /// The offsets are not used; the mesh is rebuilt from scratch on every call, so update must
        /// run first for the pulses to move.
        /// </summary>
        public override void render(int offsetX, int offsetY) {
            updateVerts();
            int numVerts = vertPositions_.Count;
            Vector2[] vertPositions_arr = vertPositions_.ToArray();
            Vector3[] verts3D = PolygonUtil.To3D(vertPositions_arr);
            Color32[] vertColorsArr = vertColors_.ToArray();
            // updateVerts emits 2 start vertices, 4 per pulse head, 4 per corner and 2 at the end,
            // so the count is a multiple of 4. Each group of four is an opening pair followed by a
            // closing pair, and becomes two triangles.
            int [] indices = new int[(numVerts/4)*6];
            int i = -1;
            for (int vi = 0; vi < numVerts; vi += 4) {
                indices[++i] = vi+2;
                indices[++i] = vi+3;
                indices[++i] = vi+1;
                indices[++i] = vi+2;
                indices[++i] = vi+0;
                indices[++i] = vi+1;
            }
            mesh_.Clear();
            mesh_.vertices = verts3D;
            mesh_.triangles = indices;
            // UVs reuse the 2D positions directly.
            mesh_.uv = vertPositions_arr;
            mesh_.colors32 = vertColorsArr;
        }
        
        private void updateVerts() {
            vertPositions_.Clear();
            vertColors_.Clear();
            // The % and / share precedence and apply left to right, giving a phase in [0, 1); for
            // example, with a duration of 2 and currTime_ 0.5 the phase is 0.25.
            float phaseOffset = currTime_ % GameUtil.NavPathSceneObject.PULSE_DURATION/ GameUtil.NavPathSceneObject.PULSE_DURATION;
            // Distance from the ribbon start to the first pulse head; with pulseLength_ 10 and
            // phase 0.25 it is 2.5, and later heads follow at 12.5, 22.5 and so on.
            float remOffset = (pulseLength_*phaseOffset) % pulseLength_;
            float halfWidth = GameUtil.NavPathSceneObject.LINE_WIDTH*0.5f;
            // The last point is the appended midpoint, so the ribbon runs from it through every
            // original point and back to it.
            Vector2 prev = Util.ListUtil.Last(points_);
            Vector2 current = points_[0];
            Vector2 next;
            Vector2 currDir = current - prev;
            Vector2 prevDir;
            Vector2 borderOffset;
            float dist = currDir.magnitude;
            currDir.Normalize();
            Vector2 point, prevOffset;
            float fullDist;
            Color onColor = this.startColor_;
            Color offColor = this.endColor_;
            onColor.a = alpha_;
            offColor.a = alpha_;
            prevOffset = Math.Vector2Util.PerpCopy(currDir);
            prevOffset *= halfWidth;
            vertPositions_.Add(prev-prevOffset);
            vertPositions_.Add(prev+prevOffset);
            // Color ramps from offColor just after a head to onColor just before the next, based
            // on how much of remOffset is left.
            Color c = Util.ColorUtil.LerpColor(offColor, onColor, 1.0f-remOffset/pulseLength_);
            vertColors_.Add(c);
            vertColors_.Add(c);
            prevDir = currDir;
            for (int i=1, len = points_.Count;i < len;i++) {
                next = points_[i];
                currDir = next - current;
                float nextDist = currDir.magnitude;
                currDir.Normalize();
                borderOffset = GetBorderOffset(prevDir, currDir, halfWidth);
                point = prev;
                fullDist = dist;
                // Each pulse head that falls inside this segment gets two coincident pairs: a
                // bright pair closing the current quad and a dim pair opening the next, which
                // gives the sharp edge of the pulse.
                while (dist > remOffset) {
                    dist -= remOffset;
                    point += (prevDir*remOffset);
                    // dist/fullDist is the fraction of the segment still ahead, so the width
                    // blends from the start offset to the corner's mitered offset.
                    UnityEngine.Vector2 fullWidthOffset = Math.Vector2Util.Lerp(borderOffset, prevOffset, (dist/fullDist));
                    vertPositions_.Add(point-fullWidthOffset);
                    vertPositions_.Add(point+fullWidthOffset);
                    vertColors_.Add(onColor);
                    vertColors_.Add(onColor);
                    vertPositions_.Add(point-fullWidthOffset);
                    vertPositions_.Add(point+fullWidthOffset);
                    vertColors_.Add(offColor);
                    vertColors_.Add(offColor);
                    // each following segment is always colored
                    remOffset = pulseLength_;
                }
                remOffset -= dist;
                // remainder up until the corner point needs to be included
                c = Util.ColorUtil.LerpColor(offColor, onColor, 1.0f-remOffset/pulseLength_);
                // point now reaches the corner; the pair here closes the open quad, and the
                // matching pair at current opens the next one with the same color.
                point += (prevDir*dist);
                vertPositions_.Add(point-borderOffset);
                vertPositions_.Add(point+borderOffset);
                vertColors_.Add(c);
                vertColors_.Add(c);
                vertPositions_.Add(current-borderOffset);
                vertPositions_.Add(current+borderOffset);
                vertColors_.Add(c);
                vertColors_.Add(c);
                // move to next segment
                prevOffset = borderOffset;
                prev = current;
                current = next;
                dist = nextDist;
                prevDir = currDir;
            }
            // Last segment runs from the final original point to the appended midpoint. Its plain
            // perpendicular offset matches the one used at the start, so the seam lines up.
            prevDir = current - prev;
            dist = prevDir.magnitude;
            prevDir.Normalize();
            borderOffset = Math.Vector2Util.PerpCopy(prevDir);
            borderOffset *= halfWidth;
            point = prev;
            fullDist = dist;
            while (dist > remOffset) {
                dist -= remOffset;
                point += (prevDir*remOffset);
                UnityEngine.Vector2 fullWidthOffset = Math.Vector2Util.Lerp(borderOffset, prevOffset, (dist/fullDist));
                vertPositions_.Add(point-fullWidthOffset);
                vertPositions_.Add(point+fullWidthOffset);
                vertColors_.Add(onColor);
                vertColors_.Add(onColor);
                vertPositions_.Add(point-fullWidthOffset);
                vertPositions_.Add(point+fullWidthOffset);
                vertColors_.Add(offColor);
                vertColors_.Add(offColor);
                // each following segment is always colored
                remOffset = pulseLength_;
            }
            vertPositions_.Add(current-borderOffset);
            vertPositions_.Add(current+borderOffset);
            // remOffset has not been reduced by the leftover dist here, so it is subtracted inline
            // to color the end point.
            vertColors_.Add(Util.ColorUtil.LerpColor(offColor, onColor, 1.0f-(remOffset-dist)/pulseLength_));
            vertColors_.Add(Util.ListUtil.Last(vertColors_));
        }
        
        /// <summary>
        /// Returns a miter offset along the perpendicular of the bisector, scaled by 1/dot so each
        /// edge stays halfWidth from both segments. For a 90° turn the dot is about 0.707, giving
        /// about 1.41 × halfWidth.
        /// </summary>
        private static Vector2 GetBorderOffset(Vector2 prevDir, Vector2 nextDir, float halfWidth) {
            UnityEngine.Vector2 bisector = nextDir + prevDir;
            bisector.Normalize();
            UnityEngine.Vector2 borderOffset = Math.Vector2Util.PerpCopy(bisector);
            float dot = Math.Vector2Util.Dot(nextDir, bisector);
            if (dot > 0) {
                borderOffset *= (halfWidth/dot);
            } else if (dot < 0) {
                borderOffset *= (halfWidth/-dot);
            } else {
                // Opposite directions sum to zero, and Unity's Normalize leaves a near-zero vector
                // at zero, so the dot is zero.
                if (borderOffset == Math.Vector2Util.ZERO) {
                    // if it's zero, then they're folding back on itself, essentially a space we have to jump
                    borderOffset = Math.Vector2Util.PerpCopy(nextDir);
                    borderOffset.Normalize();
                }
                borderOffset *= halfWidth;
            }
            return borderOffset;
        }
        
        public override object Clone() {
            ChipLineAnimSceneObject retC = new ChipLineAnimSceneObject(this);
            return retC;
        }
        
        public override void free() {
            if (Util.EditorUtilWrapper.IN_GAME_MODE) {
                // Includes inactive children, and destroys each mesh explicitly because meshes are
                // not destroyed along with their game object.
                UnityEngine.MeshFilter[] meshFilters = gameObj_.GetComponentsInChildren<UnityEngine.MeshFilter>(true);
                foreach (UnityEngine.MeshFilter meshFilter in meshFilters) {
                    if (meshFilter != null && meshFilter.sharedMesh != null) {
                        UnityEngine.Object.Destroy(meshFilter.sharedMesh);
                    }
                }
                UnityEngine.Object.Destroy(gameObj_);
            }
            base.free();
        }
    }
}

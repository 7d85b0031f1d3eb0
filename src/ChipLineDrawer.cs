/*
 * Animates a head point moving along a ChipLine and draws a fading trail behind it. Each update
 * first advances the head by speed times elapsed time through the line's segments. It then
 * rebuilds a polyline running back from the head through the pivots already passed toward the
 * start. When a mesh exists, that polyline becomes a strip mesh. update returns true once the head
 * has run past the last pivot by more than the trail length, and free destroys the render objects
 * and the cloned line.
 */
namespace Game {
	using UnityEngine;
	using System.Collections.Generic;
    using Util;
    using Limbo;
    using Math;

    public class ChipLineDrawer : IUpdatedObjectConditional, IFreeable {
        internal ChipLineDrawer(ChipLine line) {
            line_ = line.Clone() as ChipLine;

            index_ = 0;
            leftOver_ = 0;

            pos_ = line_.startPos_;
            dir_ = line_.dirs_[index_];
            distLeft_ = line_.dists_[index_];
            ccw_ = line_.ccwStatus_[index_];

            //Visual Stuff
            totalTime_ = 0;
            // Render objects are only made in game mode; otherwise mesh_ stays null and update
            // skips mesh building.
            if(EditorUtilWrapper.IN_GAME_MODE) {
                gameObj_ = new GameObject("ChipLineDrawer", typeof(MeshRenderer), typeof(MeshFilter));
                var rend = gameObj_.GetComponent<Renderer>();
                var mf = gameObj_.GetComponent<MeshFilter>();
                mesh_ = mf.mesh;

                rend.sharedMaterial = Gfx.VectorArt.WHITE_MATERIAL;
                rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                rend.receiveShadows = false;
            }
        }

        public bool update(float elapsedTime) {
            totalTime_ += elapsedTime;

            updatePosition(elapsedTime);
            vertPositions_.Clear();
            vertAlphas_.Clear();

            float alpha = 1f;
            Vector2 p0 = pos_;

            // The trail covers half a second of travel, so with spd_ 8 it is 4 units long;
            // firstDist keeps that length for the alpha ramp.
            float distLeft = line_.spd_ * 0.5f;
            float firstDist = distLeft;
            
            //Draw Line points to the Consumer Stars.
            vertPositions_.Add(p0);
            vertAlphas_.Add(alpha);
            for(int i = index_ - 1; i >= 0; i--) {
                var p1 = line_.pivots_[i];
                float d = 0;
                
                // When this segment is longer than the trail left, the trail ends partway along it
                // at alpha 0.
                if(distLeft < (d = Vector2Util.Dist(p1, p0))) {
                    var v = p1 - p0;
                    v.Normalize();
                    vertPositions_.Add(p0 + v*distLeft);
                    vertAlphas_.Add(0);
                    distLeft = 0;
                    break;
                }

                distLeft -= d;
                // Alpha falls linearly with distance: with firstDist 4, a segment of 1 leaves
                // 0.75, and since d never exceeds distLeft here it stays at or above 0.
                alpha -= d / firstDist;

                p0 = p1;
                vertPositions_.Add(p0);
                vertAlphas_.Add(alpha);
            }

            // Trail length left over after the passed pivots runs on toward startPos.
            if(distLeft > 0) {
                var p1 = line_.startPos_;
                float d = Vector2Util.Dist(p1, p0);
                if(distLeft < d) {
                    var v = p1 - p0;
                    v.Normalize();
                    vertPositions_.Add(p0 + v*distLeft);
                    vertAlphas_.Add(0);
                }
                else {
                    alpha -= d / firstDist;
                    vertPositions_.Add(p1);
                    vertAlphas_.Add(alpha);
                }
            }

            if(mesh_ != null) {
                updateMesh();
            }

            return isFinished();
        }

        private void updatePosition(float elapsedTime) {
            //Calcuate Location of Star
            float distToTravel = line_.spd_ * elapsedTime;
            // Crosses as many pivots as this step covers: with spd_ 10 and elapsedTime 0.1 the
            // step is 1, so a segment with 0.4 left is finished and 0.6 carries into the next.
            while(distToTravel > distLeft_) {
                //Arived at Next Node
                pos_ = line_.pivots_[index_];

                distToTravel -= distLeft_;
                index_++;

                if(index_ < line_.dirs_.Count) {
                    dir_ = line_.dirs_[index_];
                    distLeft_ = line_.dists_[index_];
                }
                else {
                    //Edge Case: We arived at the final pivot, and we're out of array bounds.
                    distLeft_ = float.MaxValue;
                }
            }
            
            pos_ = pos_ + dir_ * distToTravel;
            distLeft_ -= distToTravel;
        }

        private void updateMesh() {
            // Whole-line fade: a drops from 1 to 0 over fadeOutTime_ seconds and scales each
            // point's alpha, so 0.5 at a 0.6 gives byte 76.
            float a = 1 - Mathf.Clamp01(totalTime_ / line_.fadeOutTime_);

            var uvs = PolygonUtil.GetBorderVertices(vertPositions_, line_.width_, false);
            var verts = PolygonUtil.To3D(uvs);
            int num_verts = verts.Length;
            var colors = new Color32[num_verts];
            var tris = new int[(vertPositions_.Count-1) * 6];

            Color32 col = line_.color_;
            int quad_count = vertAlphas_.Count;
            // Colors are written at 2i and 2i+1, so the code expects two border vertices per
            // polyline point.
            for(int i = 0; i < quad_count; i++) {
                int vi = i*2;
                float alpha = vertAlphas_[i] * a;
                col.a = (byte)(255f * alpha);

                colors[vi] = col;
                colors[vi + 1] = col;
            }

            {
                int quad_tris_count = vertPositions_.Count;
                int T = -1;
                // The segment between points i-1 and i becomes a quad over vertices 2i-2 to 2i+1,
                // split into two triangles, giving the six indices per segment that size tris.
                for(int i = 1; i < quad_tris_count; i++) {
                    int vi = i*2;
                    tris[++T] = vi;
                    tris[++T] = vi - 1;
                    tris[++T] = vi + 1;

                    tris[++T] = vi;
                    tris[++T] = vi - 2;
                    tris[++T] = vi - 1;
                }
            }

            mesh_.Clear();
            mesh_.vertices = verts;
            mesh_.triangles = tris;
            mesh_.uv = uvs;
            mesh_.colors32 = colors;
        }

        public bool isFinished() {
            // Only after the head has passed the last pivot; once it is farther from that pivot
            // than the 0.5 * spd_ trail length, the whole trail has cleared the corner.
            if(index_ == line_.dirs_.Count) {
                return (pos_ - line_.pivots_[index_-1]).magnitude > 0.5f*line_.spd_;
            }

            return false;
        }

        public void finish() {
        }

        public void free() {
            if(EditorUtilWrapper.IN_GAME_MODE) {
                Object.Destroy(mesh_);
                Object.Destroy(gameObj_);
            }

            line_.free();
        }

        internal ChipLine line_ = null;
        internal float leftOver_ = 0;
        internal float distLeft_ = 0;
        internal bool ccw_ = false;

        internal int index_ = 0;
        internal Vector2 dir_;
        internal Vector2 pos_;

        //Visual Stuff.
        private float totalTime_ = 0;

        internal GameObject gameObj_;
        private Mesh mesh_;

        private List<Vector2> vertPositions_ = new List<Vector2>();
        private List<float> vertAlphas_ = new List<float>();
    }
}

using Gfx;
using Math;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// A graphic that displays the expanding square spawn points.
    /// </summary>
    public class SpawnPointGraphic : Graphic
    {
        // the spawn point color
        public static readonly byte SPAWN_POINT_ALPHA = 84;

        public static readonly Color32 SPAWN_POINT_COLOR = ColorUtil.CreateColor(ColorUtil.RED, 0.25f);

        public static readonly Color32 BASE_SPAWN_COLOR = SPAWN_POINT_COLOR;

        // The total number of squares
        private const int NUMBER_OF_SQUARES = 4;

        // total number of vertices
        private const int VERTEX_COUNT = 4 * (NUMBER_OF_SQUARES + 1);

        // total number of triangle vertex indices 
        private const int TRI_INDEX_COUNT = 6 * NUMBER_OF_SQUARES + 6;

        // how much time until the pulse repeats
        private const float PULSE_TIME = .75f;

        // the incremental value used to time the squares
        // i.e. if there are 4 squares and .75s pulse time, then 
        // each square needs to be at a different point in their in/out cycle
        private const float SQUARE_SIZE_INCREMENT = .1875f;

        private GameObject gameObj_;

        private Mesh mesh_;

        // the largest square size
        private float halfsize_;

        // how long the status has been around
        private float totalTime_;

        // the mesh uv
        private Vector2[] uvs_ = null;

        // the triangle vertex indices
        private int[] indices_ = null;

        // the mesh vertex colors
        private Color32[] colors_ = null;

        // the vertices to update the mesh in real-time
        private Vector3[] vertices_ = null;

        public SpawnPointGraphic()
        {
            totalTime_ = 0;
            halfsize_ = Game.HALF_GRID_CELL_SIZE;

            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                gameObj_ = new GameObject("SpawnPointGraphic", typeof(MeshRenderer), typeof(MeshFilter));
                Renderer renderer = gameObj_.GetComponent<Renderer>();
                MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
                mesh_ = meshFilter.mesh;
                renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;

                // Set up the internal data structures for the mesh.  We need to do this once
                // so we don't have to keep allocating new memory.
                uvs_ = new Vector2[VERTEX_COUNT];
                vertices_ = new Vector3[VERTEX_COUNT];
                colors_ = new Color32[VERTEX_COUNT];
                indices_ = new int[TRI_INDEX_COUNT];
                // go through the vertices and fill in the fixed data
                // that won't change during update (the same indices and uvs).
                int numAllocations = NUMBER_OF_SQUARES + 1;
                int k = -1;
                int index = -1;
                for (int i = 0; i < numAllocations; ++i)
                {
                    int quadStart = i * 4;
                    // Two triangles per quad, (0,1,2) and (1,3,2). Corner order here, in the uvs
                    // and in the vertex writes must all match.
                    indices_[++k] = quadStart;
                    indices_[++k] = quadStart + 1;
                    indices_[++k] = quadStart + 2;
                    indices_[++k] = quadStart + 1;
                    indices_[++k] = quadStart + 3;
                    indices_[++k] = quadStart + 2;
                    uvs_[++index] = Vector2Util.ZERO;
                    uvs_[++index] = Vector2Util.UNIT_X;
                    uvs_[++index] = Vector2Util.UNIT_Y;
                    uvs_[++index] = Vector2Util.ONE;
                }
                // Now define the vertex data.  Note the verticies need to be defined
                // in counter clockwise order
                // - the largest square
                int j = 0;
                // Vertices 0-3 are the full-cell square, written once and never touched by
                // updateMesh.
                colors_[j] = BASE_SPAWN_COLOR;
                vertices_[j] = (Vector2Util.NEG_ONE * halfsize_);
                colors_[++j] = BASE_SPAWN_COLOR;
                vertices_[j] = (Vector2Util.XOR * halfsize_);
                colors_[++j] = BASE_SPAWN_COLOR;
                vertices_[j] = (Vector2Util.NEG_XOR * halfsize_);
                colors_[++j] = BASE_SPAWN_COLOR;
                vertices_[j] = (Vector2Util.ONE * halfsize_);

                // update with the default data
                updateMesh();

                setGameObject(gameObj_);
            }
        }

        public SpawnPointGraphic(SpawnPointGraphic o)
            : base(o)
        {
            totalTime_ = o.totalTime_;
            halfsize_ = o.halfsize_;

            if (EditorUtilWrapper.IN_GAME_MODE)
            {
                gameObj_ = getGameObject();
                MeshFilter meshfilter = gameObj_.GetComponent<MeshFilter>();
                mesh_ = meshfilter.mesh;


                // Copies get their own buffers, so updating one graphic never changes the other's
                // mesh data.
                uvs_ = o.uvs_.Clone() as Vector2[];
                vertices_ = o.vertices_.Clone() as Vector3[];
                colors_ = o.colors_.Clone() as Color32[];
                indices_ = o.indices_.Clone() as int[];

                updateMesh();
            }
        }

        protected override void doUpdate(float elapsedTime)
        {
            totalTime_ += elapsedTime;
            updateMesh();
        }

        private void updateMesh()
        {
            // calculate the status counter
            float timeCount = (totalTime_ % PULSE_TIME) / NUMBER_OF_SQUARES;
            // create the alpha value, the base is the status color
            Color32 alpha = SPAWN_POINT_COLOR;

            // calculate the sizes of the squares
            int k = 3;
            for (int i = 0; i < NUMBER_OF_SQUARES; ++i)
            {
                // Each square's size fraction is timeCount / PULSE_TIME, so square i covers [i/4,
                // (i+1)/4) of halfsize_ and all four together span 0 up to just under the full
                // cell. At totalTime_ = 0.3s the fractions are 0.1, 0.35, 0.6 and 0.85.
                float squareSize = (timeCount / PULSE_TIME) * halfsize_;
                // Alpha stays at SPAWN_POINT_ALPHA up to half size, then fades linearly to zero at
                // full size. At a 0.6 fraction it is 84 * 0.8 = 67, and at 0.85 it is 84 * 0.3 =
                // 25.
                alpha.a = (byte)(SPAWN_POINT_ALPHA * Mathf.Clamp01(2.0f - 2.0f * timeCount / PULSE_TIME));
                vertices_[++k] = squareSize * Vector2Util.NEG_ONE;
                colors_[k] = alpha;
                vertices_[++k] = squareSize * Vector2Util.XOR;
                colors_[k] = alpha;
                vertices_[++k] = squareSize * Vector2Util.NEG_XOR;
                colors_[k] = alpha;
                vertices_[++k] = squareSize * Vector2Util.ONE;
                colors_[k] = alpha;
                timeCount += SQUARE_SIZE_INCREMENT;
            }

            // Clearing first stops the new arrays from being checked against the previous triangle
            // list.
            mesh_.Clear();
            mesh_.vertices = vertices_;
            mesh_.triangles = indices_;
            mesh_.uv = uvs_;
            mesh_.colors32 = colors_;
        }

        public override object Clone()
        {
            return new SpawnPointGraphic(this);
        }
    }
}

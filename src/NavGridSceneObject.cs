/*
 * Builds and owns a Unity mesh that draws a NavGrid's cell lines as colored quads, with wider
 * bands along edges where walkable cells meet obstacles. In game mode the constructor creates a
 * GameObject with a renderer and a mesh filter. It then calls generateVertices, which gathers
 * horizontal segments from getRowLineInfos and vertical ones from getColumnLineInfos. Each of
 * those scans the grid cells and merges consecutive edges of the same kind into one LineInfo, and
 * every LineInfo becomes one four-vertex quad whose width on each side is scaled by its
 * NavGridLineType multipliers. setAlpha later rewrites the shared colors_ array and pushes it back
 * to the mesh, and free destroys the mesh and the GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using Util;
using Math;
using Gfx;
using Nav;

namespace Game
{
    public class NavGridSceneObject : Scene.SceneObject
    {    
        /// <summary>
        /// Line style: firstMultiplier_ and secondMultiplier_ scale halfLineWidth_ on the negative
        /// and positive side of the line, and color_ is written to each of the quad's four
        /// vertices.
        /// </summary>
        private class NavGridLineType : CustomEnum<NavGridLineType>
        {
            internal float firstMultiplier_;
            internal float secondMultiplier_;
            internal Color color_;

            public NavGridLineType(string name, float firstMultiplier, float secondMultiplier, Color color) : 
                   base(name)
            {
                this.color_           = color;
                this.firstMultiplier_  = firstMultiplier;
                this.secondMultiplier_ = secondMultiplier;
            }

            public static readonly NavGridLineType FULL_LINE            = new NavGridLineType("FullLine", 1, 1, ColorUtil.CreateColor(0xff233a37));
            /// <summary>
            /// The 3 goes on the negative side, which is toward the left cell of a column boundary
            /// and the top cell of a row boundary; the scanners pick this type when that cell is
            /// the obstacle, so the extra width lies inside the obstacle.
            /// </summary>
            public static readonly NavGridLineType OBSTACLE_BORDER_FIRST  = new NavGridLineType("ObstacleBorderFirst", 3, 1, ColorUtil.GREY);
            /// <summary>
            /// Mirror of the type above, with the wide side on positive x or y, used when the right
            /// or bottom cell is the obstacle.
            /// </summary>
            public static readonly NavGridLineType OBSTACLE_BORDER_SECOND = new NavGridLineType("ObstacleBorderSecond", 1, 3, ColorUtil.GREY);
            public static readonly NavGridLineType NO_LINE              = new NavGridLineType("NoLine" , 1, 1, ColorUtil.CLEAR);
        }

        /// <summary>
        /// One merged segment whose start_ and end_ are cell corners; row scans give segments along
        /// x and column scans give segments along y.
        /// </summary>
        private class LineInfo
        {
            internal NavGridLineType type_;
            internal Vector2 start_;
            internal Vector2 end_;

            public LineInfo(Vector2 start, Vector2 end, NavGridLineType type)
            {
                this.start_ = start;
                this.end_ = end;
                this.type_ = type;
            }
        }

        /// <summary>
        /// Corner offsets from a cell's position, which these offsets treat as its center; negative
        /// y is the top, so TOP_LEFT is half a cell left and half a cell up.
        /// </summary>
        private static readonly Vector2 OFFSET_TO_TOP_LEFT  = new Vector2(Game.GRID_CELL_SIZE * -0.5f, Game.GRID_CELL_SIZE * -0.5f);
        private static readonly Vector2 OFFSET_TO_TOP_RIGHT = new Vector2(Game.GRID_CELL_SIZE *  0.5f, Game.GRID_CELL_SIZE * -0.5f);
        private static readonly Vector2 OFFSET_TO_BOT_LEFT  = new Vector2(Game.GRID_CELL_SIZE * -0.5f, Game.GRID_CELL_SIZE *  0.5f);
        private static readonly Vector2 OFFSET_TO_BOT_RIGHT = new Vector2(Game.GRID_CELL_SIZE *  0.5f, Game.GRID_CELL_SIZE *  0.5f);

        /// <summary>
        /// bounds_, cols_ and rows_ are only passed on by Clone; line generation reads the grid
        /// dimensions from grid_.
        /// </summary>
        private AABBox bounds_;
        private int cols_;
        private int rows_;
        /// <summary>
        /// uvs_ holds the 2D vertex positions and is also set as the mesh UVs; vertices_ is its 3D
        /// conversion, and both share indices with colors_.
        /// </summary>
        private Vector2[] uvs_;
        private Vector3[] vertices_;
        private Color32[] colors_;
        private int[] indices_;
        /// <summary>
        /// Half of the constructor's lineWidth; Clone doubles it back.
        /// </summary>
        private float halfLineWidth_;
        private float currTime_;
        /// <summary>
        /// Last alpha applied by setAlpha; it starts at 1 whatever alpha the line colors carry.
        /// </summary>
        private float alpha_;
        private NavGrid grid_;
        private GameObject gameObj_;
        private Mesh mesh_;

        /// <summary>
        /// Outside game mode only the fields are set, so gameObj_, mesh_ and the vertex arrays stay
        /// null, and setAlpha can only run on an object built in game mode.
        /// </summary>
        public NavGridSceneObject(NavGrid navGrid, Scene.SceneType sceneType, AABBox bounds, int columns, int rows, float lineWidth) :
               base(sceneType, Scene.ZGroup.GRID, int.MinValue)
        {       
            this.grid_ = navGrid;
            this.halfLineWidth_ = lineWidth * 0.5f;
            this.bounds_ = bounds;
            this.cols_ = columns;
            this.rows_ = rows;
            this.alpha_ = 1.0f;

            if(EditorUtilWrapper.IN_GAME_MODE)
            {
                gameObj_ = new GameObject("NavGridSceneObject", typeof(MeshRenderer), typeof(MeshFilter));
                Renderer renderer = gameObj_.GetComponent<Renderer>();
                MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
                // Reading MeshFilter.mesh gives this object its own mesh instance, which free
                // destroys later.
                mesh_ = meshFilter.mesh;

                renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = false;

                setGameObjRef(gameObj_);

                // The arrays are built first, then the mesh is cleared and vertices are set before
                // triangles, because Unity rejects triangles that index past the current vertex
                // count.
                generateVertices();
                mesh_.Clear();

                mesh_.vertices  = vertices_;
                mesh_.triangles = indices_;
                mesh_.uv        = uvs_;
                mesh_.colors32  = colors_;
            }
        }

        /// <summary>
        /// The input is clamped to 0..1, and only a change rewrites every vertex's alpha byte,
        /// overriding any alpha in a line type's color. For example, 0.5 gives (byte)(0.5 * 255) =
        /// 127 after truncation.
        /// </summary>
        public void setAlpha(float alpha)
        {
            alpha = Mathf.Clamp01(alpha);

            if (this.alpha_ != alpha)
            {
                this.alpha_ = alpha;
                byte alphaByte = (byte)(alpha_ * byte.MaxValue);

                int len = colors_.Length;
                for (int i = 0; i < len; ++i)
                {
                    colors_[i].a = alphaByte;
                }

                // Editing colors_ alone does not reach the mesh; the setter copies the array into
                // it.
                this.mesh_.colors32 = this.colors_;
            }
        }

        public float getAlpha()
        {
            return this.alpha_;
        }

        /// <summary>
        /// Only accumulates elapsed time into currTime_.
        /// </summary>
        public void update(float elapsedTime)
        {
            currTime_ += elapsedTime;
        }

        /// <summary>
        /// Vertical lines: the left edge of column 1, then each boundary between columns c and c+1
        /// for c from 1 to columns-3, then the right edge of column columns-2, so the first and
        /// last column indices get no lines. With 5 columns this is the left edge of column 1,
        /// boundaries 1|2 and 2|3, and the right edge of column 3. With 3 columns outterCol is 1,
        /// there are no inner boundaries, and both outer calls scan column 1.
        /// </summary>
        private List<LineInfo> getColumnLineInfos()
        {
            List<LineInfo> lineInfos = new List<LineInfo>();

            getLineInfosForOutterColumn(1, lineInfos, true);

            int outterCol = grid_.getColumns() - 2;
            for (int col = 1; col < outterCol; ++col)
            {
                getLineInfosForInnerColumn(col, lineInfos);
            }

            getLineInfosForOutterColumn(outterCol, lineInfos, false);

            return lineInfos;
        }

        /// <summary>
        /// Same layout for horizontal lines: the top edge of row 1, boundaries between rows r and
        /// r+1 for r from 1 to rows-3, and the bottom edge of row rows-2.
        /// </summary>
        private List<LineInfo> getRowLineInfos()
        {
            List<LineInfo> lineInfos = new List<LineInfo>();

            getLineInfosForOutterRow(1, lineInfos, true);

            int outterRow = grid_.getRows() - 2;
            for (int row = 1; row < outterRow; ++row)
            {
                getLineInfosForInnerRow(row, lineInfos);
            }

            getLineInfosForOutterRow(outterRow, lineInfos, false);

            return lineInfos;
        }

        /// <summary>
        /// Walks rows 1 to rows-2 and emits FULL_LINE segments along the outer edge, but only
        /// beside walkable cells. A run starts at the outer top corner of its first free cell and
        /// ends at the same corner of the obstacle that breaks it, which is the bottom corner of
        /// the run's last free cell.
        /// </summary>
        private void getLineInfosForOutterColumn(int col, List<LineInfo> outLineInfos, bool leftMostColumn)
        {
            // The leftmost column uses its left edge's top and bottom corners; the other call uses
            // the right edge.
            Vector2 offsetOutterSide = leftMostColumn ? OFFSET_TO_TOP_LEFT : OFFSET_TO_TOP_RIGHT;
            Vector2 offsetInnerSide  = leftMostColumn ? OFFSET_TO_BOT_LEFT : OFFSET_TO_BOT_RIGHT;

            NavGridCell currentCell = null;
            int lastIndx = grid_.getRows() - 1;
            int streak = 0;
            Vector2 prevStart = Vector2Util.ZERO;
            for (int row = 1; row < lastIndx; ++row)
            {
                currentCell = grid_.getCell(row, col);
                
                if(currentCell.isObstacle())
                {
                    if(streak > 0)
                    {
                        streak = 0;
                        outLineInfos.Add(new LineInfo(prevStart, currentCell.getPosition() + offsetOutterSide, NavGridSceneObject.NavGridLineType.FULL_LINE));
                    }
                }
                else
                {
                    if(streak == 0)
                    {
                        prevStart = currentCell.getPosition() + offsetOutterSide;
                    }
                    ++streak;
                }
            }

            // A run still open after the loop ends at the bottom corner of the last scanned cell,
            // which must be free since the streak is still counting. With 2 rows or fewer the loop
            // never runs, currentCell stays null and nothing is added.
            if (streak > 0)
            {
                streak = 0;
                outLineInfos.Add(new LineInfo(prevStart, currentCell.getPosition() + offsetInnerSide, NavGridSceneObject.NavGridLineType.FULL_LINE));
            }
        }

        /// <summary>
        /// Walks rows 1 to rows-2 along the boundary between col and col+1, keeping one open
        /// segment of type prevLineType that starts at prevStart. The segment is closed at the
        /// current left cell's top-right corner when the type changes or both cells are obstacles,
        /// so each LineInfo carries one type. Example over four rows (free|free, free|free,
        /// obstacle|free, free|free), where the obstacle has walkable cells above and below it:
        /// FULL_LINE from row 1's top to row 3's top, OBSTACLE_BORDER_FIRST across row 3, then
        /// FULL_LINE across row 4.
        /// </summary>
        private void getLineInfosForInnerColumn(int col, List<LineInfo> outLineInfos)
        {
            NavGridCell leftCell = null;
            NavGridCell rightCell = null;

            NavGridLineType prevLineType = NavGridLineType.NO_LINE;
            int leftCol = col;
            int rightCol = col + 1;
            int lastIndx = grid_.getRows() - 1;
            int streak = 0;
            Vector2 prevStart = Vector2Util.ZERO;

            for (int row = 1; row < lastIndx; ++row)
            {
                leftCell = grid_.getCell(row, leftCol);
                rightCell = grid_.getCell(row, rightCol);
                bool leftCellIsObstacle = leftCell.isObstacle();
                bool rightCellIsObstacle = rightCell.isObstacle();

                // Border case: exactly one side is an obstacle, and that obstacle either has a
                // walkable cell somewhere further out on its own side (left for a left obstacle,
                // right for a right one) or has walkable cells both above and below it. A
                // one-sided obstacle failing both tests falls to the last branch and gets a plain
                // FULL_LINE.
                if (leftCellIsObstacle != rightCellIsObstacle && 
                   (!(leftCellIsObstacle ? isLeftmostObstacle(leftCell) : isRightmostObstacle(rightCell)) ||
                   (!isTopmostObstacle(leftCellIsObstacle ? leftCell : rightCell) &&
                    !isBotmostObstacle(leftCellIsObstacle ? leftCell : rightCell))))
                {
                    NavGridLineType currLineType = leftCellIsObstacle ? NavGridLineType.OBSTACLE_BORDER_FIRST :
                                                                        NavGridLineType.OBSTACLE_BORDER_SECOND;

                    if(streak == 0)
                    {
                        prevStart = leftCell.getPosition() + OFFSET_TO_TOP_RIGHT;
                    }
                    else if(streak > 0 && prevLineType != currLineType)
                    {
                        outLineInfos.Add(new LineInfo(prevStart, leftCell.getPosition() + OFFSET_TO_TOP_RIGHT, prevLineType));
                        
                        streak = 0;
                        prevStart = leftCell.getPosition() + OFFSET_TO_TOP_RIGHT;
                    }

                    prevLineType = currLineType;
                    ++streak;
                }
                else if(leftCellIsObstacle && rightCellIsObstacle)
                {
                    if (streak > 0)
                    {
                        outLineInfos.Add(new LineInfo(prevStart, leftCell.getPosition() + OFFSET_TO_TOP_RIGHT, prevLineType));
                        streak = 0;
                    }

                    prevLineType = NavGridLineType.NO_LINE;
                }
                else
                {
                    if(streak == 0)
                    {
                        prevStart = leftCell.getPosition() + OFFSET_TO_TOP_RIGHT;
                    }
                    else if (streak > 0 && prevLineType != NavGridLineType.FULL_LINE)
                    {
                        outLineInfos.Add(new LineInfo(prevStart, leftCell.getPosition() + OFFSET_TO_TOP_RIGHT, prevLineType));

                        streak = 0;
                        prevStart = leftCell.getPosition() + OFFSET_TO_TOP_RIGHT;
                    }
                    prevLineType = NavGridLineType.FULL_LINE;
                    ++streak;
                }
            }

            // The last open segment ends at the bottom-right corner of the last row's left cell.
            if (streak > 0)
            {
                outLineInfos.Add(new LineInfo(prevStart, leftCell.getPosition() + OFFSET_TO_BOT_RIGHT, prevLineType));
                streak = 0;
            }
        }

        /// <summary>
        /// Same run logic as getLineInfosForOutterColumn, but across columns 1 to columns-2 along
        /// the top edge of the top row or the bottom edge of the bottom row. Runs start at the left
        /// corner of their first free cell, and the final run ends at the right corner of the last
        /// cell.
        /// </summary>
        private void getLineInfosForOutterRow(int row, List<LineInfo> outLineInfos, bool topMostRow)
        {
            Vector2 offsetOutterSide = topMostRow ? OFFSET_TO_TOP_LEFT : OFFSET_TO_BOT_LEFT;
            Vector2 offsetInnerSide  = topMostRow ? OFFSET_TO_TOP_RIGHT : OFFSET_TO_BOT_RIGHT;

            NavGridCell currentCell = null;
            int lastIndx = grid_.getColumns() - 1;
            int streak = 0;
            Vector2 prevStart = Vector2Util.ZERO;
            for (int col = 1; col < lastIndx; ++col)
            {
                currentCell = grid_.getCell(row, col);

                if (currentCell.isObstacle())
                {
                    if (streak > 0)
                    {
                        streak = 0;
                        outLineInfos.Add(new LineInfo(prevStart, currentCell.getPosition() + offsetOutterSide, NavGridSceneObject.NavGridLineType.FULL_LINE));
                    }
                }
                else
                {
                    if (streak == 0)
                    {
                        prevStart = currentCell.getPosition() + offsetOutterSide;
                    }
                    ++streak;
                }
            }

            if (streak > 0)
            {
                streak = 0;
                outLineInfos.Add(new LineInfo(prevStart, currentCell.getPosition() + offsetInnerSide, NavGridSceneObject.NavGridLineType.FULL_LINE));
            }
        }

        /// <summary>
        /// Mirror of getLineInfosForInnerColumn for the boundary between row and row+1, scanning
        /// columns. Segment corners are each top cell's bottom-left, the final end is the last top
        /// cell's bottom-right, and OBSTACLE_BORDER_FIRST marks a top obstacle.
        /// </summary>
        private void getLineInfosForInnerRow(int row, List<LineInfo> outLineInfos)
        {
            NavGridCell topCell = null;
            NavGridCell botCell = null;

            NavGridLineType prevLineType = NavGridLineType.NO_LINE;
            int topRow = row;
            int botRow = row + 1;
            int lastIndx = grid_.getColumns() - 1;
            int streak = 0;
            Vector2 prevStart = Vector2Util.ZERO;

            for (int col = 1; col < lastIndx; ++col)
            {
                topCell = grid_.getCell(topRow, col);
                botCell = grid_.getCell(botRow, col);
                bool topCellIsObstacle = topCell.isObstacle();
                bool botCellIsObstacle = botCell.isObstacle();

                // The outward test looks up for a top obstacle and down for a bottom one, and the
                // alternative requires walkable cells both left and right of the obstacle.
                if (topCellIsObstacle != botCellIsObstacle && 
                    (!(topCellIsObstacle ? isTopmostObstacle(topCell) : isBotmostObstacle(botCell)) ||
                    (!isLeftmostObstacle(topCellIsObstacle ? topCell : botCell) &&
                     !isRightmostObstacle(topCellIsObstacle ? topCell : botCell))))
                {
                    NavGridLineType currLineType = topCellIsObstacle ? NavGridLineType.OBSTACLE_BORDER_FIRST :
                                                                       NavGridLineType.OBSTACLE_BORDER_SECOND;

                    if (streak == 0)
                    {
                        prevStart = topCell.getPosition() + OFFSET_TO_BOT_LEFT;
                    }
                    else if (streak > 0 && prevLineType != currLineType)
                    {
                        outLineInfos.Add(new LineInfo(prevStart, topCell.getPosition() + OFFSET_TO_BOT_LEFT, prevLineType));

                        streak = 0;
                        prevStart = topCell.getPosition() + OFFSET_TO_BOT_LEFT;
                    }
                    ++streak;
                    prevLineType = currLineType;
                }
                else if (topCellIsObstacle && botCellIsObstacle)
                {
                    if (streak > 0)
                    {
                        outLineInfos.Add(new LineInfo(prevStart, topCell.getPosition() + OFFSET_TO_BOT_LEFT, prevLineType));
                        streak = 0;
                    }

                    prevLineType = NavGridLineType.NO_LINE;
                }
                else
                {
                    if (streak == 0)
                    {
                        prevStart = topCell.getPosition() + OFFSET_TO_BOT_LEFT;
                    }
                    else if (streak > 0 && prevLineType != NavGridLineType.FULL_LINE)
                    {
                        outLineInfos.Add(new LineInfo(prevStart, topCell.getPosition() + OFFSET_TO_BOT_LEFT, prevLineType));

                        streak = 0;
                        prevStart = topCell.getPosition() + OFFSET_TO_BOT_LEFT;
                    }
                    prevLineType = NavGridLineType.FULL_LINE;
                    ++streak;
                }
            }

            if (streak > 0)
            {
                outLineInfos.Add(new LineInfo(prevStart, topCell.getPosition() + OFFSET_TO_BOT_RIGHT, prevLineType));
                streak = 0;
            }
        }

        /// <summary>
        /// Follows getLeft from the cell's neighbor until it returns null, returning false at the
        /// first walkable cell. It returns true when every cell to the left is an obstacle, or when
        /// there is none.
        /// </summary>
        private bool isLeftmostObstacle(NavGridCell cell)
        {
            NavGridCell currCell = cell.getLeft();
            while (currCell != null)
            {
                if (!currCell.isObstacle())
                {
                    return false;
                }

                currCell = currCell.getLeft();
            }

            return true;
        }

        /// <summary>
        /// Same walk as isLeftmostObstacle, toward the right.
        /// </summary>
        private bool isRightmostObstacle(NavGridCell cell)
        {
            NavGridCell currCell = cell.getRight();
            while (currCell != null)
            {
                if (!currCell.isObstacle())
                {
                    return false;
                }

                currCell = currCell.getRight();
            }

            return true;
        }

        /// <summary>
        /// Same walk, upward through getUp.
        /// </summary>
        private bool isTopmostObstacle(NavGridCell cell)
        {
            NavGridCell currCell = cell.getUp();
            while (currCell != null)
            {
                if (!currCell.isObstacle())
                {
                    return false;
                }

                currCell = currCell.getUp();
            }

            return true;
        }

        /// <summary>
        /// Same walk, downward through getDown.
        /// </summary>
        private bool isBotmostObstacle(NavGridCell cell)
        {
            NavGridCell currCell = cell.getDown();
            while (currCell != null)
            {
                if (!currCell.isObstacle())
                {
                    return false;
                }

                currCell = currCell.getDown();
            }

            return true;
        }

        /// <summary>
        /// Row lines come first, then column lines, each as one quad with vertices start-first,
        /// start+second, end-first and end+second, where first and second are halfLineWidth_ times
        /// the type's multipliers, applied across the line. Example: a FULL_LINE from (0,0) to
        /// (10,0) with lineWidth 2 gives (0,-1), (0,1), (10,-1) and (10,1); OBSTACLE_BORDER_FIRST
        /// moves the negative side out to -3.
        /// </summary>
        private void generateVertices()
        {
            List<LineInfo> rowLineInfos = getRowLineInfos();
            List<LineInfo> colLineInfos = getColumnLineInfos();
            // Four vertices and six indices per line, so count/4 is the number of lines.
            int count = (rowLineInfos.Count + colLineInfos.Count) * 4;
            uvs_ = new Vector2[count];
            colors_ = new Color32[count];
            indices_ = new int[(count/4) * 6];

            Vector2 offsetUp = new Vector2(0, halfLineWidth_);
            Vector2 offsetRight = new Vector2(halfLineWidth_, 0);
            // i and j are pre-incremented, so starting at -1 makes the first quad use vertices 0
            // to 3 and indices 0 to 5.
            int i = -1;
            int j = -1;
            int len = rowLineInfos.Count;
            for (int k = 0; k < len; ++k)
            {
                LineInfo lineInfo = rowLineInfos[k];
                // Two triangles per quad, (0,1,2) and (1,3,2), relative to the quad's first
                // vertex.
                indices_[++j] = i + 1;
                indices_[++j] = i + 2;
                indices_[++j] = i + 3;
                indices_[++j] = i + 2;
                indices_[++j] = i + 4;
                indices_[++j] = i + 3;

                // Row lines are horizontal, so their width is added along y.
                Vector2 firstOffset =  offsetUp * lineInfo.type_.firstMultiplier_;
                Vector2 secondOffset = offsetUp * lineInfo.type_.secondMultiplier_;
                uvs_[++i] = lineInfo.start_ - firstOffset;
                colors_[i] = lineInfo.type_.color_;

                uvs_[++i] = lineInfo.start_ + secondOffset;
                colors_[i] = lineInfo.type_.color_;

                uvs_[++i] = lineInfo.end_ - firstOffset;
                colors_[i] = lineInfo.type_.color_;

                uvs_[++i] = lineInfo.end_ + secondOffset;
                colors_[i] = lineInfo.type_.color_;
            }

            
            len = colLineInfos.Count;

            for(int k = 0; k < len; ++k)
            {
                LineInfo lineInfo = colLineInfos[k];
                indices_[++j] = i + 1;
                indices_[++j] = i + 2;
                indices_[++j] = i + 3;
                indices_[++j] = i + 2;
                indices_[++j] = i + 4;
                indices_[++j] = i + 3;

                // Column lines are vertical, so their width is added along x.
                Vector2 firstOffset  = offsetRight * lineInfo.type_.firstMultiplier_;
                Vector2 secondOffset = offsetRight * lineInfo.type_.secondMultiplier_;
                uvs_[++i] = lineInfo.start_ - firstOffset;
                colors_[i] = lineInfo.type_.color_;

                uvs_[++i] = lineInfo.start_ + secondOffset;
                colors_[i] = lineInfo.type_.color_;

                uvs_[++i] = lineInfo.end_ - firstOffset;
                colors_[i] = lineInfo.type_.color_;

                uvs_[++i] = lineInfo.end_ + secondOffset;
                colors_[i] = lineInfo.type_.color_;
            }

            // The 2D positions are converted to the 3D vertex array, while uvs_ keeps the 2D copy
            // that the constructor also sets as the mesh UVs.
            vertices_ = PolygonUtil.To3D(uvs_);
        }

        /// <summary>
        /// Drawing is done by the MeshRenderer on gameObj_, so there is nothing to do here.
        /// </summary>
        public override void render(int offsetX, int offsetY)
        {

        }

        /// <summary>
        /// Builds a new object with its own GameObject and mesh from the same grid and settings;
        /// alpha_ restarts at 1 instead of copying the current value.
        /// </summary>
        public override object Clone()
        {
            return new NavGridSceneObject(grid_, base.getSceneType(), bounds_, cols_, rows_, halfLineWidth_ * 2);
        }

        /// <summary>
        /// Frees the SceneObject.
        /// </summary>
        public override void free()
        {
            // Unity does not release a mesh along with its GameObject, so every MeshFilter's mesh,
            // including those on inactive children, is destroyed before gameObj_ itself, and base
            // cleanup runs last.
            if(EditorUtilWrapper.IN_GAME_MODE)
            {
                MeshFilter smr;
                MeshFilter[] smrs = gameObj_.GetComponentsInChildren<MeshFilter>(true);
                foreach (MeshFilter smrbase in smrs)
                {
                    smr = smrbase;
                    if(smr != null && smr.sharedMesh != null)
                    {
                        UnityEngine.Object.Destroy(smr.sharedMesh);
                    }
                }

                UnityEngine.Object.Destroy(gameObj_);
            }

            base.free();
        }
    }
}

/*
 * A Shooter that never fires. Its effect is to place a goal object and a no-wall object at its
 * position, in both the game map's live navigation grid and its preview grid. All four objects are
 * released when it is freed.
 */
using Gfx;
using Scene;
using Limbo;
using Ragdoll;
using Math;
using UnityEngine;
using Nav;

namespace Game
{
   public class Decoy : Shooter
   {
      private NavGridGoalObject goalObj_;
      private NavGridGoalObject previewObj_;
      private NavGridNoWallObject noWallObj_;
      private NavGridNoWallObject previewNoWallObj_;

      public Decoy( Vector2 pos )
         : base( pos )
      {
         GameMap gameMap = GameMgr.Instance.getGameMap();
         NavGrid navGrid = gameMap.getGridRef();
         NavGrid previewNavGrid = gameMap.getPreviewGridRef();
         // The live grid and the preview grid each get their own copy of each marker, and every
         // copy must be freed separately in free().
         goalObj_ = navGrid.createGoalObject( pos, false );
         previewObj_ = previewNavGrid.createGoalObject( pos, false );
         noWallObj_ = navGrid.createNoWallObject( pos );
         previewNoWallObj_ = previewNavGrid.createNoWallObject( pos );
      }

      public override void update( float elapsedTime,
                                   IStat stats )
      {
      }

      public override void free()
      {
         base.free();
         goalObj_.free();
         previewObj_.free();
         noWallObj_.free();
         previewNoWallObj_.free();
      }
   }
}

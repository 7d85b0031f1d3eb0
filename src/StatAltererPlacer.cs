/*
 * A Shooter that clones the given stat alterer, moves the copy to its own position and registers
 * it with the stat manager. free() unregisters and frees that copy, so the template passed in is
 * never moved or registered.
 */
using Gfx;
using Scene;
using Limbo;
using Ragdoll;
using Math;
using UnityEngine;

namespace Game
{
   public class StatAltererPlacer : Shooter
   {
      private StatAlterer statAlterer_;

      public StatAltererPlacer( Vector2 pos,
                                StatAlterer statAlterer )
         : base( pos )
      {
         statAlterer_ = statAlterer.Clone() as StatAlterer;
         statAlterer_.moveTo( pos );
         GameMgr.Instance.getStatMgr().addStatAlterer( statAlterer_ );
      }

      public override void update( float elapsedTime,
                                   IStat stats )
      {
      }

      public override void free()
      {
         GameMgr.Instance.getStatMgr().removeStatAlterer( statAlterer_ );
         statAlterer_.free();
      }
   }
}

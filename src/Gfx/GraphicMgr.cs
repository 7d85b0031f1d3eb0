using System.Collections.Generic;

namespace Gfx {
   /// <summary>
   /// Runs the animations of the current graphic group: each scene object joins the group current
   /// when it is made, so a paused screen (group unset or another set) keeps its graphics still.
   /// </summary>
   public class GraphicMgr {
      public static readonly GraphicMgr Instance = new GraphicMgr();

      private readonly Dictionary<GraphicGroup, List<GraphicSceneObject>> groups_ = new Dictionary<GraphicGroup, List<GraphicSceneObject>>();
      private GraphicGroup current_;

      private GraphicMgr() {}

      /// <summary>Null: no group's animations run.</summary>
      public void setGraphicGroup(GraphicGroup group) {
         current_ = group;
      }

      public void update(float elapsedTime) {
         List<GraphicSceneObject> objs;
         if(current_ != null && groups_.TryGetValue(current_, out objs)) {
            foreach(GraphicSceneObject obj in objs.ToArray()) {
               obj.updateAnimation(elapsedTime);
            }
         }
      }

      internal GraphicGroup register(GraphicSceneObject obj) {
         if(current_ != null) {
            if(!groups_.ContainsKey(current_)) {
               groups_.Add(current_, new List<GraphicSceneObject>());
            }
            groups_[current_].Add(obj);
         }
         return current_;
      }

      internal void unregister(GraphicSceneObject obj, GraphicGroup group) {
         if(group != null) {
            groups_[group].Remove(obj);
         }
      }
   }
}

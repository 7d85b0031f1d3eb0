namespace Nav {
   /// <summary>
   /// Told when a goal joins or leaves a grid. Layers are the goals' visiting order: a goal added
   /// at a layer takes that index and the later goals move up by one; a removed goal's later goals
   /// move down by one.
   /// </summary>
   public interface INavGridGoalListener {
      void onGoalAdded(int goalLayer);
      void onGoalRemoved(int goalLayer);
   }
}

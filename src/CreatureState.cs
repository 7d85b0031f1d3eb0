using Util;

namespace Game
{
    /// <summary>
    /// What a creature is doing: walking its path, being pushed back, dying or dead.
    /// </summary>
    public class CreatureState : CustomEnum<CreatureState>
    {
        public static readonly CreatureState WALKING = new CreatureState("Walking");
        public static readonly CreatureState KNOCKBACKED = new CreatureState("Knockbacked");
        public static readonly CreatureState DYING = new CreatureState("Dying");
        public static readonly CreatureState DEAD = new CreatureState("Dead");

        private CreatureState(string name)
            : base(name)
        {
        }
    }
}

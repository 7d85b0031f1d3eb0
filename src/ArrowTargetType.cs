/*
 * Description:	Defines possible goals used by the tutorial arrow that tells the
 *				player where to go.
 */

namespace Game
{
	/*
	 * Identifies where in the scene we should point, for tutorial.
	 */
	public class ArrowTargetType : Util.CustomEnum<ArrowTargetType>
	{
		/// <summary>
		/// Each value passes a distinct string name to the CustomEnum base; SIZE below is the one
		/// exception.
		/// </summary>
		public static readonly ArrowTargetType BASE = new ArrowTargetType("Base");
		public static readonly ArrowTargetType SHIELD = new ArrowTargetType("Shield");
		/// <summary>
		/// The six tower button targets are numbered 1 to 6 in both the field name and the string,
		/// so a seventh button needs its own entry here.
		/// </summary>
		public static readonly ArrowTargetType TOWER_BTN_1 = new ArrowTargetType("TowerBtn1");
		public static readonly ArrowTargetType TOWER_BTN_2 = new ArrowTargetType("TowerBtn2");
		public static readonly ArrowTargetType TOWER_BTN_3 = new ArrowTargetType("TowerBtn3");
		public static readonly ArrowTargetType TOWER_BTN_4 = new ArrowTargetType("TowerBtn4");
		public static readonly ArrowTargetType TOWER_BTN_5 = new ArrowTargetType("TowerBtn5");
		public static readonly ArrowTargetType TOWER_BTN_6 = new ArrowTargetType("TowerBtn6");
		public static readonly ArrowTargetType WORKER_BTN = new ArrowTargetType("WorkerBtn");
		public static readonly ArrowTargetType ENERGY = new ArrowTargetType("Energy");
		public static readonly ArrowTargetType MINERAL_ICON = new ArrowTargetType("MineralIcon");
		public static readonly ArrowTargetType MINERAL_TEXT = new ArrowTargetType("MineralText");
		public static readonly ArrowTargetType ENERGY_ICON = new ArrowTargetType("EnergyIcon");
		public static readonly ArrowTargetType ENERGY_TEXT = new ArrowTargetType("EnergyText");
		public static readonly ArrowTargetType POINT_OF_INTEREST = new ArrowTargetType("PointOfInterest");
		public static readonly ArrowTargetType WAVE_BTN = new ArrowTargetType("WaveBtn");
		/// <summary>
		/// SIZE is the only value built with a null name, and it is declared after every named
		/// target.
		/// </summary>
		public static readonly ArrowTargetType SIZE = new ArrowTargetType(null);

		/// <summary>
		/// The constructor is private, so code outside this class can only use the values declared
		/// here and cannot create new ones.
		/// </summary>
		private ArrowTargetType(string name) : base(name) {}
	}
}

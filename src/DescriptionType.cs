/*
 * Defines the fixed set of named stat categories used by Description, each a static instance of
 * CustomEnum<DescriptionType> created once. In game mode, each named instance measures its label
 * by building the label text through UiMgr, then keeps only its width and a label color for layout
 * code to read back. Outside game mode, and for the unnamed SIZE entry, nothing is measured, and
 * width and color keep their default values.
 */
using Gfx;
using Math;
using UnityEngine;
using Util;

namespace Game {
   public class DescriptionType : CustomEnum<DescriptionType> {
      /// <summary>
      /// Declared above the instances because static initializers run in textual order, so it is
      /// set before the constructors below copy it. If it were moved below them, they would copy an
      /// unset color.
      /// </summary>
      public static Color DEFAULT_LABEL_COLOR = ColorUtil.GREEN.LightenedCopy(2f / 3f);

      public static readonly DescriptionType NAME = new DescriptionType("Name");
      public static readonly DescriptionType SHORTCUT = new DescriptionType("Shortcut Key");
      public static readonly DescriptionType COST = new DescriptionType("Cost");
      public static readonly DescriptionType UPGRADE_COST = new DescriptionType("Upgrade");
      public static readonly DescriptionType HP = new DescriptionType("Health");
      public static readonly DescriptionType DMG = new DescriptionType("Damage");
      /// <summary>
      /// Its name differs from DMG's only by a trailing space, which keeps the two names distinct
      /// strings.
      /// </summary>
      public static readonly DescriptionType DMG_OVER_TIME = new DescriptionType("Damage ");
      public static readonly DescriptionType EXPLOSION_DMG = new DescriptionType("Explosion");
      public static readonly DescriptionType MOLTEN_DMG = new DescriptionType("Heat");
      public static readonly DescriptionType CLUSTER_DMG = new DescriptionType("Clusters");
      public static readonly DescriptionType DEF = new DescriptionType("Defense");
      public static readonly DescriptionType ATK_SPD = new DescriptionType("Atk Speed");
      public static readonly DescriptionType DELAY = new DescriptionType("Atk Delay");
      public static readonly DescriptionType AREA = new DescriptionType("Area");
      public static readonly DescriptionType EFFECT = new DescriptionType("Effect");
      public static readonly DescriptionType TARGETS = new DescriptionType("Targets");
      public static readonly DescriptionType BOUNCES = new DescriptionType("Bounces");
      public static readonly DescriptionType SLOW = new DescriptionType("Slow");
      public static readonly DescriptionType STUN = new DescriptionType("Stun");
      public static readonly DescriptionType ARMOR_BREAK = new DescriptionType("Defense Loss");
      public static readonly DescriptionType BUFF = new DescriptionType("Boost");
      public static readonly DescriptionType DEBUFF = new DescriptionType("Loss");
      public static readonly DescriptionType DISTANCE = new DescriptionType("Distance");
      public static readonly DescriptionType DURATION = new DescriptionType("Duration");
      public static readonly DescriptionType COOLDOWN = new DescriptionType("Cooldown");
      public static readonly DescriptionType DESCRIPTION = new DescriptionType("Description");

      public static readonly DescriptionType GAME_TIME = new DescriptionType("Game Time");
      public static readonly DescriptionType TOWERS_BUILT = new DescriptionType("Towers Built");
      public static readonly DescriptionType WORKERS_BUILT = new DescriptionType("Workers Built");
      public static readonly DescriptionType MINERALS_MINED = new DescriptionType("Minerals Mined");
      public static readonly DescriptionType ENERGY_GATHERED = new DescriptionType("Energy Acquired");
      public static readonly DescriptionType ENERGY_MISSED = new DescriptionType("Energy Missed");
      public static readonly DescriptionType SHIELDS_LOST = new DescriptionType("Shields Lost");
      public static readonly DescriptionType INVADERS_DESTROYED = new DescriptionType("Invaders Destroyed");
      public static readonly DescriptionType MINIONS_STOPPED = new DescriptionType("Minions");
      public static readonly DescriptionType LEADERS_STOPPED = new DescriptionType("Leaders");
      public static readonly DescriptionType BOSSES_STOPPED = new DescriptionType("Bosses");
      public static readonly DescriptionType TIME_MULTIPLIER = new DescriptionType("Time Multiplier");
      public static readonly DescriptionType SHIELD_MULTIPLIER = new DescriptionType("Server Encryption Bonus");
      public static readonly DescriptionType SCORE = new DescriptionType("Score");

      /// <summary>
      /// Built with a null name, so neither constructor measures it, and it keeps width 0 and a
      /// default color.
      /// </summary>
      public static readonly DescriptionType SIZE = new DescriptionType(null);


      /// <summary>
      /// Creates the label only to read its bounds into dims and then frees it at once, keeping
      /// just the width. The label color becomes DEFAULT_LABEL_COLOR, which is why that field must
      /// already be set when this runs.
      /// </summary>
      private DescriptionType(string name) : base(name) {
         if (name != null && EditorUtilWrapper.IN_GAME_MODE) {
            AABBox dims = default(AABBox);
            Text labelGfx = UiMgr.CreateLabelText(name, -1, ref dims);
            labelGfx.free();
            width_ = dims.width_;
            labelColor_ = DEFAULT_LABEL_COLOR;
         }
      }

      /// <summary>
      /// Measures the label the same way but takes a caller-chosen color, which is likewise set
      /// only in game mode for a non-null name.
      /// </summary>
      private DescriptionType(string name, UnityEngine.Color labelColor) : base(name) {
         if (name != null && EditorUtilWrapper.IN_GAME_MODE) {
            AABBox dims = default(AABBox);
            Text labelGfx = UiMgr.CreateLabelText(name, -1, ref dims);
            labelGfx.free();
            width_ = dims.width_;
            labelColor_ = labelColor;
         }
      }

      /// <summary>
      /// Returns 0 when no measurement was made, either outside game mode or for SIZE.
      /// </summary>
      public float getLabelWidth() {
         return width_;
      }

      public UnityEngine.Color getLabelColor() {
         return labelColor_;
      }

      private float width_;
      private UnityEngine.Color labelColor_;
   }
}

/*
 * Pairs a stat type with a modifier that holds an additive part (mod_) and a multiplier (mul_),
 * and turns that pair into display descriptions. The loading code fills the two fields by name
 * through GetLoadableParams. The public constructor and Clone both copy the modifier, so each
 * alteration owns its own.
 */
using System;
using Gfx;
using Scene;
using Limbo;
using Ragdoll;
using Loading;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
   // alters a statType of a Tower by grabbing its Stats object.
   public class StatAlteration : ICloneable
   {
      /// <summary>
      /// These field names are looked up by string in GetLoadableParams, so renaming them breaks
      /// loading.
      /// </summary>
      internal StatModifier mod_;
      internal StatType type_;

      /// <summary>
      /// The parameterless constructor leaves type_ and mod_ at their defaults, so mod_ stays null
      /// until something sets it.
      /// </summary>
      private StatAlteration()
      {
      }

      public StatAlteration( StatType type,
                             StatModifier mod )
      {
         type_ = type;
         // Cloned so that later changes to the caller's modifier do not reach this alteration;
         // Clone() gets its deep copy through this constructor.
         mod_ = mod.Clone() as StatModifier;
      }

      private static List<Loadable> GetLoadableParams()
      {
         // used by the loading code to load in a StatAlteration.
         List<Loadable> paramList = new List<Loadable>();
         paramList.Add( LoadableCustomEnum.CreateInstance<StatType>( "StatType",
                                                                     null,
                                                                     LoadableUtil.SetVarByNameCallback<StatAlteration, StatType>( "type_" ) ) );
         paramList.Add( LoadableObject.CreateInstance<StatModifier>( "AlterationInfo",
                                                                     LoadableUtil.SetVarByNameCallback<StatAlteration, StatModifier>( "mod_" ) ) );
         return paramList;
      }

      public List<Description> getDescriptions()
      {
         List<Description> descriptions = new List<Description>();

         // Each part is rounded toward zero for display: the multiplier to whole percent, the
         // additive part to one decimal. The 0.000001 nudge keeps float error from losing a step.
         // For example, a multiplier 0.2 above the default gives Floor(20.0001) = 20, and one 0.35
         // below gives Ceil(-35.0001) = -35.
         int positiveMultiPercent = ( int )Mathf.Floor( ( mod_.mul_ - StatModifier.DEFAULT_MUL + 0.000001f ) * 100 );
         int negativeMultiPercent = ( int )Mathf.Ceil( ( mod_.mul_ - StatModifier.DEFAULT_MUL - 0.000001f ) * 100 );
         float positiveMod = Mathf.Floor( ( mod_.mod_ - StatModifier.DEFAULT_MOD + 0.000001f ) * 10 ) / 10.0f;
         float negativeMod = Mathf.Ceil( ( mod_.mod_ - StatModifier.DEFAULT_MOD - 0.000001f ) * 10 ) / 10.0f;

         // A lowered HP regen is shown only as damage over time, with the sign flipped, so 1.5
         // below the default reads "1.5 / sec". The multiplier is not shown in this case.
         if ( type_ == StatType.HP_REGEN &&
              mod_.mod_ < StatModifier.DEFAULT_MOD )
         {
            descriptions.Add( new Description( DescriptionType.DMG_OVER_TIME,
                                               ( -negativeMod ).ToString() +
                                               " / sec" ) );
            return descriptions;
         }
         else if ( mod_.mod_ != StatModifier.DEFAULT_MOD &&
                   mod_.mul_ != StatModifier.DEFAULT_MUL )
         {
            // These sign checks compare mod_ against 0 and mul_ against its default. Mixed signs fall
            // through to separate entries.
            if ( mod_.mod_ > 0 && mod_.mul_ > StatModifier.DEFAULT_MUL )
            {
               descriptions.Add( new Description( DescriptionType.BUFF,
                                                  positiveMod.ToString() +
                                                  " and " + positiveMultiPercent.ToString() + "%" ) );
               return descriptions;
            }
            else if ( mod_.mod_ < 0 && mod_.mul_ < StatModifier.DEFAULT_MUL )
            {
               descriptions.Add( new Description( DescriptionType.DEBUFF,
                                                  negativeMod.ToString() +
                                                  " and " + negativeMultiPercent.ToString() + "%" ) );
               return descriptions;
            }
         }

         // Each part that differs from its default adds its own entry, BUFF or DEBUFF by its raw
         // sign (the multiplier by its side of the default), giving zero to two entries.
         if ( mod_.mod_ == StatModifier.DEFAULT_MOD )
         {
            // do nothing
         }
         else if ( mod_.mod_ > 0 )
         {
            descriptions.Add( new Description( DescriptionType.BUFF,
                                               positiveMod.ToString() ) );
         }
         else
         {
            descriptions.Add( new Description( DescriptionType.DEBUFF,
                                               negativeMod.ToString() ) );
         }

         if ( mod_.mul_ == StatModifier.DEFAULT_MUL )
         {
            // do nothing
         }
         else if ( mod_.mul_ > StatModifier.DEFAULT_MUL )
         {
            descriptions.Add( new Description( DescriptionType.BUFF,
                                               positiveMultiPercent.ToString() + "%" ) );
         }
         else
         {
            descriptions.Add( new Description( DescriptionType.DEBUFF,
                                               negativeMultiPercent.ToString() + "%" ) );
         }

         return descriptions;
      }

      #region ICloneable Members

      /// <summary>
      /// Builds the copy through the public constructor, so the modifier is cloned as well.
      /// </summary>
      public object Clone()
      {
         StatAlteration sa = new StatAlteration( type_,
                                                 mod_ );

         return sa;
      }

      #endregion
   }
}

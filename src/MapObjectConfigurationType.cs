/*
 * Defines the configuration kinds as CustomEnum values. Area configurations pass AREA to the base
 * constructor, portals pass LINK, and decoy and single-object configurations pass SINGLE.
 */
using System;

using Util;

namespace Game
{
  // ================================================================================
  //  class MapObjectConfigurationType
  // ================================================================================
  public class MapObjectConfigurationType : CustomEnum<MapObjectConfigurationType>
  {
    public MapObjectConfigurationType( String name ) : base(name) { }

    public static readonly MapObjectConfigurationType SINGLE = new MapObjectConfigurationType("Single");
    public static readonly MapObjectConfigurationType AREA   = new MapObjectConfigurationType("Area");
    public static readonly MapObjectConfigurationType LINK   = new MapObjectConfigurationType("Link");

    /// <summary>
    /// Unlike the other three values, SIZE is created with a null name.
    /// </summary>
    public static readonly MapObjectConfigurationType SIZE = new MapObjectConfigurationType(null);
  }
}

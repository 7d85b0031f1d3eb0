/*
 * Defines a closed set of named tower shape values. A private constructor builds each one once,
 * passing a name string to the CustomEnum base and keeping a shape configuration in shapeConfig_.
 * Most values use ShapeConfigComplex with an explicit list of Vector2 points. Those points are
 * written as literal coordinates, as Vector2Util.Create results, or as a fixed center plus a
 * Create offset; a few values use ShapeConfigSimple or ShapeConfigCircle instead. Private static
 * floats feed the coordinates of later values. C# runs static field initializers top to bottom,
 * and a field read before its own initializer has run still holds 0, so the textual order of these
 * fields matters.
 */
namespace Game
{
using Loading;
using UnityEngine;
using Util;
using Gfx;
using Math;

/// <summary>
/// The constructor is private, so the only instances are the static readonly fields declared below.
/// Callers pass these references around rather than creating new values.
/// </summary>
public class TowerShapeVectorType : CustomEnum<TowerShapeVectorType>
{
    /// <summary>
    /// The only value that uses ShapeConfigCircle, so its geometry comes from that class rather
    /// than from a point list here.
    /// </summary>
    static public readonly TowerShapeVectorType CIRCLE          = new TowerShapeVectorType("Circle",      new ShapeConfigCircle());
    /// <summary>
    /// Mathf.Cos takes radians, so the 30 is multiplied by MathUtil.PI_OVER_180 first. The result,
    /// about 0.866, sets the x of the two base points, which mirror each other in x at y -0.75,
    /// with the apex at (0,0.75).
    /// </summary>
    static public readonly TowerShapeVectorType TRIANGLE        = new TowerShapeVectorType("Triangle",
        new ShapeConfigComplex(true, false, new Vector2(0.0f, 0.75f), new Vector2(-Mathf.Cos(30.0f*MathUtil.PI_OVER_180), -0.75f), new Vector2(Mathf.Cos(30.0f*MathUtil.PI_OVER_180), -0.75f)));
    /// <summary>
    /// Uses ShapeConfigSimple with a float and a count. HEXAGONE below passes the same -90 with a
    /// count of 6.
    /// </summary>
    static public readonly TowerShapeVectorType PENTAGONE       = new TowerShapeVectorType("Pentagone",   new ShapeConfigSimple(-90f, 5));
    /// <summary>
    /// Shares its count of 4 with LOSANGE and differs only in the float, 45 versus 0, so editing
    /// one leaves the other untouched.
    /// </summary>
    static public readonly TowerShapeVectorType SQUARE          = new TowerShapeVectorType("Square",      new ShapeConfigSimple(45f, 4));
    /// <summary>
    /// Same count as SQUARE, with 0 instead of 45 as the first argument.
    /// </summary>
    static public readonly TowerShapeVectorType LOSANGE         = new TowerShapeVectorType("Losange",     new ShapeConfigSimple(0f, 4));
    /// <summary>
    /// The only ShapeConfigComplex here whose second flag is true; all the others pass false there.
    /// Its twenty points run from (0,1) through (1,0), (0,-1) and (-1,0), with four points between
    /// each pair. Each group of four is the previous group mapped by (x,y) to (y,-x). For example,
    /// (0.4,0.6), (0.2,0.4), (0.4,0.2), (0.6,0.4) become (0.6,-0.4), (0.4,-0.2), (0.2,-0.4),
    /// (0.4,-0.6). Editing one group without the others breaks that rotation.
    /// </summary>
    static public readonly TowerShapeVectorType LOSANGE_QUAD    = new TowerShapeVectorType("LosangeQuad",
        new ShapeConfigComplex(true, true,
            new Vector2(0, 1.0f),
            new Vector2(0.4f, 0.6f),
            new Vector2(0.2f, 0.4f),
            new Vector2(0.4f, 0.2f),
            new Vector2(0.6f, 0.4f),
            new Vector2(1.0f, 0),
            new Vector2(0.6f, -0.4f),
            new Vector2(0.4f, -0.2f),
            new Vector2(0.2f, -0.4f),
            new Vector2(0.4f, -0.6f),
            new Vector2(0, -1.0f),
            new Vector2(-0.4f, -0.6f),
            new Vector2(-0.2f, -0.4f),
            new Vector2(-0.4f, -0.2f),
            new Vector2(-0.6f, -0.4f),
            new Vector2(-1.0f, 0),
            new Vector2(-0.6f, 0.4f),
            new Vector2(-0.4f, 0.2f),
            new Vector2(-0.2f, 0.4f),
            new Vector2(-0.4f, 0.6f)
            )
        );
    /// <summary>
    /// Twelve points. The second six are the first six with both coordinates negated, so (0,1) and
    /// (0.7,0.3) become (0,-1) and (-0.7,-0.3). Because of that, (0,-0.4) and (0,0.4) each occur
    /// twice in the list.
    /// </summary>
    static public readonly TowerShapeVectorType LOSANGE_CHAIN   = new TowerShapeVectorType("LosangeChain",
        new ShapeConfigComplex(
            true, false,
            new Vector2(0f,  1f),
            new Vector2(0.7f, 0.3f),
            new Vector2(0f, -0.4f), 
            new Vector2(-0.4f, 0f), 
            new Vector2(0f,  0.4f),
            new Vector2(0.7f, -0.3f),
            new Vector2(0, -1.0f),
            new Vector2(-0.7f, -0.3f), 
            new Vector2(0f,  0.4f),
            new Vector2(0.4f, 0f),
            new Vector2(0f, -0.4f),
            new Vector2(-0.7f, 0.3f)
            )
        );
    /// <summary>
    /// Sixteen points cycle through an axis point at distance 1, then a 0.25/0.75 point, a diagonal
    /// built from MathUtil.SQRT1_2, a 0.75/0.25 point, and the next axis point. In the first
    /// quadrant that is (0,1), (0.25,0.75), diagonal, (0.75,0.25), (1,0). Keep the order when
    /// editing, since it is the order of the outline.
    /// </summary>
    static public readonly TowerShapeVectorType LOSANGE_OUT     = new TowerShapeVectorType("LosangeOut",
        new ShapeConfigComplex(
            true,false,
            new Vector2( 0f,   1.0f ),
            new Vector2( 0.25f, 0.75f ),
            new Vector2( MathUtil.SQRT1_2,  MathUtil.SQRT1_2 ),
            new Vector2( 0.75f, 0.25f ),
            new Vector2( 1,    0f),
            new Vector2( 0.75f, -0.25f ),
            new Vector2( MathUtil.SQRT1_2, -MathUtil.SQRT1_2 ),
            new Vector2( 0.25f, -0.75f ),
            new Vector2( 0f,   -1.0f ),
            new Vector2( -0.25f, -0.75f ),
            new Vector2( -MathUtil.SQRT1_2, -MathUtil.SQRT1_2 ),
            new Vector2( -0.75f, -0.25f ),
            new Vector2( -1,    0f),
            new Vector2( -0.75f, 0.25f ),
            new Vector2( -MathUtil.SQRT1_2, MathUtil.SQRT1_2 ),
            new Vector2( -0.25f, 0.75f )
            )
        );
    /// <summary>
    /// (1,0) and (-1,0) each appear twice. The path reaches (1,0), loops through (0.6,-0.4),
    /// (0.2,0) and (0.6,0.4), returns to (1,0), and only then goes on to (0,-1). The left half
    /// repeats this with both coordinates negated.
    /// </summary>
    static public readonly TowerShapeVectorType LOSANGE_ROLL    = new TowerShapeVectorType("LosangeRoll",
        new ShapeConfigComplex( 
            true, false,
            new Vector2(0f,   1f),
            new Vector2(1f,   0f),
            new Vector2(0.6f, -0.4f), 
            new Vector2(0.2f, 0f), 
            new Vector2(0.6f,  0.4f), 
            new Vector2(1f,   0f),
            new Vector2(0f,   -1f),
            new Vector2(-1f,  0f),
            new Vector2(-0.6f,  0.4f),
            new Vector2(-0.2f, 0f),
            new Vector2(-0.6f, -0.4f), 
            new Vector2(-1f,   0f)
            )
        );

    //Splitshot
    private static readonly float LONG_DIST   = 0.85f;
    /// <summary>
    /// Derived as 1 - 0.85 = 0.15 (to float precision), so SHORT_DIST plus LONG_DIST is 1. It has
    /// to stay after LONG_DIST and before LOSANGE_BEAM; otherwise it or the beam points would read
    /// an uninitialized 0.
    /// </summary>
    private static readonly float SHORT_DIST  = 1f-LONG_DIST;
    /// <summary>
    /// Nine points built only from ±0.15 and ±0.85. The list starts at (-0.15,-0.15) and then
    /// visits one pair per quadrant, such as (-0.15,-0.85) and (-0.85,-0.15), each pair swapping
    /// which coordinate is long. Changing the two constants moves every point together.
    /// </summary>
    static public readonly TowerShapeVectorType LOSANGE_BEAM    = new TowerShapeVectorType("LosangeBeam",
        new ShapeConfigComplex(
            true , false,
            new Vector2(-SHORT_DIST, -SHORT_DIST),
            new Vector2(-SHORT_DIST, -LONG_DIST),
            new Vector2(-LONG_DIST, -SHORT_DIST),
            new Vector2( LONG_DIST, -SHORT_DIST),
            new Vector2( SHORT_DIST, -LONG_DIST),
            new Vector2( SHORT_DIST,  LONG_DIST),
            new Vector2( LONG_DIST,  SHORT_DIST),
            new Vector2(-LONG_DIST,  SHORT_DIST),
            new Vector2(-SHORT_DIST,  LONG_DIST)
            )
        );

    /// <summary>
    /// Six unit-length Create points with first arguments 45, 90 and 135, then -45, -90 and -135.
    /// The second group negates the first group's arguments in the same order.
    /// </summary>
    static public readonly TowerShapeVectorType XSHAPE          = new TowerShapeVectorType("XShape", 
        new ShapeConfigComplex(
            true, false,Vector2Util.Create(45f,1f),
            Vector2Util.Create(90f,1f),
            Vector2Util.Create(135f,1f),
            Vector2Util.Create(-45f,1f),
            Vector2Util.Create(-90f,1f),
            Vector2Util.Create(-135f,1f)));

    /// <summary>
    /// Eight entries, but 45, 225, 135 and -45 each occur twice. The list therefore revisits
    /// earlier points rather than giving eight distinct corners.
    /// </summary>
    static public readonly TowerShapeVectorType XSQUARE         = new TowerShapeVectorType("XSquare", 
        new ShapeConfigComplex(
            true, false,Vector2Util.Create(45f,1f),
            Vector2Util.Create(225f,1f),
            Vector2Util.Create(135f,1f),
            Vector2Util.Create(-45f,1f),
            Vector2Util.Create(225f,1f),
            Vector2Util.Create(45f,1f),
            Vector2Util.Create(-45f,1f),
            Vector2Util.Create(135f,1f)));

    /// <summary>
    /// Nine unit-length points in three groups of three. Within each group the first argument steps
    /// by 30: 60/90/120, then -60/-30/0, then 180/210/240.
    /// </summary>
    static public readonly TowerShapeVectorType XRADIO_ACTIVE   = new TowerShapeVectorType("XRadioActive", 
        new ShapeConfigComplex(
            true, false,Vector2Util.Create(60f,1f),
            Vector2Util.Create(90f,1f),
            Vector2Util.Create(120f,1f),
            Vector2Util.Create(-60f,1f),
            Vector2Util.Create(-30f,1f),
            Vector2Util.Create(0f,1f),
            Vector2Util.Create(180f,1f),
            Vector2Util.Create(210f,1f),
            Vector2Util.Create(240f,1f)));

    /// <summary>
    /// Six unit-length points in two groups of three first arguments: -45/0/45, then -135/180/135.
    /// </summary>
    static public readonly TowerShapeVectorType XLOOP          = new TowerShapeVectorType("XLoop", 
        new ShapeConfigComplex(
            true, false,Vector2Util.Create(-45f,1f),
            Vector2Util.Create(0f,1f),
            Vector2Util.Create(45f,1f),
            Vector2Util.Create(-135f,1f),
            Vector2Util.Create(180f,1f),
            Vector2Util.Create(135f,1f)
            ));

    /// <summary>
    /// Ten literal points. The first four, (0,-1), (0.87,0.5), (0,1) and (-0.87,0.5), come back in
    /// the second pass. That pass inserts (0.87,-0.75) and (-0.87,-0.75), so it runs up vertical
    /// sides at x ±0.87 instead of the diagonals.
    /// </summary>
    static public readonly TowerShapeVectorType XARMOR          = new TowerShapeVectorType("XArmor", 
        new ShapeConfigComplex(
        true, false,
        new Vector2(0.0f, -1.0f),
        new Vector2(0.87f, 0.5f),
        new Vector2(0f, 1f), 
        new Vector2(-0.87f, 0.5f),
        new Vector2(0.0f, -1.0f),
        new Vector2(0.87f, -0.75f), 
        new Vector2(0.87f, 0.5f), 
        new Vector2(0f, 1f), 
        new Vector2(-0.87f, 0.5f), 
        new Vector2(-0.87f, -0.75f)));

    /// <summary>
    /// The first five points go (0,-1), (-0.87,0.5), (0,1), (0.87,0.5) and back to (0,-1). The last
    /// three form a smaller inner triple at x ±0.5742, y -0.01, with its top at (0,0.32). The first
    /// four points are also XDROP's whole list.
    /// </summary>
    static public readonly TowerShapeVectorType XDOUBLE_DROP   = new TowerShapeVectorType("XDoubleDrop", 
        new ShapeConfigComplex(
        true, false,
        new Vector2(0f, -1f),
        new Vector2(-0.87f, 0.5f),
        new Vector2(0f, 1f), 
        new Vector2(0.87f, 0.5f),
        new Vector2(0f, -1f),
        new Vector2(-0.5742f, -0.01f), 
        new Vector2(0f, 0.32f),
        new Vector2(0.5742f, -0.01f)));

    /// <summary>
    /// The same four points, in the same order, as the start of XDOUBLE_DROP, without the inner
    /// triple. XARMOR visits (0.87,0.5) second, whereas this list visits (-0.87,0.5) second.
    /// </summary>
    static public readonly TowerShapeVectorType XDROP          = new TowerShapeVectorType("XDrop", 
        new ShapeConfigComplex(true, false,
            new Vector2(0f, -1f),
            new Vector2(-0.87f, 0.5f),
            new Vector2(0f, 1f), 
            new Vector2(0.87f, 0.5f)));

    /// <summary>
    /// A count of 6 with the same -90 first argument as PENTAGONE.
    /// </summary>
    static public readonly TowerShapeVectorType HEXAGONE        = new TowerShapeVectorType("Hexagone", new ShapeConfigSimple(-90f, 6));
    /// <summary>
    /// Ten points: Create points at -90 and 90 with length 1, plus eight literal points at x ±0.433
    /// and y ±0.25 or ±0.75. Between the two Create points, each side zigzags between x -0.433 and
    /// 0.433 as y advances.
    /// </summary>
    static public readonly TowerShapeVectorType HEXAGONE_WEIRD  = new TowerShapeVectorType("HexagoneWeird",
        new ShapeConfigComplex(true, false,
            Vector2Util.Create(-90f,1f),
            new Vector2(-0.433f, -0.75f),
            new Vector2( 0.433f, -0.25f),
            new Vector2( 0.433f, 0.25f),
            new Vector2(-0.433f, 0.75f),
            Vector2Util.Create( 90f, 1f),
            new Vector2( 0.433f, 0.75f),
            new Vector2(-0.433f, 0.25f),
            new Vector2(-0.433f,-0.25f),
            new Vector2( 0.433f,-0.75f)
            )
        );
    /// <summary>
    /// Eight unit-length points with first arguments -90, -150, 90, -30, -90, 150, 90, 30. Both -90
    /// and 90 occur twice, so the path passes through those points twice.
    /// </summary>
    static public readonly TowerShapeVectorType HEXAGONE_CROSS  = new TowerShapeVectorType("HexagoneCross",
        new ShapeConfigComplex(true, false,
            Vector2Util.Create(-90f,1f),
            Vector2Util.Create(-150f, 1f),
            Vector2Util.Create( 90f,1f),
            Vector2Util.Create(-30f,1f),
            Vector2Util.Create(-90f,1f),
            Vector2Util.Create( 150f, 1f),
            Vector2Util.Create( 90f, 1f),
            Vector2Util.Create( 30f, 1f)
            )
        );
    /// <summary>
    /// The literal point (-0.29,-0.5) occurs twice. It follows each run of three Create points:
    /// -90, 30 and 150 first, then -30, 90 and -150.
    /// </summary>
    static public readonly TowerShapeVectorType HEXAGONE_STAR   = new TowerShapeVectorType("HexagoneStar",
        new ShapeConfigComplex(true, false,
            Vector2Util.Create(-90f,1f),
            Vector2Util.Create(30f, 1f),
            Vector2Util.Create( 150f,1f),
            new Vector2(-0.29f, -0.5f),
            Vector2Util.Create(-30f,1f),
            Vector2Util.Create(90f, 1f),
            Vector2Util.Create(-150f, 1f),
            new Vector2(-0.29f, -0.5f)
            )
        );
    /// <summary>
    /// Thirty points in six groups of five. Each group opens with one length-1 Create point, at
    /// -90, -30, 30, 90, 150 or -150 in turn, followed by four literal points. The first group adds
    /// (0.29,-0.833), (0.19,-0.67), (0.48,-0.5) and (0.58,-0.67) before the path reaches the -30
    /// point.
    /// </summary>
    static public readonly TowerShapeVectorType HEXAGONE_FLAKE  = new TowerShapeVectorType("HexagoneFlake",
        new ShapeConfigComplex(true, false,
            Vector2Util.Create(-90f,1f),
            new Vector2(0.29f, -0.833f),
            new Vector2( 0.19f, -0.67f),
            new Vector2( 0.48f, -0.5f),
            new Vector2( 0.58f, -0.67f),
            Vector2Util.Create(-30f, 1f),
            new Vector2(0.87f, -0.167f),
            new Vector2( 0.67f, -0.167f),
            new Vector2( 0.67f,  0.167f),
            new Vector2( 0.87f, 0.167f),
            Vector2Util.Create(30f, 1f),
            new Vector2(0.58f,  0.67f),
            new Vector2( 0.48f, 0.5f),
            new Vector2( 0.19f, 0.67f),
            new Vector2( 0.29f, 0.833f),
            Vector2Util.Create(90f, 1f),
            new Vector2(-0.29f, 0.833f),
            new Vector2(-0.19f, 0.67f),
            new Vector2(-0.48f, 0.5f),
            new Vector2(-0.58f, 0.67f),             
            Vector2Util.Create(150f, 1f),
            new Vector2(-0.87f,  0.167f),
            new Vector2(-0.67f,  0.167f),
            new Vector2(-0.67f, -0.167f),
            new Vector2(-0.87f, -0.167f),
            Vector2Util.Create(-150f, 1f),
            new Vector2(-0.58f, -0.67f),
            new Vector2(-0.48f, -0.5f),
            new Vector2(-0.19f, -0.67f),
            new Vector2(-0.29f, -0.833f)
            )
        );
    /// <summary>
    /// The only ShapeConfigComplex here whose first flag is false. It has three lobes, with
    /// directions -90, 30 and 150. Each lobe starts at Vector2Util.ZERO, goes to Create(dir,0.2),
    /// then to Create(dir,0.6) plus an offset at dir-90, to Create(dir,1), to Create(dir,0.6) plus
    /// an offset at dir+90, and back to Create(dir,0.2). For -90 the offsets use 180 and 0; for 30
    /// they use -60 and 120.
    /// </summary>
    static public readonly TowerShapeVectorType HEXAGONE_CUBE   = new TowerShapeVectorType("HexagoneCube",
        new ShapeConfigComplex(false, false,
            Vector2Util.ZERO,
            Vector2Util.Create(-90f, 0.2f),
            Vector2Util.Create(-90f, 0.6f) + Vector2Util.Create(180f, 0.6928f),
            Vector2Util.Create(-90f, 1f),
            Vector2Util.Create(-90f, 0.6f) + Vector2Util.Create(  0f, 0.6928f),
            Vector2Util.Create(-90f, 0.2f),
            Vector2Util.ZERO,
            Vector2Util.Create( 30f, 0.2f),
            Vector2Util.Create( 30f, 0.6f) + Vector2Util.Create(-60f, 0.6928f),
            Vector2Util.Create( 30f, 1f),
            Vector2Util.Create( 30f, 0.6f) + Vector2Util.Create(120f, 0.6928f),
            Vector2Util.Create( 30f, 0.2f),
            Vector2Util.ZERO,
            Vector2Util.Create(150f, 0.2f),
            Vector2Util.Create(150f, 0.6f) + Vector2Util.Create( 60f, 0.6928f),
            Vector2Util.Create(150f, 1f),
            Vector2Util.Create(150f, 0.6f) + Vector2Util.Create(240f, 0.6928f),
            Vector2Util.Create(150f, 0.2f)
            )
        );

    /// <summary>
    /// Four unit-length corners at 35, 145, -145 and -35. Later RECTANGLE values reuse these same
    /// four Create corners, so their outlines share this outer extent.
    /// </summary>
    static public readonly TowerShapeVectorType RECTANGLE           = new TowerShapeVectorType("Rectangle",
        new ShapeConfigComplex(true, false, 
            Vector2Util.Create(35f, 1f), 
            Vector2Util.Create(145f, 1f), 
            Vector2Util.Create(-145f, 1f), 
            Vector2Util.Create(-35f, 1f)
            )
        );

    /// <summary>
    /// Nine points: a start at (-0.25,-0.5736), the -145 and 145 corners, then an inner rectangle
    /// at x ±0.25 and y ±0.5736 traced through its corners, and finally the 35 and -35 corners.
    /// (-0.25,-0.5736) appears both first and sixth.
    /// </summary>
    static public readonly TowerShapeVectorType RECTANGLE_CLUSTER   = new TowerShapeVectorType("RectangleCluster",
        new ShapeConfigComplex(true, false,
            new Vector2(-0.25f, -0.5736f),
            Vector2Util.Create(-145f, 1f),
            Vector2Util.Create(145f, 1f),
            new Vector2(0.25f, 0.5736f),
            new Vector2(0.25f, -0.5736f),
            new Vector2(-0.25f, -0.5736f),
            new Vector2(-0.25f, 0.5736f),
            Vector2Util.Create(35f, 1f),
            Vector2Util.Create(-35f, 1f)
            )
        );

    /// <summary>
    /// Many consecutive points differ by only 0.001 in one coordinate, such as (0,-0.8536) then
    /// (-0.001,-0.8536), so neighbouring segments lie almost on top of each other. Setting those
    /// offsets to 0 would turn the pairs into duplicate points. (0,0) occurs four times, and the
    /// ±1.1 points reach past the unit corners.
    /// </summary>
    static public readonly TowerShapeVectorType RECTANGLE_SNIPE    = new TowerShapeVectorType("RectangleSnipe",
        new ShapeConfigComplex(true, false,
            new Vector2(0.001f, 0f),
            new Vector2(0, 0),
            new Vector2(0, -0.8536f),
            new Vector2(-0.001f, -0.8536f),
            new Vector2(-0.001f, -0.5736f),
            Vector2Util.Create(-145f, 1f), 
            new Vector2(-0.82f, -0.001f),
            new Vector2(0f, -0.001f),
            new Vector2(0, 0),
            new Vector2(-1.1f, 0),
            new Vector2(-1.1f, 0.001f),
            new Vector2(-0.82f, 0.001f),
            Vector2Util.Create(145f, 1f),
            new Vector2(-0.001f, 0.5736f),
            new Vector2(-0.001f, 0f),
            new Vector2(0f, 0f),
            new Vector2(0f, 0.8536f),
            new Vector2(0.001f, 0.8536f),
            new Vector2(0.001f, 0.5736f),
            Vector2Util.Create(35f, 1f),
            new Vector2(0.82f, 0.001f),
            new Vector2(0f, 0.001f), 
            new Vector2(0f, 0f), 
            new Vector2(1.1f, 0), 
            new Vector2(1.1f, -0.001f), 
            new Vector2(0.82f, -0.001f), 
            Vector2Util.Create(-35f, 1f), 
            new Vector2(0.001f, -0.5736f)
            )
        );

    /// <summary>
    /// Sixteen points in a left half and a right half. 0.2868 is half of 0.5736, and the Create
    /// points with length 0.5 halve the length-1 corners at the same arguments (145 and -145 on the
    /// left, 35 and -35 on the right).
    /// </summary>
    static public readonly TowerShapeVectorType RECTANGLE_LINGER    = new TowerShapeVectorType("RectangleLinger",
        new ShapeConfigComplex(true, false,
            new Vector2(-0.25f, -0.2868f),
            new Vector2(-0.25f, -0.5736f),
            Vector2Util.Create(-145f, 1f), 
            Vector2Util.Create(145f, 1f), 
            new Vector2(0f, 0.5736f), 
            new Vector2(0f, 0.2868f), 
            Vector2Util.Create(145f, 0.5f),
            Vector2Util.Create(-145f, 0.5f), 
            new Vector2(0.25f, -0.2868f), 
            new Vector2(0.25f, -0.5736f), 
            Vector2Util.Create(-35f, 1f), 
            Vector2Util.Create(35f, 1f), 
            new Vector2(0f, 0.5736f), 
            new Vector2(0f, 0.2868f), 
            Vector2Util.Create(35f, 0.5f), 
            Vector2Util.Create(-35f, 0.5f)
            )
        );

    /// <summary>
    /// Twenty points: the corners -145, -35, 35 and 145, each followed by four literal points.
    /// Within each group, the middle two points are the outer two scaled by one half. For example,
    /// (-0.2,-0.5736) pairs with (-0.1,-0.2868), and (0.82,-0.1736) pairs with (0.41,-0.0868).
    /// </summary>
    static public readonly TowerShapeVectorType RECTANGLE_KNOCKBACK    = new TowerShapeVectorType("RectangleKnockback",
        new ShapeConfigComplex(true, false, 
            Vector2Util.Create(-145f, 1f), 
            new Vector2(-0.2f, -0.5736f),
            new Vector2(-0.1f, -0.2868f),
            new Vector2(0.1f, -0.2868f), 
            new Vector2(0.2f, -0.5736f), 
            Vector2Util.Create(-35f, 1f), 
            new Vector2(0.82f, -0.1736f),
            new Vector2(0.41f, -0.0868f),
            new Vector2(0.41f, 0.0868f), 
            new Vector2(0.82f, 0.1736f), 
            Vector2Util.Create(35f, 1f), 
            new Vector2(0.2f, 0.5736f), 
            new Vector2(0.1f, 0.2868f), 
            new Vector2(-0.1f, 0.2868f), 
            new Vector2(-0.2f, 0.5736f), 
            Vector2Util.Create(145f, 1f),
            new Vector2(-0.82f, 0.1736f),
            new Vector2(-0.41f, 0.0868f),
            new Vector2(-0.41f, -0.0868f),
            new Vector2(-0.82f, -0.1736f)
            )
        );

    /// <summary>
    /// Sixteen points. On the left, (-0.819,0) and (-MathUtil.SQRT1_2*0.5,0) each occur twice, and
    /// the right mirrors them with positive x. The path runs out along y 0 to the -145/145 or
    /// 35/-35 corners and back. The ±45 and ±135 Create points use length 0.5, half of the corners'
    /// 1.
    /// </summary>
    static public readonly TowerShapeVectorType RECTANGLE_TIE_FIGHTER   = new TowerShapeVectorType("RectangleTieFighter",
        new ShapeConfigComplex(true, false,
            Vector2Util.Create(-135f,0.5f),
            new Vector2(-MathUtil.SQRT1_2 * 0.5f, 0f),
            new Vector2(-0.819f, 0f),
            Vector2Util.Create(-145f, 1f),
            Vector2Util.Create(145f, 1f),
            new Vector2(-0.819f, 0),
            new Vector2(-MathUtil.SQRT1_2 * 0.5f, 0f),
            Vector2Util.Create(135f, 0.5f),
            Vector2Util.Create(45f, 0.5f),
            new Vector2(MathUtil.SQRT1_2 * 0.5f, 0f),
            new Vector2(0.819f, 0f),
            Vector2Util.Create(35f, 1f),
            Vector2Util.Create(-35f, 1f),
            new Vector2(0.819f, 0f),
            new Vector2(MathUtil.SQRT1_2 * 0.5f, 0f),
            Vector2Util.Create(-45f, 0.5f)
            )
        );
    /// <summary>
    /// Eight points that pair each corner with a literal point at x ±0.35, y ±0.574. The segments
    /// (-0.35,-0.574) to (0.35,0.574) and (0.35,-0.574) to (-0.35,0.574) cross between opposite
    /// corners.
    /// </summary>
    static public readonly TowerShapeVectorType RECTANGLE_INVERSION = new TowerShapeVectorType("RectangleInversion",
        new ShapeConfigComplex(true, false, 
            Vector2Util.Create(-145f, 1f), 
            new Vector2(-0.35f, -0.574f),
            new Vector2(0.35f, 0.574f),
            Vector2Util.Create(35f, 1f), 
            Vector2Util.Create(-35f, 1f), 
            new Vector2(0.35f, -0.574f),
            new Vector2(-0.35f, 0.574f),
            Vector2Util.Create(145f, 1f)
            )
        );

    /// <summary>
    /// Alternates length-1 corners (-145, 145, 35, -35) with shorter points at -180, 90, 0 and -90.
    /// The -180 and 0 points share one second argument, and the 90 and -90 points share another;
    /// changing one of a pair without its partner breaks that match.
    /// </summary>
    static public readonly TowerShapeVectorType RECTANGLE_EXPLOSION = new TowerShapeVectorType("RectangleExplosion",
        new ShapeConfigComplex(true, false, 
            Vector2Util.Create(-145f, 1f), 
            Vector2Util.Create(-180f, 0.614250016212f),
            Vector2Util.Create(145f, 1f), 
            Vector2Util.Create(90f, 0.422250005603f), 
            Vector2Util.Create(35f, 1f), 
            Vector2Util.Create(0f, 0.614250016212f), 
            Vector2Util.Create(-35f, 1f), 
            Vector2Util.Create(-90f, 0.422250005603f)            
            )
        );

    /// <summary>
    /// Outer half-extent for BLINK. Like the other private floats, it must stay above BLINK,
    /// because a static readonly field read before its initializer has run is 0.
    /// </summary>
    private static readonly float BLINK_WIDTH = 0.8f;
    /// <summary>
    /// 0.15, the same value as SHORT_DIST but a separate field, so changing one does not affect the
    /// other.
    /// </summary>
    private static readonly float INNER_WIDTH = 0.15f;
    /// <summary>
    /// Twelve points built from ±0.8 and ±0.15. The path alternates runs at constant y with runs at
    /// constant x, for example (-0.8,-0.8) to (-0.8,-0.15) to (0.8,-0.15) to (0.8,-0.8).
    /// </summary>
    static public readonly TowerShapeVectorType BLINK = new TowerShapeVectorType("Blink",
        new ShapeConfigComplex(true, false,
            new Vector2(-BLINK_WIDTH, -BLINK_WIDTH),
            new Vector2(-BLINK_WIDTH, -INNER_WIDTH),
            new Vector2(BLINK_WIDTH, -INNER_WIDTH),
            new Vector2(BLINK_WIDTH, -BLINK_WIDTH),
            new Vector2(INNER_WIDTH, -BLINK_WIDTH),
            new Vector2(INNER_WIDTH, BLINK_WIDTH),
            new Vector2(BLINK_WIDTH, BLINK_WIDTH),
            new Vector2(BLINK_WIDTH, INNER_WIDTH),
            new Vector2(-BLINK_WIDTH, INNER_WIDTH),
            new Vector2(-BLINK_WIDTH, BLINK_WIDTH),
            new Vector2(-INNER_WIDTH, BLINK_WIDTH),
            new Vector2(-INNER_WIDTH, -BLINK_WIDTH)
        )
    );

    /// <summary>
    /// Four unit points at 45, 135, 225 and 315. DECOY below uses the identical list, so the two
    /// values differ only in name and instance.
    /// </summary>
    static public readonly TowerShapeVectorType PORTAL          = new TowerShapeVectorType("Portal",
        new ShapeConfigComplex(true, false, 
            Vector2Util.Create(45f, 1f), 
            Vector2Util.Create(135f, 1f), 
            Vector2Util.Create(225f, 1f), 
            Vector2Util.Create(315f, 1f)
            )
        );

    //placeholder, just a square
    static public readonly TowerShapeVectorType DECOY           = new TowerShapeVectorType("Decoy",
        new ShapeConfigComplex(true, false, 
            Vector2Util.Create(45f, 1f), 
            Vector2Util.Create(135f, 1f), 
            Vector2Util.Create(225f, 1f), 
            Vector2Util.Create(315f, 1f)
            )
        );

    /// <summary>
    /// The outer reach of BOOST's arms. THIRD_BOOST_LENGTH is derived from it, so both must stay
    /// above BOOST, in this order.
    /// </summary>
    private static readonly float BOOST_LENGTH = 0.9f;
    /// <summary>
    /// Computed at initialization as 0.9 / 3 = 0.3 rather than written as a literal, so editing
    /// BOOST_LENGTH also rescales BOOST's inner corners.
    /// </summary>
    private static readonly float THIRD_BOOST_LENGTH = BOOST_LENGTH / 3.0f;
    /// <summary>
    /// Twelve points tracing a plus-shaped outline whose arms are 0.6 wide (±0.3) and reach 0.9.
    /// The arm along negative y, for instance, runs from (-0.3,-0.9) to (0.3,-0.9).
    /// </summary>
    static public readonly TowerShapeVectorType BOOST            = new TowerShapeVectorType("Boost",
        new ShapeConfigComplex(true, false,
            new Vector2(-BOOST_LENGTH, -THIRD_BOOST_LENGTH),
            new Vector2(-THIRD_BOOST_LENGTH, -THIRD_BOOST_LENGTH),
            new Vector2(-THIRD_BOOST_LENGTH, -BOOST_LENGTH),
            new Vector2(THIRD_BOOST_LENGTH, -BOOST_LENGTH),
            new Vector2(THIRD_BOOST_LENGTH, -THIRD_BOOST_LENGTH),
            new Vector2(BOOST_LENGTH, -THIRD_BOOST_LENGTH),
            new Vector2(BOOST_LENGTH, THIRD_BOOST_LENGTH),
            new Vector2(THIRD_BOOST_LENGTH, THIRD_BOOST_LENGTH),
            new Vector2(THIRD_BOOST_LENGTH, BOOST_LENGTH),
            new Vector2(-THIRD_BOOST_LENGTH, BOOST_LENGTH),
            new Vector2(-THIRD_BOOST_LENGTH, THIRD_BOOST_LENGTH),
            new Vector2(-BOOST_LENGTH, THIRD_BOOST_LENGTH)
            )
        );

    // letters

    static public readonly TowerShapeVectorType D_SHAPE = new TowerShapeVectorType("DShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-10.05f, -25.2f),
            new Vector2(4.95f,  -25.2f),
            new Vector2(4.95f,  -20.1f) + Vector2Util.Create(-80,5.1f),
            new Vector2(4.95f,  -20.1f) + Vector2Util.Create(-70,5.1f),
            new Vector2(4.95f,  -20.1f) + Vector2Util.Create(-60,5.1f),
            new Vector2(4.95f,  -20.1f) + Vector2Util.Create(-50,5.1f),
            new Vector2(4.95f,  -20.1f) + Vector2Util.Create(-40,5.1f),
            new Vector2(4.95f,  -20.1f) + Vector2Util.Create(-30,5.1f),
            new Vector2(4.95f,  -20.1f) + Vector2Util.Create(-20,5.1f),
            new Vector2(4.95f,  -20.1f) + Vector2Util.Create(-10,5.1f),
            new Vector2(10.05f, -20.1f),
            new Vector2(10.05f, 20.1f),
            new Vector2(4.95f,  20.1f) + Vector2Util.Create(10,5.1f),
            new Vector2(4.95f,  20.1f) + Vector2Util.Create(20,5.1f),
            new Vector2(4.95f,  20.1f) + Vector2Util.Create(30,5.1f),
            new Vector2(4.95f,  20.1f) + Vector2Util.Create(40,5.1f),
            new Vector2(4.95f,  20.1f) + Vector2Util.Create(50,5.1f),
            new Vector2(4.95f,  20.1f) + Vector2Util.Create(60,5.1f),
            new Vector2(4.95f,  20.1f) + Vector2Util.Create(70,5.1f),
            new Vector2(4.95f,  20.1f) + Vector2Util.Create(80,5.1f),
            new Vector2(4.95f,  25.2f),
            new Vector2(-10.05f, 25.2f)
            )
        );

    /// <summary>
    /// Four corners at x ±5.03 and y ±19.91, far larger than the unit-sized shapes above. The
    /// letter shapes, D_SHAPE among them, span up to ±25.2. D_SHAPE builds its arcs as a fixed
    /// center plus Create with a second argument of 5.1, stepping the first argument by 10, and
    /// 10.05 - 4.95 = 5.1 matches that length. This rectangle lies inside D_SHAPE's ±10.05 by ±25.2
    /// extent.
    /// </summary>
    static public readonly TowerShapeVectorType INNER_D_SHAPE = new TowerShapeVectorType("InnerDShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-5.03f,      -19.91f),
            new Vector2(-5.03f,      19.91f),
            new Vector2(5.03f, 19.91f),
            new Vector2(5.03f, -19.91f)
            )
        );

    /// <summary>
    /// Three points: an edge at y 8.06 between x ±3.72 and an apex at (0,-14.87). Both y values
    /// fall inside A_SHAPE's range of -25.2 to 25.2.
    /// </summary>
    static public readonly TowerShapeVectorType INNER_A_SHAPE = new TowerShapeVectorType("InnerAShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-3.72f, 8.06f),
            new Vector2(3.72f,  8.06f),
            new Vector2(0, - 14.87f)
            )
        );

    /// <summary>
    /// Eight points, symmetric in x. The outer legs run from (±3.67,-25.2) to (±11.56,25.2), and
    /// the inner edge at y 13.36 spans x ±4.52. The order goes down one side and back up the other.
    /// </summary>
    static public readonly TowerShapeVectorType A_SHAPE = new TowerShapeVectorType("AShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(3.67f,  -25.2f),
            new Vector2(11.56f, 25.2f),
            new Vector2(6.33f,  25.2f),
            new Vector2(4.52f,  13.36f),
            new Vector2(-4.52f, 13.36f),
            new Vector2(-6.33f, 25.2f),
            new Vector2(-11.56f,25.2f),
            new Vector2(-3.67f, -25.2f)
            )
        );

    /// <summary>
    /// Eight points, symmetric in x. A bar spans x ±9.6 between y -25.2 and -20.1, and a stem at x
    /// ±2.76 runs from that bar to y 25.2.
    /// </summary>
    static public readonly TowerShapeVectorType T_SHAPE = new TowerShapeVectorType("TShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(9.6f,   -25.2f),
            new Vector2(9.6f,   -20.1f),
            new Vector2(2.76f,  -20.1f),
            new Vector2(2.76f,  25.2f),
            new Vector2(-2.76f, 25.2f),
            new Vector2(-2.76f, -20.1f),
            new Vector2(-9.6f,  -20.1f),
            new Vector2(-9.6f,  -25.2f)
            )
        );

    /// <summary>
    /// Twelve points. The first eight match F_SHAPE's first eight exactly; this list then adds a
    /// second bar between y 20.1 and 25.2 out to x 9.15.
    /// </summary>
    static public readonly TowerShapeVectorType E_SHAPE = new TowerShapeVectorType("EShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-9.15f, -25.2f),
            new Vector2(9.15f,  -25.2f),
            new Vector2(9.15f,  -20.1f),
            new Vector2(-4.02f, -20.1f),
            new Vector2(-4.02f, -5.17f),
            new Vector2(6.53f, -5.17f),
            new Vector2(6.53f, 0f),
            new Vector2(-4.02f, 0f),
            new Vector2(-4.02f, 20.1f),
            new Vector2(9.15f, 20.1f),
            new Vector2(9.15f, 25.2f),
            new Vector2(-9.15f, 25.2f)
            )
        );

    /// <summary>
    /// Ten points sharing E_SHAPE's first eight. From (-4.02,0) it goes straight to (-4.02,25.2)
    /// instead of forming a bottom bar.
    /// </summary>
    static public readonly TowerShapeVectorType F_SHAPE = new TowerShapeVectorType("FShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-9.15f, -25.2f),
            new Vector2(9.15f,  -25.2f),
            new Vector2(9.15f,  -20.1f),
            new Vector2(-4.02f, -20.1f),
            new Vector2(-4.02f, -5.17f),
            new Vector2(6.53f, -5.17f),
            new Vector2(6.53f, 0f),
            new Vector2(-4.02f, 0f),
            new Vector2(-4.02f, 25.2f),
            new Vector2(-9.15f, 25.2f)
            )
        );

    /// <summary>
    /// Ten points. Verticals run between x ±5.03 and ±10.15, joined by diagonal edges from
    /// (-5.03,-25.2) to (5.03,7.81) and from (4.85,25.2) to (-5.03,-7.81).
    /// </summary>
    static public readonly TowerShapeVectorType N_SHAPE = new TowerShapeVectorType("NShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-10.15f, -25.2f),
            new Vector2(-5.03f, -25.2f),
            new Vector2(5.03f, 7.81f),
            new Vector2(5.03f, -25.2f),
            new Vector2(10.15f, -25.2f),
            new Vector2(10.15f, 25.2f),
            new Vector2(4.85f, 25.2f),
            new Vector2(-5.03f, -7.81f),
            new Vector2(-5.03f, 25.2f),
            new Vector2(-10.15f, 25.2f)
            )
        );

    /// <summary>
    /// Arcs are built around centers (4.62,-20.1), (4.62,0), (4.62,20.1), (-4.62,20.1),
    /// (-4.62,-5.16) and (-4.62,-20.1). Each arc has eight points with second argument 5.13 and a
    /// first argument stepping by 10. 9.75 - 4.62 = 5.13, so the straight edges at x ±9.75 sit at
    /// that arc length from the centers. Some centers also occur as plain points later in the list.
    /// </summary>
    static public readonly TowerShapeVectorType S_SHAPE = new TowerShapeVectorType("SShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(4.62f, -25.2f),
            new Vector2(4.62f,  -20.1f) + Vector2Util.Create(-80,5.13f),
            new Vector2(4.62f,  -20.1f) + Vector2Util.Create(-70,5.13f),
            new Vector2(4.62f,  -20.1f) + Vector2Util.Create(-60,5.13f),
            new Vector2(4.62f,  -20.1f) + Vector2Util.Create(-50,5.13f),
            new Vector2(4.62f,  -20.1f) + Vector2Util.Create(-40,5.13f),
            new Vector2(4.62f,  -20.1f) + Vector2Util.Create(-30,5.13f),
            new Vector2(4.62f,  -20.1f) + Vector2Util.Create(-20,5.13f),
            new Vector2(4.62f,  -20.1f) + Vector2Util.Create(-10,5.13f),
            new Vector2(9.75f, -20.1f),
            new Vector2(9.75f, -14.11f),
            new Vector2(4.62f, -14.11f),
            new Vector2(4.62f, -20.1f),
            new Vector2(-4.62f, -20.1f),
            new Vector2(-4.62f, -5.16f),
            new Vector2(4.62f, -5.16f),
            new Vector2(4.62f, 0f)          + Vector2Util.Create(-80,5.13f),
            new Vector2(4.62f, 0f)          + Vector2Util.Create(-70,5.13f),
            new Vector2(4.62f, 0f)          + Vector2Util.Create(-60,5.13f),
            new Vector2(4.62f, 0f)          + Vector2Util.Create(-50,5.13f),
            new Vector2(4.62f, 0f)          + Vector2Util.Create(-40,5.13f),
            new Vector2(4.62f, 0f)          + Vector2Util.Create(-30,5.13f),
            new Vector2(4.62f, 0f)          + Vector2Util.Create(-20,5.13f),
            new Vector2(4.62f, 0f)          + Vector2Util.Create(-10,5.13f),
            new Vector2(9.75f, 0f),
            new Vector2(9.75f, 20.1f),
            new Vector2(4.62f, 20.1f) + Vector2Util.Create(10,5.13f),
            new Vector2(4.62f, 20.1f) + Vector2Util.Create(20,5.13f),
            new Vector2(4.62f, 20.1f) + Vector2Util.Create(30,5.13f),
            new Vector2(4.62f, 20.1f) + Vector2Util.Create(40,5.13f),
            new Vector2(4.62f, 20.1f) + Vector2Util.Create(50,5.13f),
            new Vector2(4.62f, 20.1f) + Vector2Util.Create(60,5.13f),
            new Vector2(4.62f, 20.1f) + Vector2Util.Create(70,5.13f),
            new Vector2(4.62f, 20.1f) + Vector2Util.Create(80,5.13f),
            new Vector2(4.62f, 25.2f),
            new Vector2(-4.62f, 25.2f),
            new Vector2(-4.62f, 20.1f) + Vector2Util.Create(100,5.13f),
            new Vector2(-4.62f, 20.1f) + Vector2Util.Create(110,5.13f),
            new Vector2(-4.62f, 20.1f) + Vector2Util.Create(120,5.13f),
            new Vector2(-4.62f, 20.1f) + Vector2Util.Create(130,5.13f),
            new Vector2(-4.62f, 20.1f) + Vector2Util.Create(140,5.13f),
            new Vector2(-4.62f, 20.1f) + Vector2Util.Create(150,5.13f),
            new Vector2(-4.62f, 20.1f) + Vector2Util.Create(160,5.13f),
            new Vector2(-4.62f, 20.1f) + Vector2Util.Create(170,5.13f),
            new Vector2(-9.75f, 20.1f),
            new Vector2(-9.75f, 14.11f),
            new Vector2(-4.62f, 14.11f),
            new Vector2(-4.62f, 20.1f),
            new Vector2(4.62f, 20.1f),
            new Vector2(4.62f, 0f),
            new Vector2(-4.62f, 0f),
            new Vector2(-4.62f, -5.16f) + Vector2Util.Create(100,5.13f),
            new Vector2(-4.62f, -5.16f) + Vector2Util.Create(110,5.13f),
            new Vector2(-4.62f, -5.16f) + Vector2Util.Create(120,5.13f),
            new Vector2(-4.62f, -5.16f) + Vector2Util.Create(130,5.13f),
            new Vector2(-4.62f, -5.16f) + Vector2Util.Create(140,5.13f),
            new Vector2(-4.62f, -5.16f) + Vector2Util.Create(150,5.13f),
            new Vector2(-4.62f, -5.16f) + Vector2Util.Create(160,5.13f),
            new Vector2(-4.62f, -5.16f) + Vector2Util.Create(170,5.13f),
            new Vector2(-9.75f, -5.16f),
            new Vector2(-9.75f, -20.1f),
            new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-170,5.13f),
            new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-160,5.13f),
            new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-150,5.13f),
            new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-140,5.13f),
            new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-130,5.13f),
            new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-120,5.13f),
            new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-110,5.13f),
            new Vector2(-4.62f, -20.1f) + Vector2Util.Create(-100,5.13f),
            new Vector2(-4.62f, -25.2f)
            )
        );

    /// <summary>
    /// Eight points within ±2.5 by ±3. (0,-3) and (0,3) each occur twice, so the vertical at x 0 is
    /// traversed twice. From here on the lowercase shapes use this smaller scale, with y mostly
    /// between -2 and 5.
    /// </summary>
    static public readonly TowerShapeVectorType I_SHAPE = new TowerShapeVectorType("IShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-2.5f, -3f),
            new Vector2(0, -3f),
            new Vector2(0, 3f),
            new Vector2(-2.5f, 3f),
            new Vector2(2.5f, 3f),
            new Vector2(0, 3f),
            new Vector2(0, -3f),
            new Vector2(2.5f, -3f)
            )
        );

    /// <summary>
    /// Identical to h_SHAPE except the second point, (-1.5,0) here versus (-1.5,-2) there. The list
    /// ends at (-1.5,1), a point already visited.
    /// </summary>
    static public readonly TowerShapeVectorType n_SHAPE = new TowerShapeVectorType("nShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-1.5f, 3f),
            new Vector2(-1.5f, 0f),
            new Vector2(-1.5f, 1f),
            new Vector2(-0.5f, 0f),
            new Vector2(1.5f, 0f),
            new Vector2(1.5f, 3f),
            new Vector2(1.5f,0f),
            new Vector2(-0.5f, 0f),
            new Vector2(-1.5f, 1f)
            )
        );

    /// <summary>
    /// Eighteen points. After (-1.5,2.5) the list retraces its earlier points in reverse, back to
    /// (-1,0), without returning to the opening (1.5,0).
    /// </summary>
    static public readonly TowerShapeVectorType s_SHAPE = new TowerShapeVectorType("sShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(1.5f, 0f),
            new Vector2(-1f, 0f),
            new Vector2(-1.5f, 0.5f),
            new Vector2(-1.5f, 1f),
            new Vector2(-1f, 1.5f),
            new Vector2(1f, 1.5f),
            new Vector2(1.5f, 2f),
            new Vector2(1.5f, 3f),
            new Vector2(-1f, 3f),
            new Vector2(-1.5f, 2.5f),
            new Vector2(-1f, 3f),
            new Vector2(1.5f, 3f),
            new Vector2(1.5f, 2f),
            new Vector2(1f, 1.5f),
            new Vector2(-1f, 1.5f),
            new Vector2(-1.5f, 1f),
            new Vector2(-1.5f, 0.5f),
            new Vector2(-1f, 0f)
            )
        );

    /// <summary>
    /// Eight points routed through (0,-1), which occurs four times. Strokes go out to (0,3),
    /// (-1,-1), (0,-2) and (1,-1) and come back each time.
    /// </summary>
    static public readonly TowerShapeVectorType t_SHAPE = new TowerShapeVectorType("tShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(0f, 3f),
            new Vector2(0f, -1f),
            new Vector2(-1f, -1f),
            new Vector2(0f, -1f),
            new Vector2(0f, -2f),
            new Vector2(0f, -1f),
            new Vector2(1f, -1f),
            new Vector2(0f, -1f)
            )
        );
    /// <summary>
    /// Only two points, a single segment from (0,3) to (0,-2).
    /// </summary>
    static public readonly TowerShapeVectorType l_SHAPE = new TowerShapeVectorType("lShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(0f, 3f),
            new Vector2(0f, -2f)
            )
        );

    /// <summary>
    /// Two points on y 3, from x -1.5 to 1.5.
    /// </summary>
    static public readonly TowerShapeVectorType dash_SHAPE = new TowerShapeVectorType("dashShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-1.5f, 3f),
            new Vector2(1.5f, 3f)
            )
        );

    /// <summary>
    /// Matches n_SHAPE except that the left stroke reaches (-1.5,-2) instead of (-1.5,0).
    /// </summary>
    static public readonly TowerShapeVectorType h_SHAPE = new TowerShapeVectorType("hShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-1.5f, 3f),
            new Vector2(-1.5f, -2f),
            new Vector2(-1.5f, 1f),
            new Vector2(-0.5f, 0f),
            new Vector2(1.5f, 0f),
            new Vector2(1.5f, 3f),
            new Vector2(1.5f, 0f),
            new Vector2(-0.5f, 0f),
            new Vector2(-1.5f, 1f)
            )
        );

    /// <summary>
    /// Six points. (1.5,3) is reached from (1.5,2) and the path then runs down to (1.5,0), leaving
    /// that vertical traversed partly twice.
    /// </summary>
    static public readonly TowerShapeVectorType a_SHAPE = new TowerShapeVectorType("aShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-1.5f, 0f),
            new Vector2(-1.5f, 3f),
            new Vector2(0.5f, 3f),
            new Vector2(1.5f, 2f),
            new Vector2(1.5f, 3f),
            new Vector2(1.5f, 0f)
            )
        );
    /// <summary>
    /// The first point, (-1.5,5), reaches beyond the -2 to 3 range of the other lowercase shapes.
    /// </summary>
    static public readonly TowerShapeVectorType p_SHAPE = new TowerShapeVectorType("pShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(-1.5f, 5f),
            new Vector2(-1.5f, 0f),
            new Vector2(1.5f, 0f),
            new Vector2(1.5f, 3f),
            new Vector2(-0.5f, 3f),
            new Vector2(-1.5f, 2f)
            )
        );

    /// <summary>
    /// Ends at (-1.5,3), the list's second point, rather than returning to the first point,
    /// (1.5,3).
    /// </summary>
    static public readonly TowerShapeVectorType e_SHAPE = new TowerShapeVectorType("eShape", 
        new ShapeConfigComplex(
            true, false,
            new Vector2(1.5f, 3f),
            new Vector2(-1.5f, 3f),
            new Vector2(-1.5f, 0f),
            new Vector2(1.5f, 0f),
            new Vector2(1.5f, 2f),
            new Vector2(-0.5f, 2f),
            new Vector2(-1.5f, 1f),
            new Vector2(-1.5f, 3f)
            )
        );

    /// <summary>
    /// Passes null, so for this value alone shapeConfig_ starts out null. Code reading shapeConfig_
    /// from an arbitrary value must handle that case.
    /// </summary>
    static public readonly TowerShapeVectorType SIZE        = new TowerShapeVectorType("", null);

    /// <summary>
    /// Internal and not readonly, so code in the same assembly can read it and also reassign it
    /// after construction. Apart from SIZE, every value is built with a non-null config.
    /// </summary>
    internal TowerShapeVectorConfig shapeConfig_;

    /// <summary>
    /// Private, so adding a shape means adding another static field here. The name goes to the
    /// CustomEnum base, which decides what happens with it.
    /// </summary>
    private TowerShapeVectorType(string name, TowerShapeVectorConfig shapeConfig) : base(name)
    {
        // Stores the reference exactly as passed, with no null check, which is why SIZE holds
        // null.
        shapeConfig_ = shapeConfig;
    }
};

}

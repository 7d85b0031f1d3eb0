/*
 * DrainBeam draws a stream of short rectangular particles flying from a start point to an end
 * point, with the emission rate stepping up as time passes. update advances the clock, emits
 * particles into a linked list hung off the sentinel particles_, moves each live particle toward
 * endPos_ and unlinks the expired ones. render then calls updateVerts to turn the list into quads
 * and rebuilds the Unity mesh. After finish, emission stops, but update keeps returning true and
 * isFinished stays false until every particle has expired. The GameObject and mesh exist only in
 * game mode, and free destroys them.
 */
using UnityEngine;
using Limbo;
using Math;
using Scene;
using Gfx;
using System.Collections.Generic;
using Util;

namespace Game
{
public class DrainBeam : SceneObject, IFinishableObject, IFadableObject, IUpdatedObjectConditional
{
    /// <summary>
    /// Lifetime in seconds of every particle; in that time a particle covers the whole distance
    /// from where it spawns to endPos_.
    /// </summary>
    private static float BEAM_PARTICLE_LIFETIME = 0.33333334f;
    private static CustomTweener BEAM_PARTICLE_OFFSET_TWEEN = CreateOffsetTween();
    /// <summary>
    /// Builds the tweener from three control points; it is sampled with a particle's fraction of
    /// its lifetime to scale that particle's sideways offset.
    /// </summary>
    private static CustomTweener CreateOffsetTween()
    {
        Vector2 mid = new Vector2( 0.35f, 1f );
        CustomTweener tween = new CustomTweener( Vector2Util.ZERO,
                                                 mid,
                                                 Vector2Util.UNIT_X );

        return tween;
    }
    
    /// <summary>
    /// Largest sideways offset, in either direction, measured perpendicular to the particle's line
    /// of travel.
    /// </summary>
    private static float BEAM_PARTICLE_OFFSET_DIST = 15f;

    /// <summary>
    /// Thresholds on the fraction of scaleTime_ elapsed, used to pick between the three emission
    /// rates.
    /// </summary>
    private static float BEAM_MID_LEVEL = 0.5f;
    private static float BEAM_HIGH_LEVEL = 1f;

    /// <summary>
    /// Sampled with the scale fraction in updateVerts to set the length of every quad.
    /// </summary>
    private static Range BEAM_PARTICLE_LENGTH = new Range( 1f, 4f );
    private static float BEAM_PARTICLE_HEIGHT = 1f;


    /// <summary>
    /// Sentinel head node that never holds a real particle; live particles start at
    /// particles_.next_, and new ones are pushed at the front.
    /// </summary>
    private DrainBeamParticle particles_ = new DrainBeamParticle();
    private List<Vector2> vertPositions_ = new List<Vector2>();
    private List<Color32> vertColors_ = new List<Color32>();
    private float emissionRate_;
    private float minRate_;
    private float maxRate_;
    private float rateDiff_;
    private float scaleTime_;
    private Color beamColor_;
    private float alpha_;
    private Vector2 startPos_;
    private Vector2 endPos_;
    /// <summary>
    /// Scratch vector, reused for the direction each particle's orientation is taken from.
    /// </summary>
    private Vector2 prevDrawPos_;
    private Vector2 particleDist_;
    private bool finished_;
    private float currTime_;
    /// <summary>
    /// Nominal time of the most recent emission; it moves forward in whole emission gaps rather
    /// than jumping to currTime_.
    /// </summary>
    private float lastEmit_;
    private GameObject gameObj_;
    private Mesh mesh_;

    public DrainBeam( Color beamColor,
                      float minRate,
                      float maxRate,
                      float scaleTime, 
                      SceneType sceneType, 
                      Vector2 startPos, 
                      Vector2 endPos ) : this( beamColor,
                                               minRate,
                                               maxRate,
                                               scaleTime,
                                               sceneType,
                                               startPos, 
                                               endPos,
                                               null, 
                                               0 )
    {
    }
    
    public DrainBeam( Color beamColor,
                      float minRate,
                      float maxRate,
                      float scaleTime, 
                      SceneType sceneType, 
                      Vector2 startPos,
                      Vector2 endPos,
                      ZGroup zGroup ) : this( beamColor,
                                              minRate,
                                              maxRate,
                                              scaleTime,
                                              sceneType,
                                              startPos,
                                              endPos, 
                                              zGroup,
                                              0 )
    {
    }

    public DrainBeam( Color beamColor,
                      float minRate,
                      float maxRate,
                      float scaleTime, 
                      SceneType sceneType, 
                      Vector2 startPos, 
                      Vector2 endPos, 
                      ZGroup zGroup,
                      int z ) : base( sceneType, zGroup, z )
    {
        emissionRate_ = minRate;
        minRate_ = minRate;
        maxRate_ = maxRate;
        rateDiff_ = maxRate - minRate;
        scaleTime_ = scaleTime;
        beamColor_ = beamColor;
        startPos_ = startPos;
        endPos_ = endPos;
        finished_ = false;
        currTime_ = 0f;
        lastEmit_ = 0f;
        alpha_ = 1f;

        // Outside game mode no GameObject or mesh is created; render, setAlpha and the copy
        // constructor all use gameObj_ or mesh_.
        if( EditorUtilWrapper.IN_GAME_MODE )
        {
            gameObj_ = new GameObject( "DrainBeamGameObject",
                                       typeof(MeshRenderer),
                                       typeof(MeshFilter) );
            Renderer renderer = gameObj_.GetComponent<Renderer>();
            MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
            mesh_ = meshFilter.mesh;

            renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.receiveShadows = false;
            setGameObjRef(gameObj_);
        }

    }

    /// <summary>
    /// The GameObject is instantiated anew so the clone gets its own mesh. particles_ is not
    /// copied, so the clone starts with only its empty sentinel.
    /// </summary>
    private DrainBeam( DrainBeam o ) : base( o )
    {
        emissionRate_ = o.emissionRate_;
        minRate_ = o.minRate_;
        maxRate_ = o.maxRate_;
        rateDiff_ = o.rateDiff_;
        scaleTime_ = o.scaleTime_;
        beamColor_ = o.beamColor_;
        alpha_ = o.alpha_;
        startPos_ = o.startPos_;
        endPos_ = o.endPos_;
        prevDrawPos_ = o.prevDrawPos_;
        particleDist_ = o.particleDist_;
        finished_ = o.finished_;
        currTime_ = o.currTime_;
        lastEmit_ = o.lastEmit_;
        gameObj_ = GameObject.Instantiate( o.gameObj_ );
        mesh_ = gameObj_.GetComponent<MeshFilter>().mesh;
        setGameObjRef( gameObj_ );

    }
    
    public bool isFinished()
    {
        return finished_ && particles_.next_ == null;
    }

    public void finish()
    {
        finished_ = true;
    }
    
    public bool update( float elapsedTime )
    {
        currTime_ += elapsedTime;

        if( !finished_ )
        {
            // Example: with scaleTime_ 2 and currTime_ 1.5 the fraction is 0.75, which selects the
            // middle rate.
            float scaleComplete = Mathf.Min( 1f, currTime_ / scaleTime_ );
            if( scaleComplete < BEAM_MID_LEVEL )
            {
                emissionRate_ = minRate_;
            }
            else if( scaleComplete < BEAM_HIGH_LEVEL )
            {
                // The middle rate lies halfway between the two limits; for minRate 10 and maxRate
                // 30 it is 20. The rate changes in these three steps rather than ramping smoothly.
                emissionRate_ = minRate_ + ( BEAM_MID_LEVEL * rateDiff_ );
            }
            else
            {
                emissionRate_ = maxRate_;
            }

            // The loop catches up on every emission owed. At rate 20 the gap is 0.05, so a 0.12 s
            // frame after an emission at 0 adds particles stamped 0.05 and 0.10.
            float emissionGap = 1f / emissionRate_;
            while( lastEmit_ + emissionGap <= currTime_ )
            {
                lastEmit_ += emissionGap; 

                // The start time is the nominal emission time, not currTime_, so lifetime and
                // position take into account how late in the frame the particle was due.
                DrainBeamParticle newParticle = new DrainBeamParticle( startPos_, 0f,
                                                                       lastEmit_);
                newParticle.next_ = particles_.next_;
                particles_.next_ = newParticle;

                particleDist_ = endPos_ - newParticle.pos_;
                float currDist = particleDist_.magnitude;
                particleDist_.Normalize();

                // Each particle gets its own random signed offset, which spreads the stream around
                // the straight line.
                float maxOffset = RandomMgr.Instance.gen_.randFloatBetween( -BEAM_PARTICLE_OFFSET_DIST, BEAM_PARTICLE_OFFSET_DIST );
                newParticle.maxOffset_ = Vector2Util.PerpCopy( particleDist_ ) * maxOffset;

                float passedTime = currTime_ - lastEmit_;
                // Moves the particle forward by the share of its lifetime that has already passed.
                // With a distance of 100 and 0.1 s passed, it moves 100 × 0.1 / 0.333 ≈ 30.
                float movingDist = currDist * passedTime / BEAM_PARTICLE_LIFETIME;
                newParticle.pos_ += ( particleDist_ * movingDist );

                float relTime = ( currTime_ - newParticle.startTime_ ) / BEAM_PARTICLE_LIFETIME;
                float percentMove = BEAM_PARTICLE_OFFSET_TWEEN.getValue( relTime );
                newParticle.drawPos_ = newParticle.pos_ + ( newParticle.maxOffset_ * percentMove );

                // A new particle is oriented along the line from startPos_ to its drawn position.
                prevDrawPos_ = newParticle.drawPos_ - startPos_;
                newParticle.orientation_ = Vector2Util.GetOrientationRad( prevDrawPos_ );
            }
        }

        // prev trails curr so that expired nodes can be unlinked from the singly linked list.
        DrainBeamParticle prev = particles_;
        DrainBeamParticle curr = particles_.next_;
        while( curr != null )
        {   
            float relTime = ( currTime_ - curr.startTime_ ) / BEAM_PARTICLE_LIFETIME;
            if( relTime >= 1.0f )
            {
                // prev stays put after an unlink, because its next_ now points at the following
                // node.
                prev.next_ = curr.next_;
                curr = prev.next_;
            }
            else
            {
                particleDist_ = endPos_ - curr.pos_;
                float currDist = particleDist_.magnitude;
                particleDist_.Normalize();

                // The denominator is the particle's remaining lifetime at the start of this frame,
                // so it covers distance in proportion to elapsed time and reaches endPos_ as its
                // lifetime ends. Example: 80 units to go, 0.2 s left and a 0.05 s frame gives a
                // move of 20. Because the direction is recomputed every frame, moving endPos_
                // re-aims particles already in flight.
                float movingDist = currDist * elapsedTime / ( BEAM_PARTICLE_LIFETIME - currTime_ + curr.startTime_ + elapsedTime );
                curr.pos_ += ( particleDist_ * movingDist );
                float percentMove = BEAM_PARTICLE_OFFSET_TWEEN.getValue( relTime );
                // Orientation follows this frame's change in drawn position, so the quad lines up
                // with its curved path.
                prevDrawPos_ = curr.drawPos_;
                curr.drawPos_ = curr.pos_ + ( curr.maxOffset_ * percentMove );
                prevDrawPos_ = curr.drawPos_ - prevDrawPos_;
                curr.orientation_ = Vector2Util.GetOrientationRad( prevDrawPos_ );
                
                prev = curr;
                curr = curr.next_;
            }
        }

        // Returns true while the beam is still emitting or any particle remains.
        return !this.finished_ || particles_.next_ != null;
    }

    public void setAlpha( float alpha )
    {
        // Reading renderer.material gives this renderer its own material instance, so changing its
        // alpha leaves the shared WHITE_MATERIAL untouched.
        alpha_ = Mathf.Clamp01( alpha );

        UnityEngine.Renderer renderer = this.gameObj_.GetComponent<Renderer>();
        UnityEngine.Color currColor = renderer.material.color;
        currColor.a = alpha_;
        renderer.material.color = currColor;
    }

    public float getAlpha()
    {
        return alpha_;
    }

    public Vector2 getStartPos()
    {
        return startPos_;
    }

    public void setStartPos( Vector2 pos )
    {
        startPos_ = pos;
    }

    public Vector2 getEndPos()
    {
        return endPos_;
    }

    public void setEndPos( Vector2 pos )
    {
        endPos_ = pos;
    }

    public override void render( int offsetX, int offsetY )
    {
        // The mesh is rebuilt from scratch on every render. offsetX and offsetY are not used.
        updateVerts();
        int numVerts = vertPositions_.Count;
        Vector2[] vertPosArr = vertPositions_.ToArray();
        Vector3[] threeDeePos = PolygonUtil.To3D( vertPosArr );
        Color32[] vertColorArr = vertColors_.ToArray();
        // Each particle adds four vertices, and those become two triangles (c, c+1, c+2) and (c,
        // c+2, c+3), or six indices. Three particles give 12 vertices and 18 indices.
        int numTri = (numVerts/4) * 6;
        int[] triArray = new int[numTri];
        int triIndex = -1;
        for( int c = 0; c < numVerts; c += 4 )
        {
            triArray[ ++triIndex ] = c;
            triArray[ ++triIndex ] = c + 1;
            triArray[ ++triIndex ] = c + 2;
            triArray[ ++triIndex ] = c;
            triArray[ ++triIndex ] = c + 2;
            triArray[ ++triIndex ] = c + 3;
        }

        // Clearing first stops Unity from checking the new triangles against the old vertex array,
        // which can be larger than the new one.
        mesh_.Clear();
        mesh_.vertices = threeDeePos;
        mesh_.triangles = triArray;
        // The UVs are just the 2D vertex positions.
        mesh_.uv = vertPosArr;
        mesh_.colors32 = vertColorArr;
    }

    private void updateVerts()
    {
        vertPositions_.Clear();
        vertColors_.Clear();
        // Quad length grows with the same scale fraction that drives the emission rate.
        float relTime = Mathf.Min( 1.0f, currTime_ / scaleTime_ );
        float lengthMag = BEAM_PARTICLE_LENGTH.getValue( relTime );
        // These are half-extents. Adding and subtracting the two rotated vectors gives the corners
        // (L/2,−H/2), (L/2,H/2), (−L/2,H/2) and (−L/2,−H/2) in order around the rectangle, which
        // is the order the triangle indices assume.
        Vector2 orientVector = new Vector2( lengthMag, -BEAM_PARTICLE_HEIGHT ) * 0.5f;
        Vector2 orientVector2 = new Vector2( lengthMag, BEAM_PARTICLE_HEIGHT ) * 0.5f;
        
        for( DrainBeamParticle curr = particles_.next_; curr != null; curr = curr.next_ )
        {
            Vector2 ori = Vector2Util.RotateRadCopy( orientVector, curr.orientation_ );
            Vector2 ori2 = Vector2Util.RotateRadCopy( orientVector2, curr.orientation_ );
            vertPositions_.Add( curr.drawPos_ + ori );
            vertPositions_.Add( curr.drawPos_ + ori2 );
            vertPositions_.Add( curr.drawPos_ - ori );
            vertPositions_.Add( curr.drawPos_ - ori2 );

            vertColors_.Add( beamColor_ );
            vertColors_.Add( beamColor_ );
            vertColors_.Add( beamColor_ );
            vertColors_.Add( beamColor_ );
        }
    }

    public override object Clone()
    {
        return new DrainBeam( this );
    }

    /// <summary>
    /// Destroys the meshes of all child MeshFilters, inactive ones included, before destroying the
    /// GameObject itself, and then lets the base class free its own state.
    /// </summary>
    public override void free()
    {
        if( EditorUtilWrapper.IN_GAME_MODE )
        {
            MeshFilter[] filters = gameObj_.GetComponentsInChildren<MeshFilter>( true );
            for( int i = 0; i < filters.Length; ++i )
            {
                MeshFilter filter = filters[i];
                if( filter != null && filter.sharedMesh != null )
                {
                    GameObject.Destroy( filter.sharedMesh );
                }
            }

            GameObject.Destroy( this.gameObj_ );
        }

        base.free();
    }
}

}

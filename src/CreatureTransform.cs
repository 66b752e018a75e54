/*
 * Gives a creature network movement. On enable it registers with CreatureManager once one exists.
 * While its AI is enabled, it reports moves over 0.1 units and Y rotation changes over 5 degrees.
 * It also moves through positions queued by Rpc_SetPosition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class CreatureTransform : MonoBehaviour
{   
    /*
    Received positions are collected in a list and a coroutine lerps through them,
    which keeps network traffic low and movement smooth.
    */

    float lastRot;
    Vector3 lastPos;
    Transform tr;
    public List<Vector3> Positions = new List<Vector3>( );
    float lerpRatePos = 60.0f;
    float treshold = 0.1f;
    float rotationTreshold = 5;
    public List<NetworkInstanceId> Pretenders = new List<NetworkInstanceId>( );
    private AIBase aiBase;
    public AIBase AiBase
    {
        get
        {
            return aiBase;
        }
    }
    private float closeEnoughPos = 0.2f;

    void OnEnable()
    {
        // Without a NetworkManager no coroutine starts and AiBase stays unset.
        if ( NetworkManager.singleton == null )
        {
            return;
        }
        this.aiBase = GetComponent<AIBase>();
        StartCoroutine( WaitManager( ) );
        // Starting from the current position means the first send waits for a real move.
        lastPos = transform.position;
        tr = transform;
        StartCoroutine( SendPos( ) );
        StartCoroutine( LerpingPositions( ) );
    }

    /// <summary>
    /// Polls at each frame end until the manager can be found; AddCreature then ignores a key it
    /// already holds.
    /// </summary>
    IEnumerator WaitManager()
    {
        do
        {
            yield return new WaitForEndOfFrame();
        } while(CreatureManager.GetManager() == null);
        if ( ! CreatureManager.GetManager( ).Creatures.ContainsKey( gameObject.name ) )
            CreatureManager.GetManager( ).AddCreature( gameObject.name, this );
        yield return null;
    }

    /// <summary>
    /// The lerp factor is 60 times the frame time, which is 1 at 60 fps, so each target is nearly
    /// reached in one frame. A target is dropped once within 0.2 units, compared squared against
    /// 0.04.
    /// </summary>
    IEnumerator LerpingPositions()
    {
        while ( true )
        {
            if ( Positions.Count == 0 )
            {
                yield return new WaitForEndOfFrame( );
                continue;
            }
            tr.position = Vector3.Lerp( tr.position, Positions [0], lerpRatePos * Time.deltaTime );
            float sqrMgn = ( tr.position - Positions [0] ).sqrMagnitude;
            if ( sqrMgn < ( closeEnoughPos * closeEnoughPos ) )
            {
                Positions.RemoveAt( 0 );
            }
            yield return new WaitForEndOfFrame( );
        }
    }

    /// <summary>
    /// The cast assumes the creature's actor logic is a CreatureLogic, whose CreatureID names it in
    /// every update.
    /// </summary>
    IEnumerator SendPos()
    {
        CreatureLogic creatureLogic = (CreatureLogic) AiBase.CreatureController.actorLogic;
        while ( true )
        {
            if ( !AiBase.IsEnabled )
            {
                yield return new WaitForEndOfFrame( );
                continue;
            }
            if ( ( tr.position - lastPos ).sqrMagnitude > treshold * treshold )
            {
                CreatureManager.GetManager( ).SetPositions( creatureLogic.CreatureID, tr.position, AiBase.CreatureController.actorLogic.tileSeed.Pos );
                lastPos = tr.position;
            }

            // Compares raw Euler angles, so a turn from 358 to 2 degrees counts as 356 and is
            // sent.
            if ( Mathf.Abs( tr.localEulerAngles.y - lastRot ) > rotationTreshold )
            {
                lastRot = tr.localEulerAngles.y;
                CreatureManager.GetManager( ).SetRotation( creatureLogic.CreatureID, lastRot );
            }
            yield return new WaitForEndOfFrame( );
        }
    }
}

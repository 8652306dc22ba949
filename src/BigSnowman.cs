/*
 * Grabbable physics piece that the crane can hold and release, and that snaps onto a building
 * socket supporting it. While held it is kinematic, and its listed colliders ignore the crane
 * point's colliders and move to layer 26; releasing reverses this and uses layer 21. Feeders
 * parent it and make it kinematic. Touching a collider named Terrain freezes it after a delay.
 */
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

public class BigSnowman : GrabbableObject {

    Rigidbody _rb;
    Socket socket;

    /// <summary>
    /// Sets the centre of mass to local (0, 0, -0.4) instead of the one Unity computes from the
    /// colliders.
    /// </summary>
    void Start()
    {
        _rb = GetComponent<Rigidbody>();
        _rb.centerOfMass = new Vector3(0, 0, -0.4f);

    }

    /// <summary>
    /// Freezes every position and rotation axis; it is only reached through the delayed Invoke
    /// after touching terrain.
    /// </summary>
    void DisablePhysics() {
        _rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ ;
    }


    public List<Collider> _collidersToIgnore = new List<Collider>();

    /// <summary>
    /// Cancels a pending terrain freeze so the axes are not locked while the piece is held.
    /// </summary>
    public override void GrabObject()
    {
        
            _rb.isKinematic = true;
        CancelInvoke("DisablePhysics");
        // Every pair of crane point collider and listed collider is set to ignore collisions with
        // each other.
        foreach (Collider col in MonoSingleton<CrainManipulation>.Instance.Point0.ignoringCollidersList)
        {
            
            for (int i = 0; i < _collidersToIgnore.Count; i++)
            {
                Physics.IgnoreCollision(_collidersToIgnore[i].GetComponent<Collider>(), col, true);
            }
        }
       
        for (int i = 0; i < _collidersToIgnore.Count; i++) {
            _collidersToIgnore[i].gameObject.layer = 26;
        }
       
    }

    public override void ReleaseObject()
    {
        _rb.isKinematic = false;
       
        // Clears any axis freeze left by DisablePhysics along with kinematic mode.
        _rb.constraints = RigidbodyConstraints.None;
        foreach (Collider col in MonoSingleton<CrainManipulation>.Instance.Point0.ignoringCollidersList)
        {
            for (int i = 0; i < _collidersToIgnore.Count; i++)
            {
                
                Physics.IgnoreCollision(_collidersToIgnore[i].GetComponent<Collider>(), col, false);
            }
        }
        
        for (int i = 0; i < _collidersToIgnore.Count; i++) {
            _collidersToIgnore[i].gameObject.layer = 21;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
      
        // A kinematic piece hitting a feeder collider becomes dynamic again and returns early.
        if (collision.collider.CompareTag("Feeder")) {
            if (_rb.isKinematic)
            {
                _rb.isKinematic = false;
                return;
            }
        }
        else if (collision.collider.name.Contains("Terrain"))
        {
            // Freezes all axes 2 seconds after touching a collider whose name contains "Terrain".
            // Grabbing it or leaving such a trigger cancels the pending call.
            Invoke("DisablePhysics", 2);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Snaps only when no socket is held yet, and the socket supports this BuildingPiece and
        // allows snapping. The crane is forced to release, and the piece moves to the socket
        // position plus the per-piece offset turned into socket space. Its rotation becomes the
        // socket rotation times the offset rotation. Both the piece and the socket parent's
        // Rigidbody become kinematic.
        if (other.GetComponent<Socket>() != null && socket == null)
        {
            Socket _socket = other.gameObject.GetComponent<Socket>();
            if (_socket.SupportsPiece(this.gameObject.GetComponent<BuildingPiece>()))
            {
                if (!_socket.notSnap)
                {
                    MonoSingleton<CrainManipulation>.Instance.ForceReleaseObject();

                    socket = _socket;
                    Socket.PieceOffset pieceOffsetByName;
                    socket.GetPieceOffsetByName(this.gameObject.GetComponent<BuildingPiece>().Name, out pieceOffsetByName);
                    transform.position = socket.transform.TransformVector(pieceOffsetByName.PositionOffset) + socket.transform.position;
                    transform.rotation = socket.transform.rotation * pieceOffsetByName.RotationOffset;
                    _rb.isKinematic = true;
                    other.transform.parent.GetComponent<Rigidbody>().isKinematic = true;
                }
            }
        }
        else if (other.CompareTag("Feeder"))
        {
            // Only an unparented piece attaches to a Feeder trigger and turns kinematic.
            if (this.transform.parent == null)
            {
                transform.parent = other.transform;
                _rb.isKinematic = true;
            }
        }
    }

    void OnTriggerExit(Collider other) {
        // Leaving a socket trigger while snapped clears the socket and makes the socket parent's
        // Rigidbody dynamic again.
        if (other.GetComponent<Socket>() != null && socket != null)
        {
            socket = null;
      
            other.transform.parent.GetComponent<Rigidbody>().isKinematic = false;
        }
        else if (other.name.Contains("Terrain")) {
            // Leaving a trigger named Terrain cancels the pending freeze and lifts all
            // constraints.
            CancelInvoke("DisablePhysics");
        _rb.constraints = RigidbodyConstraints.None;
        }



    }


}

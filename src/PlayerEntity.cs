/*
 * Entity that only logs collisions: it logs the layer name of each object it hits, and a message
 * when contact with a "Wall"-layer object begins or ends.
 */
using UnityEngine;
using Game.Logic.Entities;

public class PlayerEntity : Entity{
    
    void OnCollisionEnter(Collision collision){
        Debug.Log(LayerMask.LayerToName(collision.gameObject.layer));
        if(collision.gameObject.layer == LayerMask.NameToLayer("Wall")){
            Debug.Log("wall collision enter");
        }
    }

    void OnCollisionExit(Collision collision){
        if(collision.gameObject.layer == LayerMask.NameToLayer("Wall")){
            Debug.Log("wall collision exit");
        }
    }
}

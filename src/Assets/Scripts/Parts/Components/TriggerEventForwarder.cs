/*
 * Relays trigger enter and exit events from this object's collider to the CollisionDetectionHelper
 * given to ForwardEventsTo, dropping any that arrive before a target is set.
 */
using UnityEngine;




public class TriggerEventForwarder : MonoBehaviour {
    private CollisionDetectionHelper eventTarget;


    public void ForwardEventsTo(CollisionDetectionHelper target) {
        eventTarget = target;
    }

    private void OnTriggerEnter(Collider collider) {
        if (eventTarget != null) {
            eventTarget.TriggerEnter(collider);
        }
    }

    private void OnTriggerExit(Collider collider) {
        if (eventTarget != null) {
            eventTarget.TriggerExit(collider);
        }
    }
}

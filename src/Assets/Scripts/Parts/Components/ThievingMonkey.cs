/*
 * Drives a tree-monkey part that grabs cargo coming into range, holds it, and throws it away in
 * step with animator triggers. A proximity callback picks a target, a coroutine lerps it into the
 * part's cargo container, and the throw and completion methods then move the sequence along. The
 * isBusy flag is shared by all these paths: it blocks new grabs and clicks until a completion
 * method clears it. Start must run first, since it caches the audio component and the proximity
 * reactor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;




public class ThievingMonkey : PartComponent {
    public Animator animator;
    public Transform monkeyHead;

    private ProximityReactor proximityReactor;
    private EventAudio eventAudio;
    /// <summary>
    /// Only the completion methods, a failed cargo add, or entering play mode with no cargo clear
    /// this.
    /// </summary>
    private bool isBusy = false;

    /// <summary>
    /// Records whether the current grab served a mission, so the end of the throw knows whether to
    /// play the happy animation.
    /// </summary>
    private bool playHappyAnimationAfterThrow = false;


    public override void Init(Part initializer) {
        base.Init(initializer);
        part.MakeThievingMonkey(this);
    }

    private void Start() {
        eventAudio = GetComponent<EventAudio>();

        List<Reactor> reactors = part.GetReactors();
        // Keeps the first ProximityReactor among the part's reactors, which both cargo lookups
        // read.
        for (int i = 0; i < reactors.Count; i++) {
            if (reactors[i] is ProximityReactor) {
                proximityReactor = reactors[i] as ProximityReactor;
                break;
            }
        }

        MissionManager.AddPartToMissionTargetQueue(part);

        // Removed again in OnDestroy so the static event does not keep calling a destroyed monkey.
        GameEventManager.onSwitchedGameStateEvent += HandleSwitchedGameStateEvent;
    }

    public void HandleSwitchedGameStateEvent(GameState oldGameState, GameState newGameState) {
        if (oldGameState == GameState.PlayMode && newGameState == GameState.BuildMode) {
            animator.SetTrigger("Freeze");
        } else if (oldGameState == GameState.BuildMode && newGameState == GameState.PlayMode) {
            if (part.CargoContainer.HasCargo()) {
                isBusy = true;
                animator.Play("SafariTreeMonkeyTakeBox");
            } else {
                isBusy = false;
                animator.Play("SafariTreeMonkeyIdle");
            }
        }
    }

    public void OnCargoIsInRange() {
        if (part.CargoContainer.HasFreeSlot() && !isBusy) {
            // A monkey with a mission always tries to grab; otherwise MonkeyIsMischievous passes
            // on 19 of the 99 possible values, since the integer Random.Range excludes 100.
            if (MonkeyIsMischievous() || part.HasMission) {
                // Grab nearby cargo
                Part nearbyCargo = (part.HasMission) ? GetCargoMatchingMission() : GetNearbyCargo();
                if (nearbyCargo != null) {
                    StartCoroutine(TakeCargoRoutine(nearbyCargo));
                }
            } else {
                // play random eat sounds regardless of grabbing cargo
                eventAudio.PlayAnimalEat3DAudio();
            }
        }
    }

    private IEnumerator TakeCargoRoutine(Part targetCargo) {
        isBusy = true;
        playHappyAnimationAfterThrow = part.HasMission;

        eventAudio.PlayAnimalIdle3DAudio();
        // isBusy is already set during this wait, so another in-range call cannot start a second
        // grab.
        yield return new WaitForSeconds(0.25f);

        part.CargoContainer.AddCargoByLerp(targetCargo, result => {
            // On failure no animation will run to clear isBusy, so the monkey is freed here.
            if (result) {
                animator.SetTrigger("TakeBox");
            } else {
                isBusy = false;
            }
        });
    }

    private Part GetNearbyCargo() {
        List<Part> parts = proximityReactor.GetPartsInProximity();

        // Picks the part nearest the first cargo slot by squared distance; for example, parts at 9
        // and 4 give index 1.
        if (parts.Count > 1) {
            // only one part should be within range
            float closestDistance = 0;
            bool performedCheck = false;
            int closestIndex = 0;
            for (int i = 0; i < parts.Count; i++) {
                Vector3 distance = part.CargoContainer.cargoSlots[0].position - parts[i].Transform.position;
                // performedCheck lets the first part set the starting minimum instead of comparing
                // against 0.
                if (!performedCheck || distance.sqrMagnitude < closestDistance) {
                    closestDistance = distance.sqrMagnitude;
                    performedCheck = true;
                    closestIndex = i;
                }
            }

            return parts[closestIndex];
        }

        return parts[0];
    }

    private Part GetCargoMatchingMission() {
        List<Part> parts = proximityReactor.GetPartsInProximity();

        LoadCargoMission mission = part.Mission as LoadCargoMission;
        for (int i = 0; i < parts.Count; i++) {
            // Matches by object name; the first match wins, and null means no wanted cargo is
            // near.
            if (mission.targetCargoName == parts[i].name) {
                return parts[i];
            }
        }

        return null;
    }

    private bool MonkeyIsMischievous() {
        int randomChance = UnityEngine.Random.Range(1, 100);
        return randomChance % 5 == 0;
    }

    public void OnClick() {
        if (!isBusy) {
            isBusy = true;
            animator.SetTrigger("Click");
            eventAudio.PlayAnimalIdle3DAudio();
        }
    }

    public void ThrowAwayCargo() {
        Part cargo = part.CargoContainer.GetCargoInSlot(0);

        // Unparenting and adding a Rigidbody lets physics carry the cargo off on a forward impulse
        // of 10 before the smoke-puff destroy.
        cargo.Transform.parent = null;
        Rigidbody rigidbody = cargo.GameObject.AddComponent<Rigidbody>();
        rigidbody.AddForce(cargo.Transform.forward * 10f, ForceMode.Impulse);
        cargo.Cargo.DestroyWithSmokePuff(0.5f);
    }

    public void ThrowAwayCargoAnimationComplete() {
        // After a mission grab in play mode, isBusy stays set through the happy animation until
        // OnAnimationEnded clears it.
        if (playHappyAnimationAfterThrow && GameController.InPlayMode) {
            animator.SetTrigger("Happy");
            eventAudio.PlayAnimalHappy3DAudio();
        } else {
            isBusy = false;
        }
    }

    public void OnAnimationEnded() {
        isBusy = false;
    }

    private void OnDestroy() {
        GameEventManager.onSwitchedGameStateEvent -= HandleSwitchedGameStateEvent;
    }
}

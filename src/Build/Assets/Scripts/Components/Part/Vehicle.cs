/*
 * Gives a part its vehicle behaviour. Awake measures the collider's box with the rotation briefly
 * reset, then builds front and rear connector children from that box and caches the horizontal
 * distances to them. Init hooks the vehicle and HUD roles onto the part. Start registers with the
 * mission and reference managers and subscribes to game-state changes; OnDestroy undoes all of
 * these. While in play mode, Update drives the animator's speed parameter from the leader's speed,
 * and freeze mode stops the animator entirely.
 */
using UnityEngine;
using DG.Tweening;

public class Vehicle : PartComponent, IHUDComponent
{
    public const float VEHICLE_CONNECTION_HEIGHT = 0.5f;
    
    public Animator animator;
    public Animator doorAnimator;
    public Animator roofAnimator;

    public bool roofDoorIsOpen = false;
    bool frontDoorIsOpen = false;

    protected int speedParam;

    public BoxCollider vehicleCollider;

    private Transform _frontConnector;
    private Transform _rearConnector;

    private Transform _transform;
    private Bounds _bounds;

    private float _length;
    private float _frontLength;
    private float _rearLength;

    protected AI _ai = null;
    protected FollowerAI _followerAI = null;

    private HUD _attachedHUD = null;


    public Transform Transform
    {
        get { return _transform; }
    }

    public Transform FrontConnector
    {
        get { return _frontConnector; }
    }

    public Transform RearConnector
    {
        get { return _rearConnector; }
    }

    public float FrontLength
    {
        get { return _frontLength; }
    }

    public float RearLength
    {
        get { return _rearLength; }
    }

    public float Length
    {
        get { return _length; }
    }

    public Bounds Bounds
    {
        get { return _bounds; }
    }

    public AI AI
    {
        get { return _ai; }
    }
   
    void Awake()
    {
        _transform = transform;

        // compute the bounds of the box before its rotated
        Quaternion old = _transform.rotation;
        // Collider.bounds is axis-aligned in world space, so measuring at identity rotation keeps
        // x and z from swapping. For example, a box turned 90° about Y would otherwise report its
        // length on x instead of z.
        _transform.rotation = Quaternion.identity;
        _bounds = vehicleCollider.bounds;
        _transform.rotation = old;

        // Must run after _bounds and _transform are set, because the connector offsets and lengths
        // are derived from them.
        CreateConnectorTransforms();
    }

    public override void Init(Part initializer)
    {
        base.Init(initializer);

        _ai = GetComponent<AI>();
        // Stays null when the component is not a FollowerAI; IsMoving and Update then skip all
        // leader-based logic.
        _followerAI = _ai as FollowerAI;
        part.MakeVehicle(this);

        // HUD
        part.MakeHUDComponent(this);
    }
    
    protected virtual void Start()
    {
        MissionManager.RegisterVehicle(part);
        ReferenceManager.RegisterTouchCollider(part, vehicleCollider);

        if(animator != null)
        {
            // The hash is looked up once here; Update also checks the animator for null, so a
            // missing animator only leaves speed unset.
            speedParam = Animator.StringToHash("Speed");
        }
        else
        {
            Debug.LogError("Missing animator for Vehicle.", gameObject);
        }

        GameEventManager.onSwitchedGameStateEvent += OnGameStateChanged;
    }

    // returns true if the leader of this vehicle is running
    public virtual bool IsMoving()
    {
        // Only a follower with a leader can report movement; every other case returns false.
        if (_followerAI != null)
        {
            if (_followerAI.Leader != null)
            {
                return _followerAI.Leader.GetMotionState() == MotionState.running;
            }
            else {
                Debug.Log("followerAI leader not set!");
                return false;
            }
        }

        return false;
    }

    protected virtual void OnGameStateChanged(GameState oldGameState, GameState newGameState)
    {
        if (animator != null)
        {
            if (newGameState == GameState.FreezeMode)
            {
                // A speed of zero pauses the animation in place, and any other state resumes it at
                // normal rate.
                animator.speed = 0;
            }
            else
            {
                animator.speed = 1;
            }
        }
    }

    protected virtual void Update()
    {

        // set train animation speed based on vehicle speed
        if (GameController.CurrentGameState == GameState.PlayMode && animator != null && _followerAI != null && _followerAI.Leader != null)
        {
            // Example: leader CurrentSpeed 5 with speedMultiplier 2 gives 5 × 2 × 0.4 = 4 for the
            // Speed parameter.
            animator.SetFloat(speedParam, _followerAI.Leader.CurrentSpeed * _followerAI.Leader.speedMultiplier * 0.4f);
        }
    }

    public void SetVehicleColliderEnabled(bool isEnabled)
    {
        vehicleCollider.enabled = isEnabled;
    }

    private void CreateConnectorTransforms()
    {
        // Connectors sit at the box's front and rear faces on local z, raised by
        // VEHICLE_CONNECTION_HEIGHT. For example, extents.z 1.5 gives local positions (0, 0.5,
        // 1.5) and (0, 0.5, -1.5).
        _frontConnector = CreateConnector("FrontConnector(Vehicle)", (Vector3.forward * Bounds.extents.z) + (Vector3.up*VEHICLE_CONNECTION_HEIGHT));
        _rearConnector = CreateConnector("RearConnector(Vehicle)", (Vector3.forward * -Bounds.extents.z) + (Vector3.up * VEHICLE_CONNECTION_HEIGHT));

        _frontLength = Utilities.DistanceXZ(_transform.position, _frontConnector.position);
        _rearLength = Utilities.DistanceXZ(_transform.position, _rearConnector.position);
        // Length spans connector to connector, as the sum of the two distances from the vehicle's
        // origin.
        _length = _frontLength + _rearLength;
    }

    private Transform CreateConnector(string name, Vector3 localPosition)
    {
        Transform connector = new GameObject(name).transform;
        // Parenting makes each connector follow the vehicle's movement and rotation; OnDestroy
        // destroys both explicitly.
        connector.parent = _transform;
        connector.localPosition = localPosition;
        connector.localRotation = Quaternion.identity;
        connector.localScale = Vector3.one;

        return connector;
    }

    public void OpenFront(bool open)
    {
        if (doorAnimator != null)
        {
            // A trigger fires only on a real change, so repeated calls with the same value queue
            // nothing. The flag changes only when a door animator exists.
            if (open && !frontDoorIsOpen)
                doorAnimator.SetTrigger("OpenFront");

            else if (!open && frontDoorIsOpen)
                doorAnimator.SetTrigger("CloseFront");

            // Mark front door as opened.
            frontDoorIsOpen = open;
        }
    }

    public void OpenRoof(bool open)
    {
        if (roofAnimator != null)
        {
            if (open && !roofDoorIsOpen)
                roofAnimator.SetTrigger("OpenRoof");

            else if (!open && roofDoorIsOpen)
                roofAnimator.SetTrigger("CloseRoof");

            // Mark roof as opened.
            roofDoorIsOpen = open;
        }
    }

    public void ToggleRoof()
    {
        if (roofAnimator != null)
        {
            // Fires the trigger that matches the current state, then inverts the flag so the next
            // call does the opposite.
            if (!roofDoorIsOpen)
                roofAnimator.SetTrigger("OpenRoof");

            else if (roofDoorIsOpen)
                roofAnimator.SetTrigger("CloseRoof");

            // Mark roof as opened.
            roofDoorIsOpen = !roofDoorIsOpen;
        }
    }

    public void AttachHUD(HUD attachedHUD)
    {
        _attachedHUD = attachedHUD;
        // The HUD is activated for this part; DetachHUD expects a HUD to have been attached first.
        _attachedHUD.Activate(part);
    }

    public void DetachHUD()
    {
        _attachedHUD.Deactivate(part);
        _attachedHUD = null;
    }

    protected virtual void OnDestroy()
    {
        // Mirrors the registrations made in Start and the connectors made in Awake.
        MissionManager.UnRegisterVehicle(part);

        ReferenceManager.UnregisterCollider(vehicleCollider);
        GameEventManager.onSwitchedGameStateEvent -= OnGameStateChanged;

        if (_frontConnector != null)
        {
            Destroy(_frontConnector.gameObject);
        }

        if (_rearConnector != null)
        {
            Destroy(_rearConnector.gameObject);
        }
        // Unregisters the train set made of this single part.
        TrainSetManager.UnregisterTrainSet(new[] { part });
    }

    public void SetPlayerInControl(bool isPlayerInControl)
    {
        if (_ai != null)
        {
            (_ai as PathingAI).SetPlayerInControl(isPlayerInControl);
        }
    }
}

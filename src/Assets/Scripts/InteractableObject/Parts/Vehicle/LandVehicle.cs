/*
 * Drives a wheeled car from stored player input and adds engine, collision and water-splash
 * effects. SendInputToVehicle only stores shift, pedal and steering values. FixedUpdate reads them
 * each physics step and calls Steer, Drive, EngineBrake and AccelerationSound in that order, so
 * the motor torque set by Drive can be cancelled by the braking step that follows. Game-mode
 * changes switch the rigidbody between kinematic editing and simulated play. Activate and
 * Deactivate start and interrupt the engine sound coroutine through the shared engineInterrupted
 * flag. Water triggers entered during play feed a list that SplashRoutine polls to start and stop
 * splash particles and audio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class LandVehicle : Vehicle
{
    /// <summary>
    /// Holds 1 / maxSquaredVelocity, set in Start, so later code multiplies instead of dividing;
    /// with the default 160 it is 0.00625.
    /// </summary>
    private float _squaredMaxVelocityDivisor;
    private Rigidbody _rigidbody;
    public Transform centerOfMass;

    public WheelCollider[] wheelColliders;
    public Transform[] tiresGraphics;

    /// <summary>
    /// Squared rigidbody speed, refreshed each Update and read by Drive, AccelerationSound,
    /// OnCollisionEnter and SplashRoutine.
    /// </summary>
    private float _currentSquaredSpeed;

    public AudioClip engineStart;
    public AudioClip engineRunning;
    public AudioClip[] collisionAudio;
    private AudioMixer audioMixer;
    private AudioSource engineRunningAudioSource;
    private AudioMixerSnapshot engineOnSnapshot;
    private AudioMixerSnapshot engineOffSnapshot;


    private float speed;
    /// <summary>
    /// Speed is the smoothed drive value that Drive moves towards targetSpeed each physics step; it
    /// scales maxTorque.
    /// </summary>
    private float targetSpeed;

    /// <summary>
    /// Set by Deactivate and polled by EngineSoundRoutine to end the running loop; the routine
    /// clears it again when it finishes.
    /// </summary>
    private bool engineInterrupted = false;
    private IEnumerator engineAccelerationSoundRoutine;

    private int _shiftStickValue;
    private int lastShiftStickValue;
    private bool _gasPedalIsPressed;
    private float _steeringWheelForce;
    private ParticleSystem[] waterSplashParticles;

    private bool _isEngineSoundPlaying;

    public float maxTorque = 0.5f;
    public float brakeTorque = 40f;
    public float maxSquaredVelocity = 160f;

    public override void Init(Part initializer)
    {
        base.Init(initializer);

        // Clears the inherited AI references so no AI steers this car.
        _ai = null;
        _followerAI = null;

        _rigidbody = GetComponent<Rigidbody>();
        // Uses the marker's local position as the body-relative centre of mass.
        _rigidbody.centerOfMass = centerOfMass.localPosition;

        activeWaterTriggers = new List<Collider>();
    }

    protected override void Start()
    {
        // Computed before base.Start so the divisor is ready for any speed or pitch calculation
        // that follows.
        _squaredMaxVelocityDivisor = 1f / maxSquaredVelocity;

        base.Start();

        // Registers the car as a one-part train set.
        TrainSetManager.RegisterTrainSet(new Part[] { part });
        // Puts the rigidbody and wheels into the state for the current mode; at this point only
        // flags are touched, since the audio sources do not exist yet.
        ChangedGameMode(GameController.InPlayMode);

        audioMixer = Resources.Load("Sound/_Master") as AudioMixer;

        engineRunningAudioSource = gameObject.AddComponent<AudioSource>();
        waterSplashAudio = gameObject.AddComponent<AudioSource>();

        InitAudioSource(engineRunningAudioSource, engineRunning);
        InitAudioSource(waterSplashAudio, Resources.Load<AudioClip>("Sound/SFX/Cars/DriveThroughWater"));

        engineOnSnapshot = audioMixer.FindSnapshot("Play");
        engineOffSnapshot = audioMixer.FindSnapshot("CarEngineOff");
    }

    /// <summary>
    /// Routes the source to the first mixer group matching "CarEngines" and makes it loop without
    /// auto-playing.
    /// </summary>
    private void InitAudioSource(AudioSource audioSrc, AudioClip clip)
    {
        audioSrc.outputAudioMixerGroup = audioMixer.FindMatchingGroups("CarEngines")[0];
        audioSrc.playOnAwake = false;
        audioSrc.clip = clip;
        audioSrc.loop = true;
    }

    protected override void OnGameStateChanged(GameState oldGameState, GameState newGameState)
    {
        base.OnGameStateChanged(oldGameState, newGameState);

        bool isPlayMode = newGameState == GameState.PlayMode;
        ChangedGameMode(isPlayMode);
    }

    private void ChangedGameMode(bool isPlayMode)
    {
        // Outside play mode the body is kinematic, so physics does not move the car while it is
        // edited.
        _rigidbody.isKinematic = !isPlayMode;

        if (isPlayMode)
        {
            for (int i = 0; i < wheelColliders.Length; i++)
            {
                wheelColliders[i].enabled = true;
            }
        }
        else
        {
            // Leaving play mode interrupts the engine sound, releases the gas pedal and removes
            // any leftover velocity.
            Deactivate();
            _rigidbody.velocity = Vector3.zero;
        }
    }

    protected override void Update()
    {
        base.Update();

        _currentSquaredSpeed = _rigidbody.velocity.sqrMagnitude;

        // This allows the tires to rotate visually.
        UpdateTireGrahicsPositions();
    }


    /// <summary>
    /// Copies each wheel collider's world pose onto the tire mesh with the same index, so
    /// tiresGraphics must be ordered like wheelColliders and be no longer than it.
    /// </summary>
    private void UpdateTireGrahicsPositions()
    {
        Quaternion quat;
        Vector3 pos;
        for (int i = 0; i < tiresGraphics.Length; i++)
        {
            wheelColliders[i].GetWorldPose(out pos, out quat);
            tiresGraphics[i].position = pos;
            Vector3 upVector = quat * Vector3.right;
            // Points the mesh along the pose's right axis, keeps the mesh's current up vector,
            // then adds a fixed -90° yaw.
            tiresGraphics[i].rotation = Quaternion.LookRotation(upVector, tiresGraphics[i].up) * Quaternion.Euler(0, -90, 0);
        }
    }

    public void Steer(float direction)
    {
        // Input is scaled and inverted: direction 1 gives -45°, direction -0.5 gives 22.5°.
        float steeringAngle = direction * -45f;

        // Only the first two wheel colliders steer, so the front wheels must be listed first.
        for (int i = 0; i < 2; i++)
        {
            wheelColliders[i].steerAngle = steeringAngle;
        }
    }

    /// <summary>
    /// The switch reads the stored _shiftStickValue while the speed cap reads the parameter;
    /// FixedUpdate passes the same stored value to both.
    /// </summary>
    public void Drive(bool gasPedalIsPressed, int shiftStickValue)
    {
        if (gasPedalIsPressed)
        {
            switch (_shiftStickValue)
            {
                case 1:
                    targetSpeed = 1.0f; // Forward
                    break;

                case -1:
                    targetSpeed = -0.50f; // Backward
                    break;

                case 0:
                    targetSpeed = 0.50f; // Park
                    break;

                default:
                    Debug.LogWarning("Shiftstick has values that are not allowed!");
                    break;
            }
        }
        else
        {
            targetSpeed = 0.0f; // Stop
        }

        bool isChangingDirection = Mathf.Sign(speed) != Mathf.Sign(targetSpeed);
        // Moves faster when the signs differ. With a fixed step of 0.02 s, a direction change
        // moves speed by 0.02 per step and other changes by 0.005, so going from 0 to 1.0 forward
        // takes 200 steps. Mathf.Sign(0) is 1, so starting from rest towards a forward target does
        // not count as a direction change.
        speed = Mathf.MoveTowards(speed, targetSpeed, 0.5f * (isChangingDirection ? 2f : 0.5f) * Time.fixedDeltaTime);

        float torque;
        // Torque is applied only below the squared-speed cap: the full maxSquaredVelocity in
        // forward gear (160 by default), half of it otherwise (80). At or above the cap the wheels
        // coast.
        if ((_currentSquaredSpeed < maxSquaredVelocity * (shiftStickValue == 1 ? 1f : 0.5f)))
        {
            torque = speed * maxTorque;
        }
        else
        {
            torque = 0f;
        }

        for (int i = 0; i < wheelColliders.Length; i++)
        {
            wheelColliders[i].motorTorque = torque;
        }


        lastShiftStickValue = shiftStickValue;
    }


    public void SendInputToVehicle(int shiftStickValue, bool gasPedalIsPressed, float steeringWheelForce)
    {
        _shiftStickValue = shiftStickValue;
        _gasPedalIsPressed = gasPedalIsPressed;
        _steeringWheelForce = steeringWheelForce;
    }


    /// <summary>
    /// Braking also zeroes motor torque, so it overrides what Drive set earlier in the same step;
    /// releasing the brake leaves the motor torque untouched.
    /// </summary>
    public void EngineBrake(bool isBrake)
    {
        for (int i = 0; i < wheelColliders.Length; i++)
        {
            if (isBrake)
            {
                wheelColliders[i].motorTorque = 0f;
            }
            wheelColliders[i].brakeTorque = isBrake ? brakeTorque : 0f;
        }
    }

    /// <summary>
    /// Squared speed over squared maximum, so it is not linear in speed and can exceed 1. For
    /// example, a squared speed of 80 with the default maximum gives 0.5.
    /// </summary>
    public float GetSpeedMeterPercentage()
    {
        return (_rigidbody.velocity.sqrMagnitude * _squaredMaxVelocityDivisor);
    }

    /// <summary>
    /// True only when every wheel touches ground; an empty wheel array also yields true.
    /// </summary>
    public bool IsGrounded()
    {
        bool isGrounded = true;

        for (int i = 0; i < wheelColliders.Length; i++)
        {
            if (!wheelColliders[i].isGrounded)
            {
                isGrounded = false;
                break;
            }
        }
        return isGrounded;
    }

    /// <summary>
    /// Plays the start clip, waits for its length unless interrupted, then loops the running clip
    /// until Deactivate sets the flag.
    /// </summary>
    public IEnumerator EngineSoundRoutine()
    {


        float engineOnFadeTime = 0.1f;
        float engineOffFadeTime = 1.0f;

        float waitTime = engineStart.length;

        engineOnSnapshot.TransitionTo(engineOnFadeTime);
        engineRunningAudioSource.PlayOneShot(engineStart);

        while (!engineInterrupted && waitTime > 0)
        {
            waitTime -= Time.deltaTime;
            yield return null;
        }

        if (!engineInterrupted)
        {
            engineRunningAudioSource.Play();
            while (!engineInterrupted)
                yield return null;
        }

        var current = CameraManager.PlayCameraMover.CurrentView;
        // The fade to the engine-off snapshot happens only when there is no current camera view,
        // or when the view is another part's vehicle HUD that is hidden. Otherwise the running
        // sound stops at once without changing the mixer snapshot.
        if (current == null || (current != null && current.Hud is VehicleHUD && current.Part != part && !current.Hud.IsVisible()))
        {
            engineOffSnapshot.TransitionTo(engineOffFadeTime);
            yield return new WaitForSeconds(engineOffFadeTime);
        }
        Debug.Log("stop engine running audio");
        engineRunningAudioSource.Stop();
        engineInterrupted = false;
    }

    public void AccelerationSound(bool isGasPedalDown, int shiftStickValue)
    {
        if (engineRunningAudioSource != null)
        {
            float sinVal = Mathf.Sin(Time.time) * 0.025f;
            // The pitch rises from 0.9 with squared speed: at the default squared maximum of 160
            // it reaches 1.0, before the ±0.025 sine wobble is added.
            engineRunningAudioSource.pitch = 0.9f + ((_currentSquaredSpeed < 0f) ? -_currentSquaredSpeed : _currentSquaredSpeed) * _squaredMaxVelocityDivisor * 0.1f;
            engineRunningAudioSource.pitch += sinVal;
        }
    }

    public void Activate()
    {
        // Stops any earlier routine so two engine sounds never overlap, and clears the interrupt
        // flag before restarting.
        if (engineAccelerationSoundRoutine != null)
            StopCoroutine(engineAccelerationSoundRoutine);

        engineInterrupted = false;
        engineAccelerationSoundRoutine = EngineSoundRoutine();
        StartCoroutine(engineAccelerationSoundRoutine);
    }

    public void Deactivate()
    {
        engineInterrupted = true;
        _gasPedalIsPressed = false;
    }

    private void FixedUpdate()
    {
        Steer(_steeringWheelForce);
        Drive(_gasPedalIsPressed, _shiftStickValue);

        // Uses the speed value just updated by Drive, so the brakes engage when the pedal is
        // released or while the car is reversing its direction of travel.
        var isChangingDirection = Mathf.Sign(speed) != Mathf.Sign(targetSpeed);
        EngineBrake(!_gasPedalIsPressed || isChangingDirection);
        AccelerationSound(_gasPedalIsPressed, _shiftStickValue);

    }

    private void OnCollisionEnter(Collision collision)
    {

        // Reacts only above squared speed 3, which is about 1.73 units per second, so light
        // touches play no sound and do not hit characters.
        if (_currentSquaredSpeed > 3f)
        {
            if (collisionAudio.Length > 0)
            {
                AudioManager.Instance.PlaySFX(collisionAudio[Random.Range(0, collisionAudio.Length)]);
            }
            if (collision.collider != null)
            {
                Part otherPart = collision.collider.Part();
                if (otherPart != null)
                {
                    if (otherPart.IsCharacter)
                    {
                        otherPart.Character.HitByCar(part.Transform);
                    }
                }
            }
        }

    }

    List<Collider> activeWaterTriggers;
    Coroutine splashRoutine;
    AudioSource waterSplashAudio;

    /// <summary>
    /// Each water trigger is recorded once, and only one splash routine runs at a time.
    /// </summary>
    void OnTriggerEnter(Collider trigger)
    {
        if (GameController.InPlayMode)
        {
            Part otherPart = ReferenceManager.GetPart(trigger);
            if (otherPart != null && otherPart.IsSmartWater)
            {
                if (!activeWaterTriggers.Contains(trigger))
                {
                    activeWaterTriggers.Add(trigger);

                    if (splashRoutine == null)
                        splashRoutine = StartCoroutine(SplashRoutine());
                }
            }
        }
    }

    void OnTriggerExit(Collider trigger)
    {
        if (GameController.InPlayMode && activeWaterTriggers.Contains(trigger))
        {
            activeWaterTriggers.Remove(trigger);
        }
    }

    /// <summary>
    /// First waits up to 0.5 s while the car stays in water. It then starts the effects only if the
    /// car is still in water and moving above squared speed 0.15.
    /// </summary>
    private IEnumerator SplashRoutine()
    {
        float coolDown = 0.50f;
        
        while (GameController.InPlayMode && coolDown > 0 && activeWaterTriggers.Count > 0)
        {
            coolDown -= Time.deltaTime;
            yield return null;
        }

        float _speedThreshold = 0.15f;
        
        if (GameController.InPlayMode && activeWaterTriggers.Count > 0 && _currentSquaredSpeed > _speedThreshold)
        {
            EnableWaterSplashParticles(true);
            waterSplashAudio.Play();
            coolDown = 0.10f;
        }

        // While the car is in water and moving, the 0.1 s cooldown keeps resetting. Out of water
        // but still moving, the cooldown counts down. Once the car is nearly stopped, the routine
        // ends at once.
        while (GameController.InPlayMode && coolDown > 0)
        {
            if (activeWaterTriggers.Count > 0 && _currentSquaredSpeed > _speedThreshold)
            {
                coolDown = 0.10f;
            }
            else if (_currentSquaredSpeed > _speedThreshold)
            {
                coolDown -= Time.deltaTime;
            }
            else
            {
                coolDown = 0;
            }
            yield return null;
        }

        // Clearing the list and the routine handle lets the next OnTriggerEnter start a new
        // routine.
        splashRoutine = null;
        activeWaterTriggers.Clear();
        EnableWaterSplashParticles(false);
        waterSplashAudio.Stop();
    }

    private void EnableWaterSplashParticles(bool enable)
    {
        // On first use, instantiates one "WaterParticles" prefab under each wheel collider, then
        // reuses those particle systems.
        if (waterSplashParticles == null)
        {
            waterSplashParticles = new ParticleSystem[wheelColliders.Length];

            for (int i = 0; i < wheelColliders.Length; i++)
            {
                GameObject wheelSplash = Instantiate(Resources.Load("WaterParticles"), wheelColliders[i].transform, false) as GameObject;
                waterSplashParticles[i] = wheelSplash.GetComponent<ParticleSystem>();
            }
        }

        for (int i = 0; i < waterSplashParticles.Length; i++)
        {
            if (enable)
            {
                waterSplashParticles[i].Play();
            }
            else
            {
                waterSplashParticles[i].Stop();
            }
        }

    }
}

/*
 * Swings a group of hinge-jointed beams open or closed by reversing each joint motor's direction,
 * with one flag recording which way they currently move.
 */
using UnityEngine;

public class RoadCarCrossing : PartComponent
{
    public HingeJoint[] beams;

    private JointMotor[] beamMotors;
    private bool isOpen = true;

    // Use this for initialization
    void Start()
    {
        beamMotors = new JointMotor[beams.Length];

        for (int i = 0; i < beams.Length; i++)
        {
            // JointMotor is a struct, so these are copies that Toggle changes and then writes back
            // to each joint.
            beamMotors[i] = beams[i].motor;
        }
    }

    public void Open()
    {
        if (!isOpen)
        {
            Toggle();
        }
    }

    public void Close()
    {
        if (isOpen)
        {
            Toggle();
        }
    }

    public void Toggle()
    {
        isOpen = !isOpen;
        for (int i = 0; i < beamMotors.Length; i++)
        {
            // Flipping the sign reverses the swing, so a target velocity of 30 becomes -30, and a
            // second toggle restores 30.
            beamMotors[i].targetVelocity = beamMotors[i].targetVelocity * -1f;
            beams[i].motor = beamMotors[i];
        }
    }
}

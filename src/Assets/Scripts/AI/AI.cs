using UnityEngine;

/// <summary>
/// Base of the part components that move a vehicle: the leading PathingAI and its FollowerAIs.
/// </summary>
public abstract class AI : PartComponent
{
	protected Transform _transform;
	private Vehicle _vehicle;

	public Transform Transform
	{
		get { return _transform; }
	}

	public Vehicle Vehicle
	{
		get { return _vehicle; }
	}

	protected virtual void Awake()
	{
		_transform = transform;
		_vehicle = GetComponent<Vehicle>();
	}

	public override void Init(Part initializer)
	{
		base.Init(initializer);
		part.MakeAI(this);
	}
}

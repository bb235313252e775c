using UnityEngine;

/// <summary>
/// A fun park carousel.
/// </summary>
public class Carousel : PartComponent
{
	public override void Init(Part initializer)
	{
		base.Init(initializer);
		part.MakeCarousel(this);
	}
}

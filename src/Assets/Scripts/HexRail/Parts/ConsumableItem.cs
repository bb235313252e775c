/*
 * Feeds the first animal part found among a set of raycast hits when the item is used, playing the
 * item's particle effect on that animal, and then destroys the item's part whether or not anything
 * was fed.
 */
using UnityEngine;

public class ConsumableItem : PartComponent
{
	public ConsumableItemType itemType;

	ParticleSystem particles;

	public override void Init(Part initializer)
	{
		base.Init(initializer);
		part.MakeConsumable(this);

		particles = GetComponentInChildren<ParticleSystem>();
	}

	public void Consume(RaycastHit[] hits)
	{
		switch (itemType)
		{
		case ConsumableItemType.Hay:
			ConsumeHay(hits);
			break;
		}

		// This runs after any feeding, so the item is used up even when no animal was hit.
		Object.Destroy(part.GameObject);
	}

	void ConsumeHay(RaycastHit[] hits)
	{
		for (int i = 0; i < hits.Length; ++i)
		{
			Part targetPart = ReferenceManager.GetPart(hits[i].collider);

			if(targetPart != null && targetPart.IsAnimal)
			{
				PlayParticleEffect(targetPart.Transform);

				targetPart.Character.OnWasFeededConsumableItem();
				GameEventManager.ThrowFedAnimalEvent(targetPart);

				// Stops at the first animal, so only one animal is fed per use.
				break;
			}
		}
	}

	void PlayParticleEffect(Transform parent)
	{
		if (particles != null)
		{
			// Passing false keeps the local offset, so the effect moves to the animal and survives
			// the item's destruction; it is removed after one second.
			particles.transform.SetParent(parent, false);
			particles.Play();

			Object.Destroy(particles.gameObject, 1);
		}
	}
}

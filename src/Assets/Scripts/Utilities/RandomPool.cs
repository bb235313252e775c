using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws the numbers 0 to size - 1 in random order, each once.
/// </summary>
public class RandomPool
{
	List<int> numbers;

	public RandomPool(int size)
	{
		numbers = new List<int>(size);
		for (int i = 0; i < size; i++)
		{
			numbers.Add(i);
		}
	}

	public bool IsEmpty()
	{
		return numbers.Count == 0;
	}

	public int GetRandomNumber()
	{
		int index = Random.Range(0, numbers.Count);
		int number = numbers[index];
		numbers.RemoveAt(index);
		return number;
	}
}

using System;
using System.Collections.Generic;

/// <summary>
/// Draws the numbers 0 .. size-1 in random order, each once, until the pool is empty.
/// </summary>
public class RandomPool
{
	private List<int> remaining;

	public RandomPool(int size)
	{
		remaining = new List<int>(Math.Max(size, 0));
		for (int i = 0; i < size; i++)
		{
			remaining.Add(i);
		}
	}

	/// <summary>
	/// Takes one of the numbers not drawn yet. Drawing from an empty pool is an error; callers
	/// check IsEmpty and make a new pool.
	/// </summary>
	public int GetRandomNumber()
	{
		if (remaining.Count == 0)
		{
			throw new InvalidOperationException("RandomPool is empty");
		}

		int index = UnityEngine.Random.Range(0, remaining.Count);
		int number = remaining[index];
		// The last number takes the drawn slot, so removal does not shift the list.
		remaining[index] = remaining[remaining.Count - 1];
		remaining.RemoveAt(remaining.Count - 1);
		return number;
	}

	public bool IsEmpty()
	{
		return remaining.Count == 0;
	}
}

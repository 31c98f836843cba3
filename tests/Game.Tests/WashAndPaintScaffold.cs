using System;
using EngineHost;
using UnityEngine;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// What the wash and paint tests share: a customer with the wanted issue first in line, and
	/// reading an issue's state.
	/// </summary>
	public static class WashAndPaintScaffold
	{
		/// <summary>
		/// Issues are random: the line of cars is built anew by the queue itself, one car long,
		/// until its car is the wanted one. Returns that car, still waiting in line.
		/// </summary>
		public static Car RebuildLineUntil(Garage garage, Predicate<Car> wanted)
		{
			CustomerQueue queue = garage.customerQueue;
			foreach (Transform slot in queue.positions)
			{
				UnityEngine.Object.Destroy(slot.GetChild(0).gameObject);
			}
			queue.positions = new[] { queue.positions[0] };
			Host.Step();
			for (int i = 0; i < 100; i++)
			{
				queue.InitQueue();
				Car car = queue.positions[0].GetComponentInChildren<Car>();
				if (wanted(car))
				{
					Host.Step();
					return car;
				}
				UnityEngine.Object.Destroy(car.gameObject);
				Host.Step();
			}
			throw new InvalidOperationException("No such car in 100 tries");
		}

		public static bool IsFixed(IssueType type)
		{
			return IssueManager.GetFullIssuesList().Find(issue => issue.type == type).isFixed;
		}
	}
}

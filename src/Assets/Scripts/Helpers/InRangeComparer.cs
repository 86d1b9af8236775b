/*
 * Sorts points by x ascending and breaks ties by y descending, so (1,5) comes before (1,2).
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelmeVex.Helpers
{
	public class InRangeComparer : IComparer<Vector2>
	{
		public int Compare(Vector2 a, Vector2 b)
		{
			if (a.x > b.x)
			{
				return 1;
			}
			else if (a.x == b.x)
			{
				return b.y.CompareTo(a.y);
			}
			else
			{
				return -1;
			}
		}
	}
}

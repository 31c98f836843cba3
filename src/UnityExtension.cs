using UnityEngine;

public static class UnityExtension
{
	/// <summary>
	/// The first descendant (not the object itself) with the given name, searched depth-first in
	/// child order, so a child's own children are searched before its next sibling. Null when
	/// there is none.
	/// </summary>
	public static GameObject GetChildByName(this GameObject gameObject, string name)
	{
		if (gameObject == null)
		{
			return null;
		}

		Transform parent = gameObject.transform;
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
			{
				return child.gameObject;
			}

			GameObject found = GetChildByName(child.gameObject, name);
			if (found != null)
			{
				return found;
			}
		}

		return null;
	}
}

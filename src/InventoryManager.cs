using System;
using UnityEngine;

public enum eInventoryItem
{
	HotSauce = 0
}

public enum eInventoryItemState
{
	InScene = 0,
	Taken
}

/// <summary>
/// Keeps the state of each inventory item.
/// </summary>
public class InventoryManager : MonoBehaviour
{
	private static InventoryManager m_Instance;

	// Indexed by eInventoryItem and set by the scene. Every item starts in its scene.
	public eInventoryItemState[] m_ItemStates = new eInventoryItemState[Enum.GetValues(typeof(eInventoryItem)).Length];

	private void Awake()
	{
		if (m_Instance == null)
		{
			m_Instance = this;
		}
		else
		{
			Destroy(this.gameObject);
			Debug.LogWarning("Tried to create another InventoryManager.");
		}
	}

	public static InventoryManager GetInstance()
	{
		return m_Instance;
	}

	public bool IsItemState(eInventoryItem item, eInventoryItemState state)
	{
		return m_ItemStates[(int)item] == state;
	}
}

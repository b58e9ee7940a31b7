using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Handles the logic of the hidden objects
/// </summary>
public class HiddenObjects : MonoBehaviour 
{
	// Number of objects to be hidden
	private const int m_TotalObjects = 12;
	
	// Implementation of singleton pattern
	private static HiddenObjects m_Instance;
	
	// Variable to check if we can trigger the win state
	private bool m_TriggerWin = false;
	
	// Array to control if a specific object is visible or not (icon or not in the scene);
	private bool[] m_HiddenObjectsArray = new bool[m_TotalObjects];
	
	/// <summary>
    /// Manages the singleton pattern
    /// </summary>
	private void Awake()
	{
		if( m_Instance == null ) 
		{       
			m_Instance = this; 
		}
		else 
		{ 
			Destroy (this.gameObject);
			Debug.LogWarning("Tried to create another HiddenObjects.");
		}
	}
	
	/// <summary>
    /// Returns the instance
    /// </summary>
	public static HiddenObjects GetInstance()
	{
		return m_Instance;
	}
	
	/// <summary>
    /// Initializes the instance
    /// </summary>
	private void Start()
	{	
		// All objects are hidden at the beginning
		for( int itemIndex = 0; itemIndex < m_TotalObjects; ++itemIndex )
		{
			// Until Start runs, every entry is false.
			m_HiddenObjectsArray[itemIndex] = true;
		}
	}
	
	/// <summary>
    /// Returns if the object with the given id is visible in the scene
    /// </summary>
	/// <param name='i'>
	/// The id of the object
	/// </param>
	public bool IsHiddenObjectActive( int i )
	{
		return m_HiddenObjectsArray[i];
	}
	
	/// <summary>
    /// Sets the given object as hidden
    /// </summary>
	/// <param name='i'>
	/// The id of the object
	/// </param>
	public void RemoveObject( int i )
	{
		// i must be 0 to 11, or the array throws.
		m_HiddenObjectsArray[i] = false;
		
		// Check if all objects are collected
		bool objectLeft = false;
		for( int itemIndex = 0; itemIndex < m_TotalObjects; ++itemIndex )
		{
			if( m_HiddenObjectsArray[itemIndex] )
			{
				objectLeft = true;
				break;
			}
		}
		
		// Check if we should trigger victory
		if( !objectLeft )
		{
			// The item is checked only at the moment the last object is removed. If it is not in
			// the scene then, no win is raised until RemoveObject is called again.
			if( InventoryManager.GetInstance().IsItemState( eInventoryItem.HotSauce, eInventoryItemState.InScene ) )
			{
				m_TriggerWin = true;
			}
		}
	}
	
	/// <summary>
    /// Checks if we should trigger victory
    /// </summary>
	public bool TriggerWin()
	{
		if( m_TriggerWin )
		{
			// Cleared on read, so each raised win is reported to one caller only once.
			m_TriggerWin = false;
			return true;
		}
		return false;
	}
}

[System.Serializable]
public class InventoryItemCheck
{
	public bool showElement;
	public eInventoryItem itemID;
	public eInventoryItemState itemState;
	public bool checkIfFalse;
}

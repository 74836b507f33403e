/*
 * Marks a field for a custom property drawer, carrying one string.
 */
using UnityEngine;

public class SelectObjectInResourcesAttribute : PropertyAttribute {
	
	public string val;
	
}

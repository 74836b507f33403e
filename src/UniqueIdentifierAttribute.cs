/*
 * Empty marker attribute placed on the uniqueId fields of store assets.
 */
using UnityEngine;

public class UniqueIdentifierAttribute : PropertyAttribute {
	
}

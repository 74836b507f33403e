using UnityEngine;

/// <summary>
/// Attribute that specifies that a variable should only be shown in the inspector if a condition is met.
/// </summary>
[System.AttributeUsage (System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Field | System.AttributeTargets.Property, Inherited = true )]
public class ConditionalHideAttribute : PropertyAttribute
{
	/// <summary>
	/// The name of the bool field that will be in control
	/// </summary>
	public string ConditionalSourceField = "";
	/// <summary>
	/// No constructor sets this field, so it can only be given as a named argument.
	/// </summary>
	public string ConditionalSourceField2 = "";
	/// <summary>
	/// Every constructor sets HideInInspector and Inverse explicitly. Only the three-argument
	/// constructor can make Inverse true.
	/// </summary>
	public bool HideInInspector = false;

	public bool Inverse = false;

	public ConditionalHideAttribute(string conditionalSourceField)
	{
		this.ConditionalSourceField = conditionalSourceField;
		this.HideInInspector = false;
		this.Inverse = false;
	}

	public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector)
	{
		this.ConditionalSourceField = conditionalSourceField;
		this.HideInInspector = hideInInspector;
		this.Inverse = false;
	}
	
	public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector, bool inverse)
	{
		this.ConditionalSourceField = conditionalSourceField;
		this.HideInInspector = hideInInspector;
		this.Inverse = inverse;
	}

	/// <summary>
	/// Leaves ConditionalSourceField empty. With its default argument this also serves as the
	/// parameterless constructor.
	/// </summary>
	public ConditionalHideAttribute(bool hideInInspector = false)
	{
		this.ConditionalSourceField = "";
		this.HideInInspector = hideInInspector;
		this.Inverse = false;
	}
}

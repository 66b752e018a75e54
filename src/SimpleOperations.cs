/// <summary>
/// Chooses one of four arithmetic operations to apply to a target value.
/// </summary>
public enum SimpleOperations
{
	/// <summary>Add to target</summary>
	Add,
	/// <summary>Subtract from target</summary>
	Subtract,
	/// <summary>Divide target</summary>
	Divide,
	/// <summary>Multiply target</summary>
	Multiple
}

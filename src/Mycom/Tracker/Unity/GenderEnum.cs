/*
 * Gender values stored as a short; Unspecified is -1, apart from None at zero.
 */
namespace Mycom.Tracker.Unity
{
	public enum GenderEnum : short
	{
		Unspecified = -1,
		None = 0,
		Male = 1,
		Female = 2
	}
}

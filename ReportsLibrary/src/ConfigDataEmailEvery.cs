/*
 * Names four repeat periods, from a day up to a year.
 */
namespace ReportsLibrary
{
	public enum ConfigDataEmailEvery
	{
		/// <summary>
		/// As the first member, Day is 0 and the enum's default value.
		/// </summary>
		Day,

		Week,

		Month,

		Year
	}
}

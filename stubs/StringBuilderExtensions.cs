// Stand-in for the garbage-free StringBuilder extensions that the game's score texts use.
using System.Globalization;
using System.Text;

public static class StringBuilderExtensions
{
	/// <summary>
	/// Appends the whole number; the fraction is dropped.
	/// </summary>
	public static StringBuilder Concat(this StringBuilder builder, float value)
	{
		return builder.Append((int) value);
	}

	public static StringBuilder ConcatFormat<A, B, C>(this StringBuilder builder, string format, A arg1, B arg2, C arg3)
	{
		return builder.AppendFormat(CultureInfo.InvariantCulture, format, arg1, arg2, arg3);
	}
}

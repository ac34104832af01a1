/*
 * Parsing helpers that return 0 when the text is not a valid number of the type, so null, "abc" or
 * an out-of-range value all give 0.
 */
namespace libx
{
	public static class StringExtension
	{
		public static int IntValue(this string s)
		{
			if (int.TryParse(s, out var v))
			{
				return v;
			}

			return 0;
		}
		
		public static uint UIntValue(this string s)
		{
			if (uint.TryParse(s, out var v))
			{
				return v;
			}

			return 0;
		}
		
		public static long Int64Value(this string s)
		{
			if (long.TryParse(s, out var v))
			{
				return v;
			}

			return 0;
		}
	}
}

using System;

namespace LorsaRix.Common
{
	internal static class ConvertUtil
	{
		/// <summary>
		/// null and DBNull give DateTime.MinValue; anything else goes through Convert.ToDateTime.
		/// </summary>
		public static DateTime cDate(object value)
		{
			if (value == null || value is DBNull)
			{
				return DateTime.MinValue;
			}
			return Convert.ToDateTime(value);
		}

		/// <summary>
		/// null and DBNull give 0; anything else goes through Convert.ToInt32.
		/// </summary>
		public static int cInt(object value)
		{
			if (value == null || value is DBNull)
			{
				return 0;
			}
			return Convert.ToInt32(value);
		}
	}
}

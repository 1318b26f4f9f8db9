/*
 * Describes a numeric range [min, max) that a float can be compared against with == and !=, plus a
 * label used when it is printed.
 */
using System.Globalization;

namespace Analytics
{
	public class AnalyticsPeriodData
	{
		private readonly string _periodName;
		private readonly float _min;
		private readonly float _max;
		
		public AnalyticsPeriodData(float min, float max, string periodName = "")
		{
			_min = min;
			_max = max;
			_periodName = periodName;
		}

		public static bool operator ==(AnalyticsPeriodData obj1, float obj2)
		{
			if ((object)obj1 == null) return false;
			// Lower bound inclusive, upper exclusive: for (0, 5), 0 matches and 5 does not; a null
			// period never matches.
			return (obj2 >= obj1._min && obj2 < obj1._max);
		}
		
		public static bool operator !=(AnalyticsPeriodData obj1, float obj2)
		{
			return !(obj1 == obj2);
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(_periodName) ? $"{_min.ToString(CultureInfo.InvariantCulture)}-{_max.ToString(CultureInfo.InvariantCulture)}" : _periodName;
		}
	}
}

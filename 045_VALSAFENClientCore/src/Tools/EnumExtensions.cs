/*
 * Builds display text for enum values from their Description attributes, splitting [Flags] values
 * into the declared members they are made of and joining those descriptions with ", ".
 */
using System.ComponentModel;
using System.Linq;

namespace VALSAFEN.Client.Core.Tools
{
	public static class EnumExtensions
	{
		public static string GetEnumDescription(this System.Enum value)
		{
			var type = value.GetType();

			var isBitmask = type.GetCustomAttributes(typeof(System.FlagsAttribute), true).Any();
			if (isBitmask)
			{
				var containedValues = value.GetContainedFlags();
				var descriptions = containedValues.Select(GetDescriptionForSingeEnumValue);
				return string.Join(", ", descriptions.ToArray());
			}

			return GetDescriptionForSingeEnumValue(value);
		}

		public static System.Collections.Generic.IEnumerable<System.Enum> GetContainedFlags(
		  this System.Enum value)
		{
			return value.GetContainedFlags(System.Enum.GetValues(value.GetType())
			  .Cast<System.Enum>().ToArray());
		}

		private static string GetDescriptionForSingeEnumValue(System.Enum value)
		{
			// A combined or undeclared value has no matching field, so its ToString text is
			// returned as is.
			var field = value.GetType().GetField(value.ToString());
			if (field == null)
			{
				return value.ToString();
			}
			var descriptionAttributes = (DescriptionAttribute[])
			  field.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (descriptionAttributes.Length == 0)
			{
				return value.ToString();
			}
			return descriptionAttributes[0].Description;
		}

		private static System.Collections.Generic.IEnumerable<System.Enum> GetContainedFlags(
		  this System.Enum value, System.Enum[] values)
		{
			var valueInteger = System.Convert.ToUInt64(value);
			var list = new System.Collections.Generic.List<System.Enum>();
			// Enum.GetValues sorts by unsigned magnitude, so this greedy pass tries the largest
			// members first; for A=1, B=2, C=3 and a value of 3, it picks only C.
			for (var i = values.Length - 1; i >= 0; i--)
			{
				var mask = System.Convert.ToUInt64(values[i]);
				if (i == 0 && mask == 0L)
				{
					break;
				}
				if ((valueInteger & mask) == mask)
				{
					list.Add(values[i]);
					valueInteger -= mask;
				}
			}
			// Bits not covered by any declared member make the whole result empty.
			if (valueInteger != 0L)
			{
				return System.Linq.Enumerable.Empty<System.Enum>();
			}
			if (System.Convert.ToUInt64(value) != 0L)
			{
				return list.Reverse<System.Enum>();
			}
			// A zero value yields the zero member when one is declared first, and nothing
			// otherwise.
			if (valueInteger == System.Convert.ToUInt64(value)
				&& values.Length > 0 && System.Convert.ToUInt64(values[0]) == 0L)
			{
				return System.Linq.Enumerable.Take(values, 1);
			}
			return System.Linq.Enumerable.Empty<System.Enum>();
		}
	}
}

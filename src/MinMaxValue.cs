using System;
using UnityEngine;

namespace Elvinor.FrogeSurvivors
{
	/// <summary>
	/// A generic class for storing a minimum and maximum value.
	/// </summary>
	public class MinMaxValue<T> where T : IComparable<T>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MinMaxValue"/> class with
		/// min and max as 'default' values.
		/// </summary>
		public MinMaxValue()
		{
			// For number types both bounds become zero, so every value clamps to zero until the
			// bounds are set.
			Min = default(T);
			Max = default(T);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MinMaxValue"/> class with
		/// the provided 'a_min' and 'a_max'
		/// </summary>
		public MinMaxValue(T a_min, T a_max)
		{
			Min = a_min;
			Max = a_max;
		}

		/// <summary>
		/// The minimum value.
		/// </summary>
		public T Min { get; protected set; }

		/// <summary>
		/// The maximum value. 
		/// </summary>
		public T Max { get; protected set; }

		/// <summary>
		/// Gets the clamped value, ensured to be within
		/// the min and max values. 
		/// </summary>
		public T GetClampedValue(T a_value)
		{
			// Max is checked first, so when Min is above Max every value above Max returns Max.
			if (a_value.CompareTo(Max) > 0)
				return Max;

			if (a_value.CompareTo(Min) < 0)
				return Min;

			return a_value;
		}
	}
    
	/// <summary>
	/// Float version for the common case; the base constructor runs first and the bounds are then
	/// set here.
	/// </summary>
	public class MinMaxValue : MinMaxValue<float>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MinMaxValue"/> class with
		/// the provided 'a_min' and 'a_max'
		/// </summary>
		public MinMaxValue(float a_min, float a_max)
		{
			Min = a_min;
			Max = a_max;
		}
	}
}

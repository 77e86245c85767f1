/*
 * A stat's number: an int or a float, tagged with its type (Undefined until a value or type is given,
 * reading as 0). Saved as the raw number through SaveManager.
 */
using Alrenix.Framework.Saving;
using System;
using UnityEngine;

namespace Alrenix.Framework.Stats
{
	[Serializable]
	public struct StatValue
	{
		public enum StatValueType
		{
			Undefined,
			Int,
			Float
		}

		public StatValueType type;
		[SerializeField]
		int intValue;
		[SerializeField]
		float floatValue;

		/// <summary>
		/// Takes an event argument: a float or double gives a Float, another number an Int, anything else Undefined.
		/// </summary>
		public StatValue(object value) : this()
		{
			if (value is float || value is double)
				SetValue(Convert.ToSingle(value));
			else if (value is IConvertible && !(value is string))
				SetValue(Convert.ToInt32(value));
		}

		object Raw
		{
			get { return type == StatValueType.Float ? (object)floatValue : GetValue<int>(); }
		}

		public T GetValue<T>()
		{
			object v = 0;
			if (type == StatValueType.Int)
				v = intValue;
			else if (type == StatValueType.Float)
				v = typeof(T) == typeof(int) ? (object)(int)floatValue : floatValue;
			return (T)Convert.ChangeType(v, typeof(T));
		}

		public void SetValue(int value)
		{
			type = StatValueType.Int;
			intValue = value;
		}

		public void SetValue(float value)
		{
			type = StatValueType.Float;
			floatValue = value;
		}

		/// <summary>
		/// Changes the type, keeping the number.
		/// </summary>
		public void SetType(StatValueType newType)
		{
			int i = GetValue<int>();
			float f = GetValue<float>();
			type = newType;
			intValue = i;
			floatValue = f;
		}

		public void ResetValue()
		{
			intValue = 0;
			floatValue = 0f;
		}

		public string ToString(string format)
		{
			return type == StatValueType.Float ? floatValue.ToString(format) : GetValue<int>().ToString(format);
		}

		public static implicit operator StatValue(int value)
		{
			StatValue statValue = new StatValue();
			statValue.SetValue(value);
			return statValue;
		}

		public static implicit operator StatValue(float value)
		{
			StatValue statValue = new StatValue();
			statValue.SetValue(value);
			return statValue;
		}

		/// <summary>
		/// The sum has the left operand's type (the right one's if the left is Undefined).
		/// </summary>
		public static StatValue operator +(StatValue a, StatValue b)
		{
			if (a.type == StatValueType.Float)
				return a.floatValue + b.GetValue<float>();
			if (a.type == StatValueType.Int)
				return a.intValue + b.GetValue<int>();
			return b;
		}

		public static bool operator >(StatValue a, StatValue b)
		{
			return Convert.ToDouble(a.Raw) > Convert.ToDouble(b.Raw);
		}

		public static bool operator <(StatValue a, StatValue b)
		{
			return Convert.ToDouble(a.Raw) < Convert.ToDouble(b.Raw);
		}

		public static void Save(StatValue value, string identifier)
		{
			SaveManager.Save<object>(value.Raw, identifier);
		}

		public static void SaveArray<T>(StatValue[] values, string identifier)
		{
			SaveManager.SaveArray<T>(Array.ConvertAll(values, v => (T)v.Raw), identifier);
		}

		/// <summary>
		/// Never null: an Undefined value when nothing is saved under the key.
		/// </summary>
		public static StatValue Load<T>(string identifier)
		{
			return SaveManager.Exists(identifier) ? new StatValue(SaveManager.Load<T>(identifier)) : new StatValue();
		}

		public static StatValue[] LoadArray<T>(string identifier)
		{
			T[] saved = SaveManager.LoadArray<T>(identifier);
			return saved == null ? null : Array.ConvertAll(saved, v => new StatValue(v));
		}
	}

	/// <summary>
	/// The Int tag of StatValue.StatValueType under the name the progress screen uses.
	/// </summary>
	public static class StatValueEnum
	{
		public const StatValue.StatValueType INT = StatValue.StatValueType.Int;
	}
}

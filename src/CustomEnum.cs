/*
 * Wraps one value of T in a serializable reference type that compares, hashes and converts by that
 * value. Explicit casts go both ways, and casting a null wrapper to T gives default(T). == and
 * Equals compare the wrapped values with object.Equals, so two separate wrappers holding equal
 * values are equal. Each IConvertible method forwards to Value when it implements IConvertible, as
 * enums and numbers do. Otherwise it returns zero, false, default or null.
 */
using System;
using Sirenix.OdinInspector;

[Serializable]
[HideReferenceObjectPicker]
public class CustomEnum<T> : IConvertible
{
	public T Value;

	public CustomEnum()
	{}

	public CustomEnum(T _value)
	{
		Value = _value;
	}

	public static explicit operator T (CustomEnum<T> _value)
	{
		return _value != null ? _value.Value : default(T);
	}

	public static explicit operator CustomEnum<T>(T _value)
	{
		return new CustomEnum<T>(_value);
	}

	/// <summary>
	/// The same instance, or two nulls, gives true, and exactly one null gives false. Otherwise the
	/// values decide, so two wrappers of 3 are equal.
	/// </summary>
	public static bool operator == (CustomEnum<T> _l, CustomEnum<T> _r)
	{
		if ((object)_l == (object)_r)
		{
			return true;
		}

		if ((object)_l == null || (object)_r == null)
		{
			return false;
		}

		return object.Equals(_l.Value, _r.Value);
	}

	public static bool operator != (CustomEnum<T> _l, CustomEnum<T> _r)
	{
		return !(_l == _r);
	}

	/// <summary>
	/// Gives the text null for a null Value, whereas ToString(IFormatProvider) returns a null
	/// reference instead.
	/// </summary>
	public override string ToString ()
	{
		return Value != null ? Value.ToString() : "null";
	}

	/// <summary>
	/// Anything that is not a CustomEnum&lt;T&gt; falls back to reference equality, so a wrapper
	/// never equals a bare T, even one with the same value.
	/// </summary>
	public override bool Equals (object obj)
	{
		if (obj is CustomEnum<T>)
		{
			return this == (CustomEnum<T>)obj;
		}

		return base.Equals(obj);
	}

	public override int GetHashCode ()
	{
		// From the value, as Equals and == compare the values.
		return Value != null ? Value.GetHashCode() : 0;
	}

	public TypeCode GetTypeCode ()
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.GetTypeCode();
		}

		// This is the default value of TypeCode
		return TypeCode.Empty;
	}

	public bool ToBoolean (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToBoolean(provider);
		}

		return false;
	}

	public byte ToByte (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToByte(provider);
		}

		return 0;
	}

	public char ToChar (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToChar(provider);
		}

		return default(char);
	}

	public DateTime ToDateTime (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToDateTime(provider);
		}

		return default(DateTime);
	}

	public decimal ToDecimal (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToDecimal(provider);
		}

		return new decimal(0);
	}

	public double ToDouble (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToDouble(provider);
		}

		return 0;
	}

	public short ToInt16 (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToInt16(provider);
		}

		return 0;
	}

	public int ToInt32 (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			// For an enum T this yields the member's underlying number, so a member declared as 2
			// gives 2.
			return converter.ToInt32(provider);
		}

		return 0;
	}

	public long ToInt64 (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToInt64(provider);
		}

		return 0;
	}

	public sbyte ToSByte (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToSByte(provider);
		}

		return 0;
	}

	public float ToSingle (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToSingle(provider);
		}

		return 0;
	}

	public string ToString (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToString(provider);
		}

		return null;
	}

	/// <summary>
	/// Returns null whenever Value is not IConvertible, whatever conversionType asks for.
	/// </summary>
	public object ToType (Type conversionType, IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToType(conversionType, provider);
		}

		return null;
	}

	public ushort ToUInt16 (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToUInt16(provider);
		}

		return 0;
	}

	public uint ToUInt32 (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToUInt32(provider);
		}

		return 0;
	}

	public ulong ToUInt64 (IFormatProvider provider)
	{
		IConvertible converter = Value as IConvertible;

		if (converter != null) {
			return converter.ToUInt64(provider);
		}

		return 0;
	}
}

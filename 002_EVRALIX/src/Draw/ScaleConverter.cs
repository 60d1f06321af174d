/*
 * Converts Scale values to and from text, and to an InstanceDescriptor. The text form is two
 * floats joined by the culture's list separator, such as "1.5, 2". The InstanceDescriptor is built
 * from the (float, float) constructor. It also exposes the XScale and YScale properties as
 * editable sub-properties. When either one is edited, CreateInstance builds a new Scale from the
 * dictionary of edited values.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Globalization;
using System.Reflection;
using SkiaSharp;

namespace EVRALIX.Draw
{
	public class ScaleConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// String input is accepted on top of whatever the base converter allows.
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// InstanceDescriptor is the one destination added here; other destinations, string
			// among them, are left to the base converter.
			return (destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType));
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
            {
				string text = ((string)value).Trim();
				// Blank or whitespace-only text gives null instead of a Scale.
				if (text.Length == 0)
					return null;
				if (culture == null)
					culture = CultureInfo.CurrentCulture;
				// Only the first character of the list separator is used for splitting. With a
				// comma, "1.5, 2" splits into "1.5" and " 2".
				char ch = culture.TextInfo.ListSeparator[0];
				string[] components = text.Split(new char[] { ch });
				float[] values = new float[components.Length];
				TypeConverter converter = TypeDescriptor.GetConverter(typeof(float));
				for (int i=0; i<values.Length; i++)
					values[i] = (float)(converter.ConvertFromString(context, culture, components[i]) ?? 0f);
				// Exactly two parts are needed, so "1,2,3" parses three floats and then throws
				// here.
				if (values.Length != 2)
					throw new ArgumentException("Text Parse Failed Format: XScale,YScale");
				else
					return new Scale(values[0], values[1]);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			ArgumentNullException.ThrowIfNull(destinationType, "destinationType");
			if (destinationType == typeof(string) && value is Scale)
			{	
				Scale scale = (Scale)value;

				if (culture == null)
					culture = CultureInfo.CurrentCulture;
				// A space follows the separator. Scale(1.5, 2) becomes "1.5, 2", and ConvertFrom
				// splits that text back on the separator character.
				string sep = culture.TextInfo.ListSeparator + " ";
				TypeConverter floatPtConverter = TypeDescriptor.GetConverter(typeof(float));
				string[] strings = new string[2]; int num = 0;
				strings[num++] = floatPtConverter.ConvertToString(context, culture, scale.XScale) ?? string.Empty;
				strings[num++] = floatPtConverter.ConvertToString(context, culture, scale.YScale) ?? string.Empty;
				return string.Join(sep, strings);
			}
			if (destinationType == typeof(InstanceDescriptor) && value is Scale)
			{
				Scale scale = (Scale)value;
				// If the (float, float) constructor is not found, control falls through to the
				// base converter.
				ConstructorInfo ctor = typeof(Scale).GetConstructor(new Type[] { typeof(float), typeof(float) });
				if (ctor != null)
					return new InstanceDescriptor(ctor, new object[] { scale.XScale, scale.YScale });
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Entries missing from the dictionary default to 0. Present entries must be boxed
			// floats for the cast to succeed.
			return new Scale((float)(propertyValues["XScale"] ?? 0f), (float)(propertyValues["YScale"] ?? 0f));
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// The sort puts XScale before YScale in the property list.
			return TypeDescriptor.GetProperties(typeof(Scale), attributes).Sort(new string[] {"XScale", "YScale"});
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}	
}

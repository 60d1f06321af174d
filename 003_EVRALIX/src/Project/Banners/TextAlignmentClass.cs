/*
 * Converts TextAlignment values to and from their XML names. ParseString matches four names
 * case-sensitively and returns Left for anything else, including null. ToXmlString writes "Left"
 * for Left and for any value without its own case.
 */
namespace EVRALIX.Project.Banners
{
	public static class TextAlignmentClass
	{
		#region Public Methods
		public static TextAlignment ParseString(string val)
		{
			if (val == "Left")
			{
				return TextAlignment.Left;
			}
			if  (val == "Right")
			{
				return TextAlignment.Right;
			}
			if (val == "Center")
			{
				return TextAlignment.Center;
			}
			if (val == "Justify")
			{
				return TextAlignment.Justify;
			}
			return TextAlignment.Left;
		}
		public static string ToXmlString(this TextAlignment val)
		{
			switch (val)
			{
				case TextAlignment.Right:
					return "Right";
				case TextAlignment.Center:
					return "Center";
				case TextAlignment.Justify:
					return "Justify";
				default:
					return "Left";
			}
		}
		#endregion
	}
}

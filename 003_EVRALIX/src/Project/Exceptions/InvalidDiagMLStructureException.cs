using System;

namespace EVRALIX.Project.Exceptions
{
	/// <summary>Class that represents an invalid DiagML structure</summary>
	public class InvalidDiagMLStructureException : Exception
	{
		/// <summary>
		/// The message is the fixed prefix followed by Location, so Location should name the
		/// failing place readably.
		/// </summary>
		public InvalidDiagMLStructureException(string Location)
			: base("Invalid DiagML Structure in " + Location) { }
	}
}

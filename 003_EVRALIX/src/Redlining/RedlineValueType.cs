/*
 * Numbers the kinds of entities and the kinds of values that a redline can target.
 */
namespace EVRALIX.Redlining
{
	/// <summary>
	/// Byte-backed, with values running 0x00 to 0x0f without gaps.
	/// </summary>
	public enum RedlineEntityType : byte
	{
		Unknown = 0x00, Design = 0x01, Item = 0x02, ItemObject = 0x03, IoObject = 0x04, Annotation = 0x05, Function = 0x06, FailureMode = 0x07, Test = 0x08, TestGroup = 0x09,
		FaultTemplate = 0x0a, Net = 0x0b, Port = 0x0c, Symbol = 0x0d, AttributeValue = 0x0e, AttributeDefinition = 0x0f
	}

	/// <summary>
	/// No base type is given, so this enum is backed by int and can hold values above 255. In
	/// decimal the groups start at round hundreds: 0x64 = 100 for design, 0xc8 = 200 for objects,
	/// 0x12c = 300 for functions, 0x190 = 400 for failure modes, 0x1f4 = 500 for tests, 0x258 = 600
	/// for test groups and 0x2bc = 700 for maintenance procedures.
	/// </summary>
	public enum RedlineValueType
	{
		Unspecified = 0x00,
		DiagnosticDesignComment = 0x64,
		DiagnosticDesignTitle = 0x65,
		DiagnosticDesignRevision = 0x66,
		DiagnosticDesignStatus = 0x67,
		DiagnosticDesignContact = 0x68,
		DiagnosticDesignDescription = 0x69,

		ObjectComment = 0xc8,
		ObjectName = 0xc9,
		ObjectReference = 0xca,
		ObjectDescription = 0xcb,
		ObjectFailureRate = 0xcc,
		ObjectAttributeValue = 0xcd,
		/// <summary>
		/// Within the object group, ports start at 0xd2 = 210, position at 0xdc = 220, symbols at
		/// 0xe6 = 230 and text layout at 0xf0 = 240.
		/// </summary>
		ObjectPortName = 0xd2,
		ObjectPortType = 0xd3,
		ObjectPosition = 0xdc,
		ObjectSymbolName = 0xe6,
		ObjectSize = 0xe7,
		ObjectColor = 0xe8,
		ObjectSymbolDefaultViewName = 0xe9,
		ObjectTextJustification = 0xf0,
		ObjectTextVAlignment = 0xf1,
		ObjectTextRotation = 0xf2,
		ObjectTextPosition = 0xf3,
		/// <summary>
		/// 0xd8 is 216, so although this member is listed last, its value falls between the port
		/// values and ObjectPosition.
		/// </summary>
		ObjectReplaceSymbol = 0xd8,

		FunctionComment = 0x012c,
		FunctionName = 0x012d,
		FunctionAttribute = 0x012e,
		FunctionAddDependency = 0x012f,
		FunctionRemoveDependency = 0x0130,
		FailureModeComment = 0x0190,
		FailureModeName = 0x0191,
		FailureModeRate = 0x0192,
		FailureModeAttribute = 0x0193,
		FailureModeAddAffectedFunction = 0x0194,
		FailureModeRemoveAffectedFunction = 0x0195,
		TestComment = 0x01f4,
		TestName = 0x01f5,
		TestDescription = 0x01f6,
		TestAttributeValue = 0x01f7,
		TestGroupComment = 0x0258,
		TestGroupName = 0x0259,
		TestGroupDescription = 0x025a,
		TestGroupAttributeValue = 0x025b,
		MaintenanceProcedureComment = 0x02bc,
		MaintenanceProcedureName = 0x02bd,
		MaintenanceProcedureDescription = 0x02be,
		MaintenanceProcedureAttribute = 0x02bf
	}
}

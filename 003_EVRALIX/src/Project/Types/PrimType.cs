using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// The PrimTypes are defined by ATML as enumerations.
    /// </summary>
    public enum PrimType : byte
    {
        /// <summary>
        /// The StringValue texts are the ATML primitive type names and must match exactly when
        /// reading or writing, including "elaspedTime".
        /// </summary>
        [StringValue("URI")]
        URI = 0,

        [StringValue("base64Binary")]
        Base64Binary = 1,

        [StringValue("elaspedTime")]
        ElaspedTime = 2,

        [StringValue("dateTime")]
        DateTime = 3,

        [StringValue("file")]
        File = 4,

        /// <summary>
        /// The byte is a signed 8-bit integer values from -128 to 127.
        /// </summary>
        /// <remarks>
        /// The C# equilvalent of an SByte type.
        /// </remarks>
        [StringValue("byte")]
        SignedByte = 5,

        /// <summary>
        /// The unsignedByte is an unsigend 8-bit integer values from 0 to 255.
        /// </summary>
        /// <remarks>
        /// The C# equilvalent of Byte type.
        /// </remarks>
        [StringValue("unsignedByte")]
        UnsignedByte = 6,

        /// <summary>
        /// The short is a signed 16-bit integer value values from -32,768 to 32,767.
        /// </summary>
        /// <remarks>
        /// The C# equilvalend of an Int16.
        /// </remarks>
        [StringValue("short")]
        SignedShort = 7,
        
        /// <summary>
        /// The unsigned 16-bit integer values from 0 to 65,535.
        /// </summary>
        /// <remarks>
        /// The C# equilvalent of an Uint16.
        /// </remarks>
        [StringValue("unsignedShort")]
        UnsignedShort = 8,

        /// <summary>
        /// The int is a signed 32-bit integer value values from -2,147,483,648 to 2,147,483,647.
        /// </summary>
        /// <remarks>
        /// The C# equilvalend of an SInt32.
        /// </remarks>
        [StringValue("int")]
        SignedInt = 9,

        /// <summary>
        /// The unsignedInt is a unsigned 32-bit integer value values from 0 to 4,294,967,295.
        /// </summary>
        /// <remarks>
        /// The C# equilvalend of an UInt32.
        /// </remarks>
        [StringValue("unsignedInt")]
        UnsignedInt = 10,

        /// <summary>
        /// The long is a signed 64-bit integer value values from -9,223,372,036,854,775,808 to 9,223,372,036,854,775,807.
        /// </summary>
        /// <remarks>
        /// The C# equilvalend of an SInt64.
        /// </remarks>
        [StringValue("long")]
        SignedLong = 11,

        /// <summary>
        /// The unsignedLong is a unsigned 64-bit integer value values from 0 to 18,446,744,073,709,551,615.
        /// </summary>
        /// <remarks>
        /// The C# equilvalend of an ULong.
        /// </remarks>
        [StringValue("unsignedLong")]
        UnsignedLong = 12,

        /// <summary>
        /// The float is a single-precision 32-bit IEEE 754 floating-point value values.
        /// </summary>
        /// <remarks>
        /// The C# equilvalend of an float.
        /// </remarks>
        [StringValue("float")]
        Float = 13,

        /// <summary>
        /// The double is a double-precision 64-bit IEEE 754 floating-point value values.
        /// This is the most common data type used for EVRALIX tests.
        /// </summary>
        /// <remarks>
        /// The C# equilvalend of an double.
        /// </remarks>
        [StringValue("double")]
        Double = 14,

        /// <summary>
        /// The string is an ISO10646 conformant 16-bit Unicode string.
        /// </summary>
        [StringValue("string")]
        String = 15,

        /// <summary>
        /// The two composite types that hold other values, not a single primitive.
        /// </summary>
        [StringValue("array")]
        Array = 16,

        [StringValue("group")]
        Group = 17,
    }
}

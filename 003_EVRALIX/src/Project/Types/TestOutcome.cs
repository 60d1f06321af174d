/*
 * Outcome subtype for tests that carries a pass/fail flag and a lazily built expression used to
 * evaluate reported values. It has two binary forms. The full form defers to Outcome and derives
 * IsPass from the stored value text. The embedded form writes only the flag, Name and Description.
 * A ProcedureOutcome can be copied into one when importing legacy data.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.Project.Types
    {
    [Serializable]
    public class TestOutcome : Outcome, IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
        {
        #region Fields

        private static readonly Int16 FILEVER = 100;
        private static readonly Int16 EmbeddedFILEVER = 100;

        private ExpressionValue _expression = null;

        #endregion Fields

        #region Properties

        public bool IsPass { get; set; }

        public ExpressionValue Expression
            {
            get
                {
                // The expression is built once from Name and Description and then cached; the copy
                // constructor clears the cache so it is rebuilt from the copied text.
                if (_expression == null)
                    _expression = ExpressionValue.CreateExpression(Name, Description);
                return _expression;
                }
            }

        #endregion Properties

        #region Constructors

        public TestOutcome():base()
            {
            }

        /// <summary>
        /// This takes a ProcedureOutcome and uses the values to convert it to a TestOutcome.
        /// This is used for legacy import of data.
        /// </summary>
        /// <param name="procedureOutcome"></param>
        public TestOutcome(ProcedureOutcome procedureOutcome) : base()
            {
            Description = procedureOutcome.Description;
            ID = procedureOutcome.ID;
            Interpretation_ID = procedureOutcome.Interpretation_ID;
            Name = procedureOutcome.Name;
            Value = procedureOutcome.Value;
            _expression = null;
            }

        #endregion Constructors

        public override void Initialize()
            {
            base.Initialize();
            }

        #region Methods

        public override void Read(ProjectReader reader)
            {
            base.Read(reader);
            reader.ReadInt16();
            // IsPass is not stored in this form. It is true only when the value text lower-cases
            // to "pass", so "PASS" and "Pass" both count, and it is false when Value is null.
            IsPass = Value?.ToString()?.ToLower().Equals("pass") ?? false;
            }

        public override Int32 Write(ProjectWriter writer)
            {
            Int32 length = base.Write(writer);

            writer.Write(FILEVER);

            return 2 + length;
            }

        public void ReadEmbeddedFormat(ProjectReader reader)
            {
            reader.ReadInt16();
            // Only a byte of exactly 1 counts as pass; any other byte reads as fail.
            IsPass = (reader.ReadByte() == 1 ? true : false);
            PrimitiveValue val = new PrimitiveValue(PrimType.String);
            // Only the first string is read into Value. Write stores Name and then Description, so
            // the Description string is read after it.
            val.Values[0].Value = reader.ReadString();
            Value = val;
            Description = reader.ReadString();
            }

        public Int32 WriteEmbeddedFormat(ProjectWriter writer)
            {
            writer.Write(EmbeddedFILEVER);
            if (IsPass)
                writer.Write((byte)1);
            else
                writer.Write((byte)0);

            Int32 length = writer.WriteString(Name);
            length += writer.WriteString(Description);

            // There are three fixed bytes, two for the version word and one for the pass flag,
            // plus the byte counts returned for the two strings.
            return 3 + length;
            }

        public override string ToString()
            {
            return Value?.ToString();
            }

        public override bool Import(MlReader reader, string NodeName)
            {
            return base.Import(reader, NodeName);
            }

        public bool Evaluate(List<string> values, out bool isUnknown)
            {
            // With no expression the result is false and isUnknown is set true, so callers can
            // tell "no answer" apart from a failed evaluation.
            if (Expression == null)
                {
                isUnknown = true;
                return false;
                }
            return Expression.Evaluate(values, out isUnknown);
            }

        #endregion Methods
        }
    }

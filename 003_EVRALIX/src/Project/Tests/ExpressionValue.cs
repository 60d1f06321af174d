using System.Text;

/*
 * ExpressionValue.cs 
 * 
 * Description:
 *      This class performs the individual evaluations for a single
 *      expression.  This includes operators such as < or >, or =, and 
 *      then compares an input value (through evaluation).  Can handle
 *      simple expressions or expressions with ranges.
 * 
 ***********************************************************************/
namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// This class stores a value expression (< 10, = 10).  This class also
    /// has the method to evaluate the expression against input values.
    /// </summary>
    public class ExpressionValue : IExpression
    {
        /// <summary>
        /// Get/Set expression operator.
        /// </summary>
        public ExpressionOperator Operator { get; set; }

        /// <summary>
        /// Holds the value field name; for EVALUATE it holds the text after the keyword or a comma
        /// list built from sub-expression fields.
        /// </summary>
        public string Field { get; set; }
        /// <summary>
        /// Get/Set first value of a range.
        /// </summary>
        public double DLimit1 { get; set; }
        /// <summary>
        /// Get/Set second value of a range.
        /// </summary>
        public double DLimit2 { get; set; }
        /// <summary>
        /// Get/Set first value of system a range.
        /// </summary>
        public string SLimit1 { get; set; }
        /// <summary>
        /// Get/Set second value of a range.
        /// </summary>
        public string SLimit2 { get; set; }
        /// <summary>
        /// Number of digits to be significant for rounding
        /// </summary>
        public int SigDigits { get; set; }
        /// <summary>
        /// Unit of measure for the measurement
        /// </summary>
        public string Units { get; set; }

        /// <summary>
        /// For Reporting: actually entered value
        /// </summary>
        public string EnteredValue { get; private set; }

        /// <summary>
        /// Sub expressions of an EVALUATE expression
        /// </summary>
        public List<ExpressionValue> ArrayValues { get; private set; } = new List<ExpressionValue>();

        /// <summary>
        /// Constructor with self defining parameters.
        /// </summary>
        /// <param name="operator">The expression operator</param>
        /// <param name="field">The field to be used to hold values in in Rule</param>
        /// <param name="dLimit1">first numeric limit</param>
        /// <param name="dLimit2">second numeric limit</param>
        /// <param name="sLimit1">first system limit</param>
        /// <param name="sLimit2">second system limit</param>
        /// <param name="sigDigits">significant digits</param>
        /// <param name="units">units of measure</param>
        private ExpressionValue(ExpressionOperator @operator, string 
            @field, double dLimit1, double dLimit2, string sLimit1, string sLimit2,
            int sigDigits, string? units)
        {
            Operator = @operator;
            Field = @field;
            DLimit1 = dLimit1;
            DLimit2 = dLimit2;
            SLimit1 = sLimit1;
            SLimit2 = sLimit2;
            SigDigits = sigDigits;
            Units = units;
            EnteredValue = string.Empty;
        }

        /// <summary>
        /// Create Expression with argument expression evaluator
        /// </summary>
        /// <param name="expression">expression string</param>
        /// <param name="expressionList">line separated sub expressions</param>
        public static ExpressionValue? CreateExpression(string? expression, string? expressionList)
        {
            // Blank input yields no expression, and callers treat null as no expression.
            if (string.IsNullOrWhiteSpace(expression))
                return null;
            if (expression.StartsWith("EVALUATE", StringComparison.CurrentCultureIgnoreCase))
            {
                // Nine characters is the length of "EVALUATE " with its trailing space; only text
                // past that is kept as the field.
                if (expression.Length > 9)
                {
                    ExpressionValue evalValue = new(ExpressionOperator.EVALUATE,
                        expression.Substring(9), 0, 0, string.Empty, string.Empty, 0, string.Empty);
                    // A null expressionList throws here. Empty lines from CR LF pairs are dropped
                    // before parsing.
                    string[] expList = expressionList.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string exp in expList)
                    {
                        // An empty list is passed so each line is parsed as a simple expression;
                        // nested EVALUATE lines would recurse.
                        ExpressionValue? value = CreateExpression(exp, string.Empty);
                        if (value != null)
                            evalValue.ArrayValues.Add(value);
                    }
                    return evalValue;
                }
                else
                {
                    ExpressionValue evalValue = new(ExpressionOperator.EVALUATE, string.Empty, 0, 0, string.Empty, string.Empty, 0, string.Empty);
                    // Without RemoveEmptyEntries, CR LF leaves empty strings, which
                    // CreateExpression skips because they are blank.
                    string[] expList = expressionList.Split(new char[] { '\r', '\n' });
                    foreach (string exp in expList)
                    {
                        ExpressionValue? value = CreateExpression(exp, string.Empty);
                        if (value != null)
                            evalValue.ArrayValues.Add(value);
                    }
                    // A bare EVALUATE with no valid sub-expression is treated as no expression at
                    // all.
                    if (evalValue.ArrayValues.Count == 0)
                        return null;
                    // The field becomes "EVALUATE " followed by ",a,b" for fields a and b, so a
                    // comma always follows the space.
                    StringBuilder str = new("EVALUATE ");
                    foreach (ExpressionValue ev in evalValue.ArrayValues)
                        str.Append("," + ev.Field);
                    evalValue.Field = str.ToString();
                    return evalValue;
                }
            }
            else
                return CreateExpression(expression);
        }

        /// <summary>
        /// Creates a new Expression from a string.  String must have fields
        /// delineated with ';'.  If formula expression then \r separated.
        /// </summary>
        /// <param name="expression">string input</param>
        /// <returns>Expression class description</returns>
        private static ExpressionValue? CreateExpression(string? expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
                return null;
            // create a string builder
            StringBuilder field = new StringBuilder(expression.Length);
            // Quotes and spaces are trimmed from every field, so quoted limits such as 'abc' keep
            // only their inner text.
            char[] toTrim = new char[] { '\"', '\'', ' ' };
            // remove leading/trailing qoutes
            int start = 0;
            int end = expression.Length - 1;

            // Fields are read in a fixed order: value field, operator, limit 1, limit 2,
            // significant digits, units. Missing trailing fields come back empty.
            string? valueField = GetNextField(field, expression, ref start, end)?.Trim(toTrim);
            string? operation = GetNextField(field, expression, ref start, end)?.Trim(toTrim);
            string? dLimit1 = GetNextField(field, expression, ref start, end)?.Trim(toTrim);
            string? dLimit2 = GetNextField(field, expression, ref start, end)?.Trim(toTrim);
            string? siglDigits = GetNextField(field, expression, ref start, end)?.Trim(toTrim);
            string? units = GetNextField(field, expression, ref start, end)?.Trim(toTrim);

            // convert string to operator
            ExpressionOperator eoOperator = ExpressionOperator.NotSpecified;
            // An unknown or missing operator discards the whole expression.
            if (!ExpressionOperatorClass.TryParse(operation, ref eoOperator))
                return null;

            // convert numbers
            if (!double.TryParse(dLimit1, out double dl1))
            {
                // Unparsable limits become 0, but the raw text is still kept in SLimit1 and
                // SLimit2 for string comparison.
                dl1 = default;
            }
            if (!double.TryParse(dLimit2, out double dl2))
            {
                dl2 = default;
            }
            if (!int.TryParse(siglDigits, out int sigDigits))
            {
                sigDigits = default;
            }
            // return expression
            return new ExpressionValue(eoOperator, valueField, dl1, dl2,
                dLimit1, dLimit2, sigDigits, units);
        }


        /// <summary>
        /// Parses text field for each expression delimitted by ';'.
        /// </summary>
        /// <param name="buffer">buffer to keep garbage collection down</param>
        /// <param name="expression">value to parse fields from</param>
        /// <param name="start">starting index for buffer</param>
        /// <param name="end">ending index for expression parsing</param>
        /// <returns>field in the expression</returns>
        public static string GetNextField(StringBuilder buffer, 
            string expression, ref int start, int end)
        {
            // clear the buffer
            buffer.Clear();
            // boundary condition if the start is greated than end just return empty string
            if (start > end)
                return string.Empty;
            // Reads one ';'-delimited field starting at start and moves start past the delimiter.
            // With "a;'x;y';3", the second call returns 'x;y' with its quotes.
            int i = start;  // start with index position (i)

            // assume is not a string value
            bool isString = false;
            char qoute = '\'';

            // loop for each character from the start to end
            for (; i <= end; i++)
            {
                char currentChar = expression[i];

                // check to see if were in a string - special rule
                if (isString)
                {
                    // if not the end string character just add the character to buffer
                    // else update the start position and return the string
                    if (currentChar == qoute)
                    {
                        // The closing quote stays in the field, and anything between it and the
                        // next ';' is skipped.
                        buffer.Append(currentChar);
                        // find the index of the ';'
                        for (; i <= end; i++)
                        {
                            // When no ';' follows, i ends at end + 1, so start lands past the end
                            // and later calls return empty.
                            if (expression[i] == ';')
                                break;
                        }
                        // find the starting index
                        start = i + 1;

                        // now return the bufer string
                        return buffer.ToString();
                    }
                    else
                        buffer.Append(currentChar);
                }
                else
                {
                    if (currentChar == ';')
                    {
                        // the field has been found return the string.
                        start = i + 1;
                        // An empty field between two ';' returns an empty string.
                        return buffer.ToString();
                    }
                    else
                    {
                        // check to see if the current character is a qoute, if so we are in a string.
                        if (currentChar == '\'' || currentChar == '\"')
                        {
                            // Text read before an opening quote is discarded; from here on, ';' is
                            // literal until the matching quote.
                            isString = true;
                            qoute = currentChar;    // identify specific commit qoute
                            buffer.Clear();         // clear any buffer
                        }
                        // append character and continue.
                        buffer.Append(currentChar);
                    }
                }
            }
            // final step reached the end of the string set start and return the string.
            start = end + 1;
            // An unterminated quote returns the rest of the input including the opening quote.
            return buffer.ToString();
        }

        /// <summary>
        /// Evaluate the value for a value operated against a range.
        /// </summary>
        /// <param name="values">values to evaluate</param>
        /// <returns>true = pass, false = fail</returns>
        public bool Evaluate(List<string> values, out bool isUnknown)
        {
            // isUnknown starts true, and a missing or blank input counts as a pass with an unknown
            // result.
            isUnknown = true;

            if (Operator == ExpressionOperator.EVALUATE)
            {
                // A count mismatch counts as a pass without evaluation, and isUnknown stays true.
                if (values.Count != ArrayValues.Count)
                    return true;
                for (int i = 0, n = ArrayValues.Count; i < n; i++)
                {
                    // Sub-expressions are checked in order and the first failure ends the check,
                    // reported as known.
                    if (!ArrayValues[i].Evaluate(values[i], out bool bUnknown))
                    {
                        isUnknown = false;
                        return false;
                    }
                    // The combined result is unknown only when every sub-value was blank.
                    if (!bUnknown)
                        isUnknown = false;

                }
                return true;
            }

            // With no values at all the expression counts as a pass with an unknown result.
            if (values.Count <= 0)
                return true;
            return Evaluate(values[0], out isUnknown);
        }
        /// <summary>
        /// Evaluate the value for a value operated against a range.
        /// </summary>
        /// <param name="value">value to evaluate</param>
        /// <returns>true = pass, false = fail</returns>
        private bool Evaluate(string value, out bool isUnknown)
        {
            isUnknown = true;
            if (string.IsNullOrWhiteSpace(value))
                return true;
            isUnknown = false;

            // Kept for reporting, so it holds the last non-blank value tried, even one that fails.
            EnteredValue = value;
            // Non-numeric text compares as 0.0. For example, "abc" passes "LT;5".
            if (!double.TryParse(value, out double val1))
                val1 = 0.0;
            // Input and limits are rounded the same way, so with SigDigits 2, 1.004 equals a limit
            // of 1.0.
            if (SigDigits > 0)
                val1 = Math.Round(val1, SigDigits);
            double v1, v2;
            if (SigDigits > 0)
            {
                v1 = Math.Round(DLimit1, SigDigits);
                v2 = Math.Round(DLimit2, SigDigits);
            }
            else
            {
                v1 = DLimit1;
                v2 = DLimit2;
            }

            switch (Operator)
            {
                case ExpressionOperator.EQ:
                    // Exact double equality; without SigDigits, values differing only by
                    // representation error fail.
                    return val1 == v1;
                case ExpressionOperator.LT:
                    return val1 < v1;
                case ExpressionOperator.GT:
                    return val1 > v1;
                case ExpressionOperator.LE:
                    return val1 <= v1;
                case ExpressionOperator.GE:
                    return val1 >= v1;
                case ExpressionOperator.NE:
                    // Not equal
                    return (val1 != v1);
                case ExpressionOperator.RANGE:
                    // Both ends are inclusive: RANGE 1,5 accepts 1 and 5.
                    return v1 <= val1 && v2 >= val1;
                case ExpressionOperator.NOM_TOL:
                    // Nominal 10 with tolerance 0.5 accepts 9.5 through 10.5.
                    return v1 - v2 <= val1 && v1 + v2 >= val1;
                case ExpressionOperator.NOM_PER:
                    // DLimit2 is a fraction, not a percent. With nominal 10 and 0.1, the band is 9
                    // to 11. A negative nominal uses the same band width as its magnitude.
                    double v3 = Math.Abs(v1 * v2);
                    return (v1 - v3 <= val1 && v1 + v3 >= val1);
                case ExpressionOperator.EXISTS:
                    // Reached only for non-blank input, so EXISTS always passes here.
                    return !string.IsNullOrWhiteSpace(value);
                case ExpressionOperator.EVALUATE:
                    return false;
                case ExpressionOperator.BIN_COMP:
                    // Bitwise comparison: x | x2 = x1 | x2.
                    if (!int.TryParse(value, out int bitv))
                    {
                        bitv = default;
                    }
                    // Convert.ToInt32 rounds to nearest even and throws when a limit is outside
                    // the int range.
                    int limitBits = Convert.ToInt32(DLimit1);
                    int maskBits = Convert.ToInt32(DLimit2);
                    // Bits set in DLimit2 are ignored on both sides. With limit 4 and mask 1, an
                    // input of 5 passes.
                    return (bitv | maskBits) == (limitBits | maskBits);
                case ExpressionOperator.STRING_COMP:
                    // return true if the values are equal.
                    return SLimit1 == value;
                case ExpressionOperator.PASS_FAIL:
                    if (!double.TryParse(value, out double pf))
                    {
                        pf = 0;
                    }
                    // Any positive number passes; zero, negatives and non-numeric text fail.
                    return pf > 0.0;

                default:
                    // Outcome operators such as PASS or FAIL, and NotSpecified, always fail a
                    // value comparison.
                    return false;
            }
        }
    }
}

/*
 * Turns parts of LINQ expressions into OData query text. Method-call writers claim calls through
 * CanHandle and render them. Value writers each format constants of one type. AnyAllMethodWriter
 * builds its text from a delegate the caller passes in, while DefaultMethodWriter runs the call
 * and formats its result through ParameterValueWriter.
 */
using System;
using System.Linq;
using System.Xml;

namespace Linq2Rest.Provider.Writers
{
    internal class AnyAllMethodWriter : IMethodCallWriter
    {
        /// <summary>
        /// The match is ordinal and case-sensitive, so only methods named exactly Any or All are
        /// claimed.
        /// </summary>
        public bool CanHandle(System.Linq.Expressions.MethodCallExpression expression) => string.Equals(expression.Method.Name, "Any", StringComparison.Ordinal) || string.Equals(expression.Method.Name, "All", StringComparison.Ordinal);

        public string Handle(System.Linq.Expressions.MethodCallExpression expression, Func<System.Linq.Expressions.Expression, string> expressionWriter)
        {
            var collection = expressionWriter(expression.Arguments[0]);
            // The method name is lowercased to form the OData operator, so Any gives any.
            var lambda = expression.Method.Name.ToLowerInvariant();
            string variableName = null;
            var expr = expression.Arguments[1] as System.Linq.Expressions.LambdaExpression;
            if (expr != null)
            {
                var parameterExpression = expr.Parameters.First();
                // The lambda's first parameter names the range variable. For x => x.Age > 3 over
                // Items, the output is Items/any(x: …), followed by whatever the delegate writes
                // for the lambda argument.
                variableName = parameterExpression.Name ?? parameterExpression.ToString();
            }
            var query = expressionWriter(expression.Arguments[1]);

            return string.Format("{0}/{1}({2}: {3})", collection, lambda, variableName, query);
        }
    }
    internal class BooleanValueWriter : ValueWriterBase<bool>
    {
        public override string Write(object value)
        {
            var arg = (bool)value;
            return arg ? "true" : "false";
        }
    }
    internal class ByteArrayValueWriter : ValueWriterBase<byte[]>
    {
        public override string Write(object value)
        {
            var base64 = Convert.ToBase64String((byte[])value);
            // The bytes are Base64-encoded and wrapped in X'…' quotes.
            return string.Format("X'{0}'", base64);
        }
    }
    internal class ByteValueWriter : ValueWriterBase<byte>
    {
        /// <summary>
        /// Written as hex with no padding, so 10 becomes A and 255 becomes FF.
        /// </summary>
        public override string Write(object value) => ((byte)value).ToString("X");
    }
    internal class DateTimeOffsetValueWriter : ValueWriterBase<DateTimeOffset>
    {
        public override string Write(object value) => string.Format("datetimeoffset'{0}'", XmlConvert.ToString((DateTimeOffset)value));
    }
    internal class DateTimeValueWriter : ValueWriterBase<DateTime>
    {
        public override string Write(object value)
        {
            var arg = (DateTime)value;
            // The date is converted to UTC and written inside a datetime'…' literal.
            return string.Format("datetime'{0}'", XmlConvert.ToString(arg, XmlDateTimeSerializationMode.Utc));
        }
    }
    internal class DecimalValueWriter : RationalValueWriter<decimal>
    {
    }
    internal class DefaultMethodWriter : IMethodCallWriter
    {
        /// <summary>
        /// Accepts every call, so it can act as the fallback writer.
        /// </summary>
        public bool CanHandle(System.Linq.Expressions.MethodCallExpression expression) => true;

        public string Handle(System.Linq.Expressions.MethodCallExpression expression, Func<System.Linq.Expressions.Expression, string> expressionWriter)
        {
            var value = GetValue(expression);
            return ParameterValueWriter.Write(value);
        }

        private static object GetValue(System.Linq.Expressions.Expression input)
        {
            // Boxing to object lets any result type compile into one Func<object>. The call is
            // then run locally, and its value is written as a literal.
            var converted = System.Linq.Expressions.Expression.Convert(input, typeof(object));
            var lambda = System.Linq.Expressions.Expression.Lambda<Func<object>>(converted);

            var func = lambda.Compile();
            return func.Invoke();
        }
    }
    internal class DoubleValueWriter : RationalValueWriter<double>
    {
    }
}

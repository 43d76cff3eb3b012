/*
 * Offers a null-or-whitespace string check, and a converter that hands a boolean predicate to the
 * ExpressionWriter made for each converter and returns its text.
 */
using System;
using System.Linq.Expressions;

namespace Linq2Rest.Provider
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhiteSpace(string value)
        {
            if (value == null)
            {
                return true;
            }

            // Trimming first means a string of only spaces, such as "  ", becomes empty and counts
            // as blank.
            return string.IsNullOrEmpty(value.Trim());
        }
    }
    public class ODataExpressionConverter
    {
        private readonly IExpressionWriter _writer;

        public ODataExpressionConverter()
        {
            _writer = new ExpressionWriter();
        }

        public string Convert<T>(Expression<Func<T, bool>> expression)
        {
            return _writer.Write(expression);
        }
    }
}

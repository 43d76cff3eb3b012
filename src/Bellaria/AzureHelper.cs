/*
 * Static helpers for building URL query strings, turning yes/no vote counts into a score between 0
 * and 1, joining int arrays with commas and making random "Anon_" names. Both QueryBuilder
 * overloads start their result with "?", so the string is meant to be appended to a path that has
 * no query of its own, as the usage comments show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Bellaria {
    public class AzureHelper {
        // Usage:
        // var url = "api/test" + AzureHelper.QueryBuilder("limit", 10);
        public static string QueryBuilder(string parameter, object value) {
            StringBuilder query = new StringBuilder();
            // Parameter and value are appended as given, with no escaping; the value goes through
            // StringBuilder.Append(object), so a null value adds nothing and gives "?limit=".
            query.Append("?");
            query.Append(parameter);
            query.Append("=");
            query.Append(value);
            return query.ToString();
        }

        // Usage:
        // Dictionary<string, string> arguments = new Dictionary<string, string>
        // {
        //     { "key", "value" }
        // };
        // string query = AzureHelper.QueryBuilder(arguments);
        // var url = "api/test" + query;
        public static string QueryBuilder<T, Y>(Dictionary<T, Y> dictionary) {
            StringBuilder query = new StringBuilder();
            query.Append("?");
            // count tracks the position so "&" goes only between pairs: {a:1, b:2} gives
            // "?a=1&b=2", and an empty dictionary gives just "?".
            int count = 0;

            foreach (KeyValuePair<T, Y> pair in dictionary) {
                count++;
                string valueString = null;
                // A null value leaves valueString null, which concatenates as empty and yields
                // "key=".
                if (pair.Value != null) {
                    valueString = pair.Value.ToString();
                }
                query.Append(pair.Key.ToString() + "=" + valueString);
                if (count < dictionary.Count) {
                    query.Append("&");
                }
            }

            return query.ToString();
        }

        public static float CalculateScore(int yesVotes, int noVotes) {
            float result = 0.0f;
            // score =  PoorScore * (1 - p) + BestScore * p
            int votes = yesVotes + noVotes;
            float rank;
            if (votes != 0) {
                // The float cast avoids integer division: 3 yes and 1 no give 0.75 rather than 0.
                rank = yesVotes / (float)(votes);
            } else {
                rank = 0f;
            }
            // With a poor score of 0 and a best score of 1, the blend reduces to rank itself, so
            // the result stays within 0..1, and zero votes give 0.
            result = 0f * (1 - rank) + 1f * rank;

            return result;
        }

        public static string ArrayToString(int[] array) {
            return string.Join(",", Array.ConvertAll(array, x => x.ToString()));
        }

        public static string AnonGenerator() {
            // The first 8 characters of a default-format GUID are hex digits, giving names like
            // "Anon_" plus 8 hex characters, which are not guaranteed unique.
            return "Anon_" + Guid.NewGuid().ToString().Substring(0, 8);
        }

        static string GetMemberName<T>(System.Linq.Expressions.Expression<Func<T>> memberExpression) {
            // The cast throws InvalidCastException when the lambda body is not a plain member
            // access, such as () => a + b.
            var expressionBody = (System.Linq.Expressions.MemberExpression)memberExpression.Body;
            return expressionBody.Member.Name;
        }
    }
}

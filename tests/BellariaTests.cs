/*
 * Tests the Bellaria helpers one at a time: comma-separated lists, AES string encryption, the JSON
 * serializer against the engine's JsonUtility, and turning HTTP replies into Result values. Each
 * fact builds its input inline and checks a good path next to a failing input, so a failure points
 * at one helper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Bellaria;
using Bellaria.Azure;
using Bellaria.Security;
using Bellaria.Serialization;
using BestHTTP;
using Xunit;

namespace Tests
{
    public class BellariaTests
    {
        [Fact]
        public void CommaListsRoundTripAndParseInvariantOrThrow()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Finnish culture writes decimals with a comma, so this checks that "1.5" is parsed
            // the invariant way and not with the current culture; the finally restores the culture
            // so later tests keep theirs.
            CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
            try
            {
                Assert.Equal(new[] { 1f, 1.5f, 2f }, Utilities.GetArrayFromCommaSeparated<float>("1,1.5,2", ','));
            }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.Equal(new[] { 3, 10, 25 }, Utilities.GetArrayFromCommaSeparated<int>("3,10,25", ','));
            // One non-numeric item makes the whole parse throw rather than being skipped.
            Assert.ThrowsAny<Exception>(() => Utilities.GetArrayFromCommaSeparated<int>("1,x,3", ','));
            string[] blocks = { "12", "0", "7" };
            Assert.Equal("12,0,7", blocks.GetCommaSeparatedFromArray());
            // Joining and splitting back returns the same three strings, "0" included.
            Assert.Equal(blocks, Utilities.GetListFromCommaSeparated(blocks.GetCommaSeparatedFromArray()));
        }

        [Fact]
        public void AesIsDeterministicTextThatRoundTripsAndEmptyStaysEmpty()
        {
            // Letters beyond ASCII and a check mark check that such characters survive the round
            // trip.
            string plain = "{\"Name\":\"Ääkkönen ✓\",\"Coins\":1200}";
            string a = AES.Encrypt(plain, "key-1");
            // Same text and key give the same cipher text on every call, and the overload given
            // two nulls matches the two-argument one.
            Assert.Equal(a, AES.Encrypt(plain, "key-1", null, null));
            Assert.NotEqual(a, AES.Encrypt(plain, "key-2"));
            Assert.NotEqual(plain, a);
            // FromBase64String throws on anything that isn't Base64, which fails the test.
            Convert.FromBase64String(a);
            Assert.Equal(plain, AES.Decrypt(a, "key-1", null, null));
            // Empty decrypts to empty and null to null, while text that isn't cipher text throws.
            Assert.Equal("", AES.Decrypt("", "key-1"));
            Assert.Null(AES.Decrypt(null, "key-1", null, null));
            Assert.ThrowsAny<Exception>(() => AES.Decrypt("not cipher text", "key-1"));
        }

        [Fact]
        public void SavedJsonReadsBackThroughBothSerializers()
        {
            PlayerData saved = new PlayerData { GameTime = 12.5f, LastUsedCar = "C1", Wins = 3, BeatedBosses = new List<int> { 1, 2 } };
            string json = JSON.SerializeObject(saved);
            // Both deserializers read the same JSON, so the serializer's output has to stay in a
            // shape JsonUtility also reads, the int list included.
            foreach (PlayerData read in new[] { JSON.DeserializeObject<PlayerData>(json), UnityEngine.JsonUtility.FromJson<PlayerData>(json) })
            {
                Assert.Equal(12.5f, read.GameTime);
                Assert.Equal("C1", read.LastUsedCar);
                Assert.Equal(3, read.Wins);
                Assert.Equal(new List<int> { 1, 2 }, read.BeatedBosses);
            }
            // The lower-case key has to fill Message, and a body that isn't JSON has to throw.
            Assert.Equal("bad", JSON.DeserializeObject<BadRequest>("{\"message\":\"bad\"}").Message);
            Assert.ThrowsAny<Exception>(() => JSON.DeserializeObject<BadRequest>("Internal Server Error"));
        }

        [Fact]
        public void HttpReplyBecomesResultAndABadBodyAnError()
        {
            // A JSON string body gives Success with its unquoted value as Data.
            Result<string> text = JSON.DeserializeHttpResponse<string>(Reply("\"id-1\""));
            Assert.True(text.Success);
            Assert.Equal("id-1", text.Data);
            Result<BadRequest> obj = JSON.DeserializeHttpResponse<BadRequest>(Reply("{\"Message\":\"m\"}"));
            Assert.Equal("m", obj.Data.Message);
            // An HTML body doesn't throw: it gives a failed Result with null Data.
            Result<BadRequest> bad = JSON.DeserializeHttpResponse<BadRequest>(Reply("<html>oops</html>"));
            Assert.False(bad.Success);
            Assert.Null(bad.Data);
            // Nested Results are read through both levels, down to the inner Error's message.
            Result<Result<int>> wrapped = JSON.DeserializeSignalrResponse<Result<Result<int>>>("{\"Data\":{\"Data\":4,\"Error\":{\"Message\":\"no\"}}}");
            Assert.Equal("no", wrapped.Data.Error.Message);
        }

        static HTTPResponse Reply(string body)
        {
            // Builds a 200 "OK" reply with the UTF-8 body through a non-public constructor taking
            // those three values, found by reflection.
            return (HTTPResponse)Activator.CreateInstance(typeof(HTTPResponse), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { 200, "OK", Encoding.UTF8.GetBytes(body) }, null);
        }
    }
}

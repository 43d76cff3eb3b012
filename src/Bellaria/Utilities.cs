using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Bellaria
{
    /// <summary>
    /// Helpers shared by the game: comma lists, time texts, tier points, device and id values.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Skins every car has; a skin is stored as its index.
        /// </summary>
        private const int SKIN_COUNT = 4;

        /// <summary>
        /// Coins one ticket buys; the shop packs give 30000 coins or 30 tickets for the same price.
        /// </summary>
        private const int COINS_PER_TICKET = 1000;

        public static string[] GetListFromCommaSeparated(string csv)
        {
            return csv.Split(',');
        }

        public static string GetCommaSeparatedFromArray(this string[] items)
        {
            return string.Join(",", items);
        }

        /// <summary>
        /// Every element is parsed with the invariant culture; one that does not parse throws.
        /// </summary>
        public static T[] GetArrayFromCommaSeparated<T>(string csv, char separator)
        {
            return csv.Split(separator).Select(s => (T)Convert.ChangeType(s.Trim(), typeof(T), CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Total hours and minutes, e.g. 72 hours and 5 minutes give "72:05".
        /// </summary>
        public static string GetTimeHHMM(TimeSpan time)
        {
            return string.Format("{0:00}:{1:00}", (int)time.TotalHours, time.Minutes);
        }

        /// <summary>
        /// The given number of units from the largest one in use, e.g. "2d 5h", "3h 12m", "4m 9s".
        /// </summary>
        public static string GetTimeFormat(TimeSpan time, int parts)
        {
            if (time < TimeSpan.Zero)
            {
                time = TimeSpan.Zero;
            }
            int[] values = { time.Days, time.Hours, time.Minutes, time.Seconds };
            string[] units = { "d", "h", "m", "s" };
            int first = 0;
            while (first < 3 && values[first] == 0)
            {
                first++;
            }
            List<string> texts = new List<string>();
            for (int i = first; i < values.Length && texts.Count < parts; i++)
            {
                texts.Add(values[i] + units[i]);
            }
            return string.Join(" ", texts.ToArray());
        }

        /// <summary>
        /// Ascending tier thresholds for a tour of trackCount tracks: the fixed three-track limits
        /// 0, 16, 22 and 28 (of 30) scaled to the track count.
        /// </summary>
        public static int[] TierPointCalculator(int trackCount)
        {
            return new int[] { 0, 16 * trackCount / 3, 22 * trackCount / 3, 28 * trackCount / 3 };
        }

        private static readonly Dictionary<SystemLanguage, string> countryCodes = new Dictionary<SystemLanguage, string>
        {
            { SystemLanguage.Afrikaans, "ZA" }, { SystemLanguage.Arabic, "SA" }, { SystemLanguage.Basque, "ES" },
            { SystemLanguage.Belarusian, "BY" }, { SystemLanguage.Bulgarian, "BG" }, { SystemLanguage.Catalan, "ES" },
            { SystemLanguage.Chinese, "CN" }, { SystemLanguage.ChineseSimplified, "CN" }, { SystemLanguage.ChineseTraditional, "TW" },
            { SystemLanguage.Czech, "CZ" }, { SystemLanguage.Danish, "DK" }, { SystemLanguage.Dutch, "NL" },
            { SystemLanguage.English, "US" }, { SystemLanguage.Estonian, "EE" }, { SystemLanguage.Faroese, "FO" },
            { SystemLanguage.Finnish, "FI" }, { SystemLanguage.French, "FR" }, { SystemLanguage.German, "DE" },
            { SystemLanguage.Greek, "GR" }, { SystemLanguage.Hebrew, "IL" }, { SystemLanguage.Hungarian, "HU" },
            { SystemLanguage.Icelandic, "IS" }, { SystemLanguage.Indonesian, "ID" }, { SystemLanguage.Italian, "IT" },
            { SystemLanguage.Japanese, "JP" }, { SystemLanguage.Korean, "KR" }, { SystemLanguage.Latvian, "LV" },
            { SystemLanguage.Lithuanian, "LT" }, { SystemLanguage.Norwegian, "NO" }, { SystemLanguage.Polish, "PL" },
            { SystemLanguage.Portuguese, "PT" }, { SystemLanguage.Romanian, "RO" }, { SystemLanguage.Russian, "RU" },
            { SystemLanguage.SerboCroatian, "RS" }, { SystemLanguage.Slovak, "SK" }, { SystemLanguage.Slovenian, "SI" },
            { SystemLanguage.Spanish, "ES" }, { SystemLanguage.Swedish, "SE" }, { SystemLanguage.Thai, "TH" },
            { SystemLanguage.Turkish, "TR" }, { SystemLanguage.Ukrainian, "UA" }, { SystemLanguage.Vietnamese, "VN" }
        };

        /// <summary>
        /// The country most tied to the language; an unknown language counts as English.
        /// </summary>
        public static string GetCountryCode(SystemLanguage language)
        {
            string code;
            return countryCodes.TryGetValue(language, out code) ? code : "US";
        }

        /// <summary>
        /// Tickets that cover a coin shortfall, rounded up.
        /// </summary>
        public static int ConvertCoinsToTickets(int coins)
        {
            return (coins + COINS_PER_TICKET - 1) / COINS_PER_TICKET;
        }

        public static string FindRandomSkin()
        {
            return UnityEngine.Random.Range(0, SKIN_COUNT).ToString();
        }

        public static DeviceInfo GenerateDeviceInfo()
        {
            return new DeviceInfo
            {
                DeviceModel = SystemInfo.deviceModel,
                OperatingSystem = SystemInfo.operatingSystem,
                Platform = GetPlatform(),
                Version = Azure.MobileApp.VersionString
            };
        }

        public static string GenerateMapName()
        {
            return "Track " + DateTime.UtcNow.ToString("yyMMdd-HHmmss", CultureInfo.InvariantCulture);
        }

        public static string GetPlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return RaceCentral.Enums.Platform.Android.ToString();
                case RuntimePlatform.IPhonePlayer:
                    return RaceCentral.Enums.Platform.iOS.ToString();
                default:
                    return Application.platform.ToString();
            }
        }

        public static string GenerateId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Rounds to the nearest multiple of step, e.g. 324 to 300 and 325 to 350 with step 50.
        /// </summary>
        public static int RoundOff(this int value, int step)
        {
            return (int)Math.Round(value / (double)step, MidpointRounding.AwayFromZero) * step;
        }
    }
}

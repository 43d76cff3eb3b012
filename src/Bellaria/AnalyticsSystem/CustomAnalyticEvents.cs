/*
 * Wraps Unity Analytics for custom events, user gender and birth year, and purchase transactions.
 * Each path that reaches Unity Analytics first checks Application.isMobilePlatform, so on desktop
 * and in the editor nothing is sent. SendTutorialTourTrack builds on the two-string SendCustomData
 * overload. VerifyPurchase decodes a receipt string with the BestHTTP JSON decoder before
 * reporting a transaction.
 */
namespace Bellaria.AnalyticsSystem
{
    using System.Collections.Generic;
    using BestHTTP.JSON;
    using UnityEngine;
    using UnityEngine.Analytics;

    public class CustomAnalyticEvents
   {
       // Generic event sender
       public static void SendCustomData(string customEventName, Dictionary<string, object> eventData)
       {
           if (!Application.isMobilePlatform) return;
           Analytics.CustomEvent(customEventName, eventData);
       }
   
       public static void SendCustomData(string customEventName, string param, string value)
       {
           if (!Application.isMobilePlatform) return;
           Analytics.CustomEvent(customEventName, new Dictionary<string, object>
                                                      {
                                                           {param, value}
                                                       });
       }

        public static void SendTutorialTourTrack(string tour, string level, bool start)
        {
            // For tour A and level 3, the TutorialTrack event carries one parameter, A_3, whose
            // value is start or end.
            SendCustomData("TutorialTrack", tour + "_" + level, start ? "start" : "end");
        }

       public static void SendUserAtributes(string gender /*male, female, other*/, string date /*mm/dd/yyyy*/)
       {
           if (!Application.isMobilePlatform) return;
           //gender
           if (gender != null)
           {
               // Female is tested first because ale also occurs inside female. Matching is
               // case-sensitive, so FEMALE falls through to Unknown.
               if (gender.Contains("emale"))
               {
                   Analytics.SetUserGender(Gender.Female);
               }
               else if (gender.Contains("ale"))
               {
                   Analytics.SetUserGender(Gender.Male);
               }
               else
               {
                   Analytics.SetUserGender(Gender.Unknown);
               }
           }

           //date
           if (date != null)
           {
               // Only the third slash-separated part is used, read as the birth year. Input with
               // fewer than three parts sets nothing, and int.Parse throws if the year is not a
               // number.
               string[] d = date.Split('/');
               if (d.Length > 2)
               {
                   if (d[2] != null)
                   {
                       Analytics.SetUserBirthYear(int.Parse(d[2]));
                   }
               }
           }

 
       }

        public static void VerifyPurchase(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            var receiptWrapper = Json.Decode(receiptPurchaseData) as Dictionary<string, object>;

            if (receiptWrapper == null) {
                return;
            }


            // The receipt must carry a Payload entry holding JSON text; without one, the
            // dictionary indexer throws KeyNotFoundException.
            var requestPayload = Json.Decode(receiptWrapper["Payload"].ToString()) as Dictionary<string, object>;

            if (receiptWrapper.ContainsKey("this"))
                return;

            if (requestPayload != null)
            {
                Debug.Log("Payload recipe parsed " + requestPayload);

                // Both json and signature must be present in the payload; if either is missing,
                // the method ends without reporting.
                if (requestPayload.ContainsKey("json") == false)
                    return;

                if (requestPayload.ContainsKey("signature") == false)
                    return;
                
                string json = requestPayload["json"].ToString();
                string signiture = requestPayload["signature"].ToString();

                if (Application.isMobilePlatform)
                {
                    Analytics.Transaction(productId, amount, currency, json, signiture);
                }
            }
        }
   }
}

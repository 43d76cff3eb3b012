/*
 * Declares an empty MonoBehaviour component with no members.
 */
using UnityEngine;
using RaceCentral;
using Bellaria.AnalyticsSystem;
using RaceCentral.Azure;

public class AiController : MonoBehaviour 
{
}

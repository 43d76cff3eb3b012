using UnityEngine;
using RaceCentral;
using Race;
using Bellaria.AnalyticsSystem;
using RaceCentral.Azure;

public class AiController : MonoBehaviour 
{
}

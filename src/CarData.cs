/*
 * Serializable record of one car: identity and description text, chosen skin and hat, three
 * upgrade levels, cost, class values and a pick counter; BaseData.GetDefaultCar fills the starting
 * car's fields.
 */
using RaceCentral.Azure.Models;
using static RaceCentral.Enums;
using CarPerformance = RaceCentral.Enums.CarPerformance;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CarData
{
    public string Code;
    public string Skin;
    public string Name;
    public CarManufacturers Manufacturer;
    public string ProductionYear;
    public string Description;

    public int GripUpgrade;
    public int TopSpeedUpgrade;
    public int TurnSpeedUpgrade;
    public int Cost;

    public int HatIndex;
    public GameObject HatObj;

    public CarClass CarClass;

    public CarPerformance CarPerformanceClass;
    
    public int ChosenCounter;
    /// <summary>
    /// Skin indices the player owns; the starting car holds only 0.
    /// </summary>
    public List<int> OwnSkins;
}

/*
 * Plain record of a cup driver's name and points total.
 */
using UnityEngine;

public class Driver
{
	public string Name { get; set; }
	public int Points { get; set; }
}

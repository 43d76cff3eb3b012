/*
 * Makes the BlockModels block list available under the namespace-free name Blocks.
 */
using UnityEngine;
 using RaceCentral.Blocks;
 
 public class Blocks : BlockModels { }

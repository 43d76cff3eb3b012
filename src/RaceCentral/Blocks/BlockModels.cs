/*
 * A component holding a list of block GameObjects assigned in the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RaceCentral.Blocks
{
    public class BlockModels : MonoBehaviour
    {
        public List<GameObject> Blocks;
    }
}

/*
 * Lays out this object's direct children in a row-major grid of fixed-size cells. It wraps to a
 * new row after CellsXLimit columns and offsets every cell by Padding.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleGridSystem: MonoBehaviour
{
    public Vector2 CellSize;
    public int CellsXLimit;
    public Vector3 Padding;
    public bool UpToDown = true;

    public void SetObjectsInGrid()
    {
        List<Transform> children = GetChildObjects();

        for (int i = 0; i < children.Count; i++)
        {
            // CellsXLimit must be above zero. For example, with a limit of 3, child 4 gets column
            // 1 and row 1 (4 / 3 in integer division).
            float posX = ((i % CellsXLimit) * CellSize.x) + Padding.x;
            float posY = ((i / CellsXLimit) * CellSize.y) + Padding.y;

            Vector3 localPos;

            if (UpToDown)
            {
                // Negating Y makes rows grow downward from the parent.
                localPos = new Vector3(posX, -posY, Padding.z);
            }
            else
            {
                localPos = new Vector3(posX, posY, Padding.z);
            }

            children[i].localPosition = localPos;
        }
    }

    /// <summary>
    /// Children are collected in hierarchy order, and that order sets each child's grid slot.
    /// </summary>
    private List<Transform> GetChildObjects()
    {
        List<Transform> children = new List<Transform>();

        for (int t = 0; t < transform.childCount; t++)
        {
            children.Add(transform.GetChild(t));
        }

        return children;
    }
}

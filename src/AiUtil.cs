/*
 * Static helpers for the AI point and grid code. They order GameObjects by their AiPoint ID, rank
 * AiPoints by distance on a UI grid, and draw a closed loop through points as gizmos or debug
 * lines. They also give plain vector distance and angle, and convert between flat int arrays and
 * 2D grids. The flat index is y * width + x, and grids are stored as [x, y]; Reshape2Dto1D walks
 * the second index in the outer loop, so for an [x, y] grid it produces that same order.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class AiUtil
{

    #region OrderManipulation 

    /// <summary>
    /// Bubble sort by AiPoint.ID, ascending and in place, so the returned array is the one passed
    /// in. Every element needs an AiPoint, or p1.ID throws. Equal IDs are never swapped, so their
    /// relative order is kept.
    /// </summary>
    public static GameObject[] SortArray(GameObject[] ar, string componentName)
    {
        for (int j = 0; j < ar.Length; j++)
            for (int i = 0; i < ar.Length - 1; i++)
            {
                var p1 = ar[i].GetComponent<AiPoint>();
                var p2 = ar[i + 1].GetComponent<AiPoint>();
                if (p1.ID > p2.ID)
                {
                    GameObject temp = ar[i + 1];
                    ar[i + 1] = ar[i];
                    ar[i] = temp;
                }
            }

        return ar;
    }
    #endregion

    #region DijkstraPathFinding
    public  static List<AiPoint> SortList(List<AiPoint> listToSort, GameObject originPoint, Vector2 target, Vector2 prev)
    {
        // The cell size comes from a GridLayoutGroup on originPoint's root. x and y are half a
        // cell, with y negative because rows go downward, so cell (cx, cy) maps to (x + w*cx, y -
        // h*cy). With 100x100 cells, cell (2, 1) maps to (250, -150).
        Vector2 cellsize = originPoint.transform.root.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize;
        float x = cellsize.x * 0.5f;
        float y = cellsize.y * -0.5f;

        Vector3 targetPosInUI = new Vector3(x + cellsize.x * prev.x, y - cellsize.y * prev.y);
        for (int i = 0; i < listToSort.Count; i++)
        {
            Vector3 prevPosInUI = new Vector3(x + cellsize.x * target.x, y - cellsize.y * target.y);
            var a = targetPosInUI + originPoint.transform.position;
            var b = prevPosInUI + listToSort[i].transform.position;


            // The distance is written onto each AiPoint itself, so the input items are changed
            // even though a new list is returned.
            listToSort[i].DistanceToPrevTile =  Vector3.Distance(a,b);
        }
        // OrderBy is stable, so items at equal distance keep their input order; the input list
        // itself is not reordered.
        List<AiPoint> newList = listToSort.OrderBy((o) => o.DistanceToPrevTile).ToList();
        return newList;
    }

    #endregion

    #region DrawGizmo lines
    /// <summary>
    /// Gizmos draw only from OnDrawGizmos or OnDrawGizmosSelected. The last point joins back to the
    /// first to close the loop, so a one-element array draws a zero-length line plus its sphere.
    /// </summary>
    public static void DrawGizmoLines(GameObject[] ar, Color c)
    {
        Gizmos.color = c;
        for (int i = 0; i < ar.Length; i++)
        {
            GameObject go = ar[i];
           if(i < ar.Length-1)
            Gizmos.DrawLine(go.transform.position, ar[i+1].transform.position);
           else 
             Gizmos.DrawLine(go.transform.position, ar[0].transform.position);

            Gizmos.DrawWireSphere(ar[i].transform.position, 1f);
        }
    }
    #endregion
    #region DrawDebugLines
    /// <summary>
    /// Draws the same closed loop as DrawGizmoLines, but with Debug.DrawLine, which lasts one frame
    /// by default and must be called every frame to stay visible.
    /// </summary>
    public static void DrawDebugLines(GameObject[] ar, Color color)
    {
        for (int i = 0; i < ar.Length; i++)
        {
            GameObject go = ar[i];
            if (i < ar.Length - 1)
            {
                Debug.DrawLine(go.transform.position, ar[i + 1].transform.position, color);
            }
            else {
                Debug.DrawLine(go.transform.position, ar[0].transform.position, color);
            }
        }
    }
    #endregion
    #region DrawSphere
    public static void DrawSphere(Transform transform)
    {
     
        Gizmos.DrawWireSphere(transform.position, 4f);

    }
    #endregion

    #region Distance Calculation
    public static float CalculateDistanceBetweenVectors(Vector2 vector1, Vector2 vector2)
    {
        return Vector2.Distance(vector1, vector2);
    }
    public static float CalculateAngleBetweenVectors(Vector2 vector1, Vector2 vector2)
    {
        // Returns radians in [-π, π], measured from the x axis to the line from vector1 to
        // vector2; (0,0) to (0,1) gives π/2.
        return (float)Math.Atan2(vector2.y - vector1.y, vector2.x - vector1.x);
    }
    #endregion

    #region reshaping
    public static T[] Reshape2Dto1D<T>(T[,] array2D)
    {
        int rows = array2D.GetLength(0);
        int cols = array2D.GetLength(1);


        T[] array1D = new T[rows * cols];
        int index = 0;
        for (int col = 0; col < cols; col++)
        {
            for (int row = 0; row < rows; row++)
            {
                array1D[index++] = array2D[row, col];
            }
        }
        return array1D;
    }
    /// <summary>
    /// array must hold at least width * height values, or the read throws IndexOutOfRangeException.
    /// </summary>
    public static int[,] Reshape1DTo2D(int[] array, int width, int height)
    {
        int[,] array2D = new int[width, height];
      
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (y == 9) {
           
                    Debug.Log("Here");
                }

                // The row stride is width, and the result is stored as [x,y] in an
                // array sized [width,height].
                int n = array[width * y + x];
                array2D[x, y] = n;
            }
        }
        return array2D;
    }
    /// <summary>
    /// If several cells hold 2, the last one in row-major order wins; if none do, startX and startY
    /// keep their incoming values.
    /// </summary>
    public static int[,] Reshape1DTo2D(int[] array, int width, int height, ref int startX, ref int startY)
    {
        int[,] array2D = new int[width, height];

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int n = array[width * y + x];
                array2D[x, y] = n;
                if (n == 2) {
                    startX = x;
                    startY = y;
                }

            }
        }
        return array2D;
    }
    public static int Convert2Dto1D(int x, int y, int width, int height)
    {
        int result = (y * width) + (x);
        return result;
    }
    public static Vector2 Get2DCoordinates(int index)
    {
 
        // Uses a fixed width of 14, so index 30 gives row 2, column 2, returned as (2, 2).
        int row = index / 14;
        int column = index % 14;

        return new Vector2(column, row);
    }
    internal static Vector2 Get2DCoordinates(int index, int width, int height)
    {
        int y = index / width;
        // Equals index % width for non-negative index; with width 10, index 23 gives (3, 2).
        int x = index - y * width;

        return new Vector2(x, y);
    }
    internal static int Get1DCoordinate(int x, int y, int lenght)
    {
         // With (3, 2) and length 10 this gives 22, so callers receive one less than y * lenght +
         // x.
         int result = y * lenght + x;
        return result - 1 ;
    }
    #endregion
}
public class SideTrackerControl : MonoBehaviour
{
}

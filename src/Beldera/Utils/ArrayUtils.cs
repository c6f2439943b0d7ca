/*
 * Small helpers for int arrays and jagged matrices: membership and joining, a quarter turn of a
 * rectangular matrix, conversion from a two-dimensional array, and logging a matrix row by row.
 */
using System.Linq;
using UnityEngine;

namespace Beldera
{
    public static class ArrayUtils
    {
        public static bool Contains(int[] array, int value)
        {
            return System.Array.IndexOf(array, value) >= 0;
        }

        public static string Join(string separator, int[] values)
        {
            return string.Join(separator, values.Select(v => v.ToString()).ToArray());
        }

        /// <summary>
        /// Turns a rectangular matrix a quarter: element [row][column] goes to [column][rows-1-row].
        /// </summary>
        public static int[][] rotateArray(this int[][] matrix)
        {
            // The column count is taken from the first row, so an empty matrix throws, and every
            // row must hold at least as many elements as row 0.
            int rows = matrix.Length, columns = matrix[0].Length;
            int[][] result = new int[columns][];
            for (int j = 0; j < columns; j++)
            {
                result[j] = new int[rows];
                // Example: the 2x3 matrix [[1,2,3],[4,5,6]] becomes the 3x2 [[4,1],[5,2],[6,3]], a
                // clockwise turn.
                for (int i = 0; i < rows; i++)
                    result[j][rows - 1 - i] = matrix[i][j];
            }
            return result;
        }

        public static T[][] multiToJagged<T>(this T[,] matrix)
        {
            T[][] result = new T[matrix.GetLength(0)][];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new T[matrix.GetLength(1)];
                for (int j = 0; j < result[i].Length; j++)
                    result[i][j] = matrix[i, j];
            }
            return result;
        }

        /// <summary>
        /// Logs the matrix, one row a line.
        /// </summary>
        public static void printMatrix<T>(this T[][] matrix)
        {
            // Null elements print as "-", which only happens for reference or nullable element
            // types.
            Debug.Log(string.Join("\n", matrix.Select(row => string.Join(" ", row.Select(v => v == null ? "-" : v.ToString())))));
        }
    }
}

/*
 * Static helpers that convert between flat and jagged arrays in row-major order and reverse the
 * row order of a jagged array. Each builds new arrays and copies the elements, leaving the input
 * arrays unchanged.
 */
using UnityEngine;

public class ArrayMath {

    public static T[][] TwoDimensionalArrayFromOneDimensional<T>(T[] oneDimArray, int iCapasity, int jCapasity)
    {
        // Precondition: the flat array needs at least iCapasity * jCapasity elements; any extra
        // trailing elements are ignored.
        if (oneDimArray.Length < iCapasity * jCapasity)
        {
            // A failure while logging is swallowed, so the exception below is still thrown.
            try
            {
                Debug.LogWarning("iCapasity * jCapasity is biger as oneDimArray.Lenght!");
            }
            catch
            {   }
            throw new System.Exception("iCapasity * jCapasity is biger as oneDimArray.Lenght. ");
        }
        T[][] twoDimArray = new T[iCapasity][];
        for (int i = 0; i < iCapasity; i++)
        {
            twoDimArray[i] = new T[jCapasity];
        }
        for (int i = 0; i < iCapasity; i++)
        {
            for (int j = 0; j < jCapasity; j++)
            {
                // Row-major: with jCapasity 3, element [1][2] comes from index 1*3+2 = 5.
                twoDimArray[i][j] = oneDimArray[i*jCapasity + j];
            }
        }
        return twoDimArray;
    }
    public static T[] OneDimensionalArrayFromTwoDimensional<T>(T[][] twoDimArray)
    {
        if (twoDimArray == null)
        {
            try
            {
                Debug.LogWarning("twoDimArray IS not exist!!!");
            }
            catch
            {   }
            throw new System.ArgumentNullException("twoDimArray IS not exist!!!");
        }
        int _lenght = 0;
        // Counts element by element, so rows of different lengths are supported; a null row
        // throws.
        for (int i = 0; i < twoDimArray.Length; i++)
            for (int j = 0; j < twoDimArray[i].Length; j++)
                _lenght++;

        T[] oneDimArray = new T[_lenght];
        int k = 0;
        for (int i = 0; i < twoDimArray.Length; i++)
            for (int j = 0; j < twoDimArray[i].Length; j++)
            {
                oneDimArray[k++] = twoDimArray[i][j];
            }
        return oneDimArray;
    }

    public static T[][] FlipTwoDimensionalArray<T>(T[][] twoDimArray) {
        T[][] rez = new T[twoDimArray.Length][];
        for (int i = 0; i < twoDimArray.Length; i++)
        {
            // Row i takes the row at the mirrored index: rows [a],[b,c] become [b,c],[a], and each
            // keeps its length.
            rez[i] = new T[twoDimArray[twoDimArray.Length - 1 - i].Length];
            for (int j = 0; j < rez[i].Length; j++)
            {
                rez[i][j] = twoDimArray[twoDimArray.Length - 1 - i][j];
            }
        }
        return rez;
    }
}

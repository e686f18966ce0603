/*
 * Provides static helpers: picking a random subset of an array, collecting active objects on a
 * layer, and removing a random list element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public static class Helper
{
    /// <summary>
    /// Throws on a null or empty array, or on a count outside 1 to the array's length. For example,
    /// picking 3 from 5 shuffles a copy and returns its first 3 entries.
    /// </summary>
    public static T[] PickRandomItems<T>(T[] array, int numberOfItems)
    {
        if (array == null || array.Length == 0)
        {
            throw new ArgumentException("Array cannot be null or empty.");
        }

        if (numberOfItems < 1 || numberOfItems > array.Length)
        {
            throw new ArgumentException("Invalid number of items to pick.");
        }

        // Clone the array to avoid modifying the original array
        T[] arrayCopy = (T[])array.Clone();

        // Fisher-Yates shuffle algorithm
        for (int i = 0; i < arrayCopy.Length; i++)
        {
            // The maximum is exclusive, so the index spans i to Length-1, which includes i itself.
            int randomIndex = Random.Range(i, arrayCopy.Length);
            (arrayCopy[i], arrayCopy[randomIndex]) = (arrayCopy[randomIndex], arrayCopy[i]);
        }

        // Take the first 'numberOfItems' from the shuffled array
        T[] result = new T[numberOfItems];
        Array.Copy(arrayCopy, result, numberOfItems);
        return result;
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so only active ones on the layer are returned.
    /// </summary>
    public static List<GameObject> FindGameObjectsInLayer(int layer)
    {
        GameObject[] allGameObjects = GameObject.FindObjectsOfType<GameObject>();
        List<GameObject> gameObjectsInLayer = new List<GameObject>();

        foreach (GameObject go in allGameObjects)
        {
            if (go.layer == layer)
            {
                gameObjectsInLayer.Add(go);
            }
        }

        return gameObjectsInLayer;
    }
    /// <summary>
    /// Does nothing when the list is null or empty.
    /// </summary>
    public static void RemoveRandomElement<T>(List<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return;
        }

        int randomIndex = Random.Range(0, list.Count);
        list.RemoveAt(randomIndex);
    }
}

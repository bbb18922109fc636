/*
 * A debug harness: the "<-->" button takes an empty pooled array from a new DynamicAlgorithm, then
 * 8000 times adds a card dealt in randomly chosen dynamic or plain mode and, on a coin flip,
 * removes a random present card, and finally logs the array's contents.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AlgorithmTest : MonoBehaviour
{
    private int[] cards;

    private void Start()
    {
    }

    private void OnGUI()
    {
        if (GUILayout.Button("<-->"))
        {
            DynamicAlgorithm tmpDy = new DynamicAlgorithm();
            var tmpArray = tmpDy.GetCards(0);
            for (int i = 0; i < 8000; i++)
            {
                var tmpCard = tmpDy.GetCard(UnityEngine.Random.Range(0, 2) == 0 ? true : false, tmpArray, false);
                tmpArray.Add(tmpCard);
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    tmpArray.Remove(tmpArray[UnityEngine.Random.Range(0, tmpArray.Count)]);
                }
            }
            Debug.LogError(tmpArray);
        }

        if (GUILayout.Button(">--<"))
        {
        }
    }
}

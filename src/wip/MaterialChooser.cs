/*
 * Gives a sprite a material drawn at random, with weights that depend on depth. Run uses
 * MaterialHolder's positive list beyond depth 10 and the negative list otherwise. It recomputes
 * every entry's weight through AdjustWeights, then assigns the result of a weighted draw.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialChooser : MonoBehaviour
{
    private MaterialHolder materialHolder;
    /// <summary>
    /// Refers to MaterialHolder's list itself. MaterialData must be a class for the weight
    /// assignment below to compile, so weights are written to shared objects and every Run
    /// overwrites them.
    /// </summary>
    private List<MaterialData> availableMaterials;

    public void Run()
    {
        materialHolder = GameObject.Find("RoomManager").GetComponent<MaterialHolder>();
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
    
        if(materialHolder.currentDepth > 10)
        {
            availableMaterials = materialHolder.positiveMaterials;
        }
        else
        {
            availableMaterials = materialHolder.negativeMaterials;
        }
        for (int i = 0; i < availableMaterials.Count; i++)
        {
            availableMaterials[i].weight = AdjustWeights(
                availableMaterials[i].startValue,
                availableMaterials[i].endValue,
                availableMaterials[i].exponentialStart,
                availableMaterials[i].exponentialEnd,
                availableMaterials[i].fadeOutValue,
                availableMaterials[i].doesInverse,
                availableMaterials[i].intervalValue
            );
            //catches for legendary and merical, valued wrongly otherwise
            if (availableMaterials[2].weight == 0)
            {
                // These floors assume at least four materials. Because of the else, index 3 is
                // raised only in iterations where index 2 already has a weight.
                availableMaterials[2].weight = 0.5f;
            }
            else if (availableMaterials[3].weight == 0)
            {
                availableMaterials[3].weight = 0.1f;
            }
        }
        spriteRenderer.material = ChooseMaterial();
    }

    private float AdjustWeights(int startValue, int endValue, int exponentialStart, int exponentialEnd, int fadeOutValue, bool doesInverse, int intervalValue)
    {
        // Four depth bands: zero before exponentialStart, a quadratic ramp up to exponentialEnd,
        // an optional mirrored ramp for intervalValue more levels, then a flat fadeOutValue.
        if (materialHolder.currentDepth < exponentialStart)
        {
            return 0;
        }
        else if (materialHolder.currentDepth < exponentialEnd)
        {
            // Example: start 2, end 6, values 0 to 10 and depth 4 give progress 0.5, squared 0.25,
            // so the weight is 2.5.
            float progress = Mathf.InverseLerp(exponentialStart, exponentialEnd, materialHolder.currentDepth);
            float newWeight = Mathf.Pow(progress, 2);
            return Mathf.Lerp(startValue, endValue, newWeight);
        }
        else if (doesInverse && materialHolder.currentDepth < exponentialEnd + intervalValue)
        {
            // The window shifts by intervalValue and runs back down. Start 2, end 6, interval 4
            // and depth 7 give progress 0.25, squared 0.0625, so the weight is 9.375 on its way
            // from 10 toward 0.
            float progress = Mathf.InverseLerp(exponentialStart + intervalValue, exponentialEnd + intervalValue, materialHolder.currentDepth);
            float newWeight = Mathf.Pow(progress, 2);
            return Mathf.Lerp(endValue, startValue, newWeight);
        }
        else
        {
            return fadeOutValue;
        }
    }
        

    Material ChooseMaterial()
    {
        // Calculate total weight
        float totalWeight = 0f;
        foreach (var material in availableMaterials)
        {
            totalWeight += material.weight;
        }

        // Generate a random number between 0 and totalWeight
        float randomNumber = (float)(new System.Random().NextDouble() * totalWeight);

        // Choose material based on weighted probability
        float cumulativeWeight = 0f;
        // Roulette draw: with weights 3, 1, 0.5 and 0.5 the total is 5, and a roll of 3.4 passes
        // the first bound of 3 and stops at the second, 4. The roll comes from a new
        // System.Random, independent of Unity's random state.
        foreach (var material in availableMaterials)
        {
            cumulativeWeight += material.weight;
            if (randomNumber <= cumulativeWeight)
            {
                return material.material;
            }
        }
        // Returned when the list is empty.
        return null;
    }
}

/*
 * Loads every sprite under Resources/Sprites/Backgrounds at Start and shows one of them by index
 * on the attached RawImage.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class RandomBackground : MonoBehaviour
{
    private RawImage rawImage;
    List<Sprite> spr_BackGrounds = new List<Sprite>();

    void Start()
    {
        spr_BackGrounds = Resources.LoadAll<Sprite>("Sprites/Backgrounds").ToList();
        rawImage = GetComponent<RawImage>();
    }

    public void SetBackground(int index)
    {
        // Out-of-range indexes and null entries fall back to sprite 0. For example, index 7 with
        // five sprites shows sprite 0, so at least one sprite must be loaded.
        if (index >= 0 && spr_BackGrounds.Count > index)
        {
            if (spr_BackGrounds[index] != null)
            {
                rawImage.texture = spr_BackGrounds[index].texture;
            }
            else
            {
                rawImage.texture = spr_BackGrounds[0].texture;
            }
        }
        else
        {
            rawImage.texture = spr_BackGrounds[0].texture;
        }
    }
}

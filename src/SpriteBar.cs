/*
 * Shows a whole-number progress as a row of images: the first progress images use FilledImage and
 * the rest use NormalImage.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SpriteBar : MonoBehaviour {
		
	public Sprite NormalImage;
	public Sprite FilledImage;
		
	public List<Image> ImageList = new List<Image>();
	
	public int MaxProgress = 5;
	
	public void SetProgress(int progress)
	{
        // Progress above MaxProgress is capped. With MaxProgress at 5 and three images, a value of
        // 2 fills two images and a value of 7 fills all three.
        if (progress > MaxProgress)
            progress = MaxProgress;
        int k = 0;

		foreach(Image image in ImageList)
		{
            if (k < progress)
            {
                image.sprite = FilledImage;
                image.SetNativeSize();
            }
            else
            {
                image.sprite = NormalImage;
                image.SetNativeSize();
            }
            k++;
			
			
		}		
	}
	
	
}

/*
 * Replaces the attached UITexture's image with a box-blurred copy. Colour is averaged over a
 * window along rows, then along columns, and alpha is set to 1 in the result.
 */
using System;
using UnityEngine;

public class UITextureFastBlur : MonoBehaviour {
	float avgR = 0f, avgG = 0f, avgB = 0f, avgA = 0f;
    float blurPixelCount = 0;
	
	Texture2D source;
	Texture2D blurred;

	public bool blurOnStart = true;
	
	[Range(1,10)]
	public int blurSize = 5;
	[Range(1,4)]
	public int iterations = 1;
	
	void Start () {
		if(blurOnStart)
		{
			SetBlur(blurSize,iterations);
		}
	}
	
	void SetBlur(int size, int iter)
	{
		blurSize = size;
		iterations = iter;
		
		UITexture tex = GetComponent<UITexture>();
		if(tex.mainTexture == null)
		{
			return;
		}
		Texture2D t2d = tex.mainTexture as Texture2D;
		// FastBlur gets the requested iteration count; the source must be a readable
		// Texture2D because its pixels are copied.
		tex.mainTexture = FastBlur(t2d,blurSize,iterations);
	}

	Texture2D FastBlur (Texture2D image, int blurSize, int iterations) {
		// Each call allocates new textures; source holds a pass's input and blurred its output,
		// which is copied back after every pass.
		Texture2D previous = blurred;
		blurred = new Texture2D(image.width, image.height);
		source = new Texture2D(image.width, image.height);
		source.SetPixels32(image.GetPixels32());
		if (previous != null) {
			Destroy(previous);
		}
		for (int i = 0; i < iterations; i++) {
			BlurImage(blurSize, true);
			source.SetPixels32(blurred.GetPixels32());
			BlurImage(blurSize, false);
			source.SetPixels32(blurred.GetPixels32());
		}
		blurred.Apply();
		Destroy(source);
		source = null;
		return blurred;
	}
	
	void BlurImage (int blurSize, bool horizontal) {
		int w = source.width;
		int h = source.height;
		
		if (horizontal) {
			for (int y = 0; y < h; y++) {
				for (int x = 0; x < w; x++) {
					ResetPixel();
					// The forward loop reads x to x+blurSize-1 and the backward loop x-1 down to
					// x-blurSize+1, stopping at column 0. Example: blurSize 3 and
					// x 5 read 5,6,7,4,3.
					for (int ix = x; ix < x + blurSize && ix < w; ix++) {
						AddPixel(source.GetPixel(ix, y));
					}
					for (int ix = x - 1; ix > x - blurSize && ix >= 0; ix--) {
						AddPixel(source.GetPixel(ix, y));
					}
					CalcPixel();
					// Writes to later pixels are overwritten as x advances, so each pixel keeps
					// its own window's average.
					for (int ix = x; ix < x + blurSize && ix < w; ix++) {
						blurred.SetPixel(ix, y, new Color(avgR, avgG, avgB, 1f));
					}
				}
			}
		} else {
			for (int x = 0; x < w; x++) {
				for (int y = 0; y < h; y++) {							
					ResetPixel();
					for (int iy = y; iy < y + blurSize && iy < h; iy++) {
						AddPixel(source.GetPixel(x, iy));
					}
					for (int iy = y - 1; iy > y - blurSize && iy >= 0; iy--) {
						AddPixel(source.GetPixel(x, iy));
					}			
					CalcPixel();
					for (int iy = y; iy < y + blurSize && iy < h; iy++) {
						blurred.SetPixel(x, iy, new Color(avgR, avgG, avgB, 1f));
					}
				}
			}
		}

	}
	
	void AddPixel (Color pixel) {
		avgR += pixel.r; 
		avgG += pixel.g; 
		avgB += pixel.b; 
		blurPixelCount++;
	}
	
	void ResetPixel () {
		avgR = 0f; avgG = 0f; avgB = 0f; blurPixelCount = 0;
	}
	
	void CalcPixel () {
		// The count is at least 1 because x itself is always added.
		avgR = avgR / blurPixelCount;
		avgG = avgG / blurPixelCount;
		avgB = avgB / blurPixelCount;
	}
}

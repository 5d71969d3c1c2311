/*
 * Plays a sprite-sheet animation on the renderer's main texture by scaling it to one tile and
 * stepping its offset at fps. Start sets the shared tile size, then runs a finite coroutine when
 * repeat is above zero or an endless one otherwise. Both call SetSpriteAnimation once per step.
 * The finite run zeroes the texture scale at the end and removes this component, and the
 * GameObject too if asked.
 */
using UnityEngine;
using System.Collections;
 
internal class UVAnim : MonoBehaviour
{
private float sizeX;
private float sizeY;
public int rowNumber;
public int colNumber;
public int colCount=4;
public int rowCount=4;
public int totalCells=4;
public float fps=24;
public int repeat=0; // 0 表示循环播放，大于 0 则指定播放次数
public bool destroyGameObjectAfterRepeat=false; // 是否在播放指定次数以后 Destroy GameObject
 
// GameObject控制材质球典型示例
 
    void Start()
    {
		sizeX=1.0f/colCount;
		sizeY=1.0f/rowCount;
        GetComponent<Renderer>().material.SetTextureScale ("_MainTex", new Vector2(sizeX, sizeY));
        if(repeat>0){
            StartCoroutine(_DoAnim());
        } else{
            StartCoroutine(_DoAnimNoStop());
        }
    }
 
    IEnumerator _DoAnim(){
        WaitForSeconds step=new WaitForSeconds(1.0f/fps);
        int index=0;
        // repeat is counted down in place, so totalCells 4 and repeat 2 give 8 frames and leave
        // repeat at 0.
        while(repeat>0){
            SetSpriteAnimation(index);
            index++;
            if(index==totalCells){
                index=0;
                repeat--;
            }
            yield return step;
        }
        GetComponent<Renderer>().material.SetTextureScale ("_MainTex", Vector2.zero);
        UnityEngine.Object.Destroy(this);
        if(destroyGameObjectAfterRepeat){
            UnityEngine.Object.Destroy(gameObject);
        }
    }
    IEnumerator _DoAnimNoStop(){
        WaitForSeconds step=new WaitForSeconds(1.0f/fps);
        int index=0;
        while(true){
            // The index is advanced before drawing, so the first frame shown is cell 1 and cell 0
            // appears only after wrapping.
            index++;
            index%=totalCells;
            SetSpriteAnimation(index);
            yield return step;
        }
    }
 
    void SetSpriteAnimation(int index)
    {
        int u = index % colCount;
        int v = index / colCount;
        // Rows are counted down from the top because UV y starts at the bottom; with a 4x4 sheet,
        // index 5 gives u 1, v 1 and offset (0.25, 0.5).
        Vector2 offset=new Vector2((u+colNumber)*sizeX, 1.0f- sizeY - (v+rowNumber)*sizeY);        
        GetComponent<Renderer>().material.SetTextureOffset ("_MainTex", offset);
    }
}

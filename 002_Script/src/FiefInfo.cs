/*
 * Holds per-fief server times and folk counts, plus map markers that destroy themselves once play
 * starts with CFiefCollide loaded.
 */
using UnityEngine;

public class CFiefData
{
	public uint SendUpgradeTime;
	public uint SendProduceTime;
	public uint Folk;
	public uint LockFolk;
    uint[] BuildingIDs;
};

[ExecuteInEditMode]
public class FiefMapData : MonoBehaviour
{
    public int id;
    public int row;
    public int col;
    public string desc;
    public GameObject cityObject;
    GameObject cityRenderer;

    void Start()
    {
        // In the editor isPlaying is false, so markers stay in place for editing.
        if (Application.isPlaying && CFiefCollide.Loaded)
        {
            Destroy(this.gameObject);
        }
    }
}

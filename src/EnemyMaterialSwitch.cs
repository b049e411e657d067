/*
 * Swaps this object's renderer material at start based on the player's current chapter. Chapter2
 * uses the first array entry, Chapter3 uses the second, and any other chapter keeps the existing
 * material.
 */
using UnityEngine;

public class EnemyMaterialSwitch : MonoBehaviour
{

    public Renderer thisObjectMaterial;          //該物件的material
    public Material[] ObjectMaterial;            //換第幾章的material

    // Use this for initialization
    void Start()
    {
        thisObjectMaterial = GetComponent<Renderer>();

        if (PlayerSaveData.s_PlayerData.NowChapterID == (int)GameAllStageChapter.Chapter2)
        {
            thisObjectMaterial.material = ObjectMaterial[0];
        }
        else if (PlayerSaveData.s_PlayerData.NowChapterID == (int)GameAllStageChapter.Chapter3)
        {
            thisObjectMaterial.material = ObjectMaterial[1];
        }

    }

}

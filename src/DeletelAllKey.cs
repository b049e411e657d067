using UnityEngine;

public class DeletelAllKey : MonoBehaviour
{
	public bool OpenBool;


    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    void Update ()
	{
		if(OpenBool && Input.GetKey(KeyCode.Delete))
		{
			if(Input.GetKeyDown(KeyCode.A))
			{
                Debug.Log("DeleteAll");
                PlayerPrefs.DeleteAll();
			}
			else if(Input.GetKeyDown(KeyCode.I))
			{
                Debug.Log("DeleteItem");
                PlayerSaveData.s_PlayerData.OnClearItems();
			}
		}

	}

}

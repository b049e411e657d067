/*
 * Shows an enemy's name, level and HP bar. EnemyControl calls Init right after instantiating the
 * panel, which fills in the name and HP and marks it ready. Start runs afterwards and hides the
 * name and level; when attached to the enemy it also hides the HP bar and records the starting
 * camera distance. Each frame, an attached panel turns its parent to face the camera, while a
 * detached one copies HP from the status and hides itself at zero HP.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyInfoUI : MonoBehaviour {

    public EnemyControl m_Enemy;

    public Text textName;
    public Text textLv;

    public SliderBarUI uibarEnemyHp;

    private bool isInit;

    private Transform headPos;
    private float fStartDistance;
    private float fDistance;
    private float fFarCanSee = 20f;
    private float fNearCanSee = 5f;

    [SerializeField] private bool isAttachToEnemy = true;

    // Use this for initialization
    void Start () {

        if (isAttachToEnemy)
        {
            headPos = m_Enemy.headInfoPos;
            fStartDistance =Vector3.Distance(headPos.position, Camera.main.transform.position);

            uibarEnemyHp.gameObject.SetActive(false);
        }

        textName.gameObject.SetActive(false);
        textLv.gameObject.SetActive(false);
	}
    
    public void Init(EnemyControl enemy,bool isShowHp)
    {
        m_Enemy = enemy;
        EnemyStatus status = enemy.EnemyStatus;

        textName.text = status.nickname;

        uibarEnemyHp.SetMaxValue(status.fightAbi.max_hp);
        uibarEnemyHp.SetValue(status.fightAbi.hp);
        uibarEnemyHp.gameObject.SetActive(isShowHp);

        gameObject.SetActive(true);

        isInit = true;
    }
	// Update is called once per frame
	void Update () {

        // Nothing runs without a main camera or before Init.
        if(Camera.main == null)
        {
            return;
        }
        if (!isInit)
        {
            return;
        }

        if (isAttachToEnemy)
        {
            transform.parent.rotation = Camera.main.transform.rotation;
        }
        else
        {
            UpdateStatus(m_Enemy.EnemyStatus);
        }
	}

    private void Update2DInfo()
    {
        float dis = Vector3.Distance(headPos.position, Camera.main.transform.position);
        // Skips the update when the distance is within 0.05 of the last one.
        if (Extensions.AlmostEquals(fDistance, dis, 0.05f))
        {
            return;
        }
        fDistance = dis;
        // Scale shrinks as the distance grows past the start distance, clamped to 0.01 to 1, and
        // drops to 0 beyond 20 or within 5 units. With a start distance of 10, a distance of 16
        // gives 0.625 and a distance of 25 gives 0.
        float scale = fStartDistance / fDistance;

        if (scale > 1)
        {
            scale = 1;
        }
        else if (scale < 0.01f)
        {
            scale = 0.01f;
        }

        if (fDistance > fFarCanSee)
        {
            scale = 0;
        }
        else if(fDistance < fNearCanSee)
        {
            scale = 0;
        }
        else
        {
            Ray ray = Camera.main.ScreenPointToRay(headPos.position);
            if (ray.direction.normalized.Equals(Vector3.back))
            {
                scale = 0;
            }
        }
        transform.position = Camera.main.WorldToScreenPoint(m_Enemy.headInfoPos.position);
        transform.localScale = Vector3.one * scale;
    }
    private void UpdateStatus(EnemyStatus status)
    {
        if(status == null)
        {
            return;
        }
        
        // At zero HP the panel hides itself, but the bar values are still written.
        if(status.fightAbi.hp <= 0)
        {
            this.gameObject.SetActive(false);
        }
        uibarEnemyHp.SetMaxValue(status.fightAbi.max_hp);
        uibarEnemyHp.SetValue(status.fightAbi.hp);
    }
}

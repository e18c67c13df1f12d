/*
 * Runs step-by-step hints on the first three levels: an arrow over a creature or over a skill
 * button, and a pulsing selector sprite. Progress is held in curStage and advances on the
 * NotificationCenter messages "SetAbilityToManager" and "SelectLimpich". Each NextTutorialStage
 * drops the current arrow and lets SetupLevel place the next hint. Completions per level are saved
 * in PlayerPrefs, and Update waits for LoadTilemaps to report a level number before starting.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialController : MonoBehaviour {

	/// <summary>
	/// Counts 0 to 3 still show the tutorial; after the fourth completion the count is 4 and
	/// SetupLevel returns early.
	/// </summary>
	private const int SHOW_TUTORIAL_COUNT = 3;
	
	private int curLevel = -1;
	private	int curStage = -1;
	
	/// <summary>
	/// Six saved values: index level * 2 is the completion count of levels 0 to 2, and index level
	/// * 2 + 1 is the stage that level starts at.
	/// </summary>
	private int[] tutorialData;
	private GameObject arrow;
	/// <summary>
	/// -1 until Update has read the level number, then 0, so setup runs once per instance.
	/// </summary>
	private int initState = -1;
	/// <summary>
	/// for colored selection
	/// </summary>
	private List<SpriteRenderer> coloredSprites = new List<SpriteRenderer>();
	/// <summary>
	/// While set, Update searches each frame for a creature to point at.
	/// </summary>
	private bool bNeedCatchLimpich = false;
	/// <summary>
	/// limp to project
	/// </summary>
	private GameObject limpToSelect = null;
	
	void Awake () {
		NotificationCenter.DefaultCenter.AddObserver(this, "RestartLevel");
	}
	
	void RestartLevel()
	{
		destroyArrow();
	}
	
	// Use this for initialization
	void Start () {
		tutorialData = new int[6];
		// The keys are created and zeroed only once per device.
		if (!PlayerPrefs.HasKey("TutorialInit"))
		{
			PlayerPrefs.SetInt("T_0_0", 0);
			PlayerPrefs.SetInt("T_0_1", 0);
			PlayerPrefs.SetInt("T_1_0", 0);
			PlayerPrefs.SetInt("T_1_1", 0);
			PlayerPrefs.SetInt("T_2_0", 0);
			PlayerPrefs.SetInt("T_2_1", 0);
			PlayerPrefs.SetInt("TutorialInit", 1);
			PlayerPrefs.Save();
		}
		tutorialData[0] = PlayerPrefs.GetInt("T_0_0");
		tutorialData[1] = PlayerPrefs.GetInt("T_0_1");
		tutorialData[2] = PlayerPrefs.GetInt("T_1_0");
		tutorialData[3] = PlayerPrefs.GetInt("T_1_1");
		tutorialData[4] = PlayerPrefs.GetInt("T_2_0");
		tutorialData[5] = PlayerPrefs.GetInt("T_2_1");
		
		NotificationCenter.DefaultCenter.AddObserver(this, "SetAbilityToManager");
		NotificationCenter.DefaultCenter.AddObserver(this, "SelectLimpich");
	}
	
	void SaveTutorialState()
	{
		PlayerPrefs.SetInt("T_0_0", tutorialData[0]);
		PlayerPrefs.SetInt("T_0_1", tutorialData[1]);
		PlayerPrefs.SetInt("T_1_0", tutorialData[2]);
		PlayerPrefs.SetInt("T_1_1", tutorialData[3]);
		PlayerPrefs.SetInt("T_2_0", tutorialData[4]);
		PlayerPrefs.SetInt("T_2_1", tutorialData[5]);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Wraps the arrow in an empty parent scaled by 100 under the target; callers position that
	/// wrapper, and the wrapper is what gets destroyed later.
	/// </summary>
	GameObject createArrow(GameObject parent, int order)
	{
		GameObject arrowPref = Instantiate(Resources.Load("Prefabs/Objects/tutorial_arrow2")) as GameObject;
		arrowPref.GetComponent<SpriteRenderer>().sortingOrder = order;
		GameObject parentObj = new GameObject();
		arrowPref.transform.parent = parentObj.transform;
		parentObj.transform.parent = parent.transform;
		parentObj.transform.localScale = new Vector3(100f, 100f, 100f);
		return parentObj;
	}
	
	// Update is called once per frame
	void Update () {
		
		if (initState == -1 && LoadTilemaps.Instance.NumberLoadLevelInt != -1)
		{
			// NumberLoadLevelInt counts from 1, so curLevel 0 is level 1; higher levels leave
			// curStage at -1 and no hint is set up.
			curLevel = LoadTilemaps.Instance.NumberLoadLevelInt - 1;
			
			switch (curLevel)
			{
				case 0: curStage = tutorialData[1]; break;
				case 1: curStage = tutorialData[3]; break;
				case 2: curStage = tutorialData[5]; break;
			}
			
			if (curStage != -1)
			{
                SetupLevel(curLevel, curStage);
			}			
			initState = 0;
		}
		
		if (bNeedCatchLimpich)
		{
			GameObject first = GameObject.FindGameObjectWithTag("Limpich");
			if (first != null)
			{
                // Climbs to the outermost ancestor tagged Limpich, the same object SelectLimpich
                // compares against.
                while (first.transform.parent != null && first.transform.parent.gameObject != null && first.transform.parent.gameObject.CompareTag("Limpich")) 
				{					
					first = first.transform.parent.gameObject;
				}
                // The arrow must point at a creature that is alive, and on the third level one that
                // cannot fly; if none exist, the search repeats next frame.
                LimpichController firstScript = first.GetComponent<LimpichController>();
                if (curLevel == 2 || firstScript == null || firstScript._isDead)
                {
                    if (firstScript == null || firstScript.hasFlyAbility || firstScript._isDead)  // нужно ли проводить анализ 
                    {
                        first = null;
                        GameObject[] limps = GameObject.FindGameObjectsWithTag("Limpich");
                        // The last suitable creature in the array wins.
                        foreach (GameObject limp in limps)
                        {
                            LimpichController lscript = limp.GetComponent<LimpichController>();
                            if (lscript != null)
                            {
                                if ((curLevel != 2 || !lscript.hasFlyAbility) && (!lscript._isDead))
                                    first = limp;
                            }
                        }
                        // With no suitable creature, the flag stays set and the search runs again
                        // next frame.
                        if (first == null) return;
                    }
                }
				// The arrow hangs over the creature: the wrapper is scaled to 0.3, raised 0.7 and
				// turned 90°.
				GameObject arrow = createArrow(first,5);
				arrow.layer = LayerMask.NameToLayer("Default");
				arrow.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default");
				arrow.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
				arrow.transform.localPosition = new Vector3(0.03f, 0.7f, 0f);
				arrow.transform.Rotate(Vector3.back, 90f);
				setArrow(arrow);
				
				limpToSelect = first;
				
				bNeedCatchLimpich = false;
			}
		}
		
		// If the marked creature dies, its arrow is removed and a new target is searched for.
		if ((limpToSelect != null) && limpToSelect.GetComponent<LimpichController>()._isDead)
		{
			if (arrow != null)
			{
				Destroy(arrow);
				arrow = null;
			}
			bNeedCatchLimpich = true;
		}
		
		foreach (SpriteRenderer sprite in coloredSprites)
		{
			// With t = Time.fixedTime mod 3, kX = |0.2 − 0.4t / 3|: 0.2 at t = 0, 0 at t = 1.5 and
			// back to 0.2 at t = 3, so the selector's scale swings between base and base + 0.2.
			float kX = Mathf.Abs(0.2f - 0.4f * (Time.fixedTime - (int)(Time.fixedTime / 3) * 3) / 3f);
			float scaleX = 1;
			// The second level uses a narrower base width, matching the 0.6 scale SetupLevel gives
			// its selector.
			if (curLevel == 1)
			{
				scaleX = 0.6f;
			}
			sprite.transform.localScale = new Vector3(scaleX + kX, 1f + kX);
		}
	}
	
	/// <summary>
	/// Sets the ability to manager.
	/// </summary>
	/// <param name="notifi">Notifi.</param>
	private void SetAbilityToManager(Notification notifi)
	{
		AbilityType type = (AbilityType)notifi.data;
		// First level: choosing DigDown at stage 1 moves to stage 2, which ends that level's
		// tutorial.
		if (curLevel == 0 && curStage == 1 && (type == AbilityType.DigDown))
		{
			NextTutorialStage();
		}
		// On the second level, the stage advances when the wall ability is chosen.
		if (curLevel == 1 && curStage == 0 && type == AbilityType.Wall)
		{
			NextTutorialStage();
		}
		// Third level: choosing Fly at stage 0 starts the creature-marking stages.
		if (curLevel == 2 && curStage == 0 && type == AbilityType.Fly)
		{
			NextTutorialStage();
		}
	}
	
	void setArrow(GameObject _arrow)
	{
		if (arrow != null)
		{
			// Pauses the editor if an arrow is set while another is still held.
			Debug.Break();
		}
		arrow = _arrow;
	}
	
	public void destroyArrow()
	{
		if (arrow != null)
		{
			Destroy(arrow);
			arrow = null;
		}
	}
	
	void NextTutorialStage()
	{
		// The arrow goes before the stage changes, so SetupLevel can set a new one without
		// tripping the check in setArrow.
		destroyArrow();
		curStage++;
        SetupLevel(curLevel, curStage);
	}
	
	void SelectLimpich(Notification notifi)
	{
		GameObject obj = (GameObject)notifi.data;
		// Only stages that wait for a selection react: level 0 stage 0, level 1 stage 1, and level
		// 2 from stage 1 on.
		if ((curLevel == 0 && curStage == 0) || (curLevel == 1 && curStage == 1) || (curLevel == 2 && curStage > 0))
		{
                GameObject parent = obj;
                while (parent.transform.parent != null && parent.transform.parent.gameObject != null && parent.transform.parent.gameObject.CompareTag("Limpich"))
                {
                    parent = parent.transform.parent.gameObject;
                }
			// Only the creature the arrow marks counts. Clearing limpToSelect first keeps Update's
			// death check from reacting to it.
			if (limpToSelect == parent)
			{
				limpToSelect = null;
				NextTutorialStage();
			}
		}
	}
	
	void DestroyColored()
	{
		foreach (SpriteRenderer sprite in coloredSprites)
		{
			Destroy(sprite.gameObject);
		}
		coloredSprites.Clear();
	}
	
	/// <summary>
	/// Setups the level.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="stage">Stage.</param>
    void SetupLevel(int level, int stage)
    {
        if (level > 2) return;
        // tutorialData[level * 2] is that level's completion count.
        if (tutorialData[level * 2] > SHOW_TUTORIAL_COUNT) return;
        switch (level)
        {
            case 0:
                if (stage == 0)
                {
                    bNeedCatchLimpich = true;
                }
                if (stage == 1)
                {
                    GameObject skill = GameObject.Find("skill_0");
                    GameObject _arrow = createArrow(skill, 2);
                    _arrow.transform.localPosition = new Vector3(-150f, 0f, 0f);
                    _arrow.layer = LayerMask.NameToLayer("GUI");
                    setArrow(_arrow);

                    GameObject colorIcon = Instantiate(Resources.Load("Prefabs/Objects/TutSelector")) as GameObject;
                    colorIcon.transform.localPosition = new Vector3(5.8f, -1.2f, 0f);
                    coloredSprites.Add(colorIcon.GetComponent<SpriteRenderer>());
                }
                if (stage == 2)
                {
                    DestroyColored();
                    // Finishing increments the completion count and saves it at once.
                    tutorialData[0]++;
                    SaveTutorialState();
                }
                break;

            case 1:
                if (stage == 1)
                {
                    bNeedCatchLimpich = true;
                    GameObject colorIcon = Instantiate(Resources.Load("Prefabs/Objects/TutSelector")) as GameObject;
                    colorIcon.transform.localPosition = new Vector3(2.6f, -1.85f, 0f);
                    colorIcon.transform.localScale = new Vector3(0.6f, 1f);
                    coloredSprites.Add(colorIcon.GetComponent<SpriteRenderer>());
                }
                // Second level: stage 0 points at skill_1, and choosing Wall there moves to the
                // selection stage above.
                if (stage == 0)
                {
                    GameObject skill = GameObject.Find("skill_1");
                    GameObject _arrow = createArrow(skill, 2);
                    _arrow.transform.localPosition = new Vector3(-150f, 0f, 0f);
                    _arrow.layer = LayerMask.NameToLayer("GUI");
                    setArrow(_arrow);
                }
                if (stage == 2)
                {
                    DestroyColored();
                    tutorialData[2]++;
                    SaveTutorialState();
                }
                break;

            case 2:
                if (stage == 0)
                {
                    GameObject skill = GameObject.Find("skill_2");
                    GameObject _arrow = createArrow(skill, 2);
                    _arrow.transform.localPosition = new Vector3(-150f, 0f, 0f);
                    _arrow.layer = LayerMask.NameToLayer("GUI");
                    setArrow(_arrow);
                }
                // Stages 1 to 4 each wait for one marked creature to be selected, so the player
                // selects four before stage 5 records completion.
                if (stage > 0 && stage < 5)     // увеличить если больше надо показать уровней в туторе
                {
                    bNeedCatchLimpich = true;
                }
                if (stage == 5)
                {
                    tutorialData[4]++;
                    SaveTutorialState();
                }
                break;
        }
    }
}

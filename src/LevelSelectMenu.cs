/*
 * Builds the level select screen for the current chapter. That chapter's levels are sorted by
 * Index, cloned from a hidden template and laid out twelve to a panel. The panels go to a
 * horizontal snap scroller that reopens at the page saved in PlayerPrefs. Each node is a
 * LevelSelectMenuLevel showing the level number, lock state and stars, and it carries the level id
 * that OnLevelTapped reads back to load an unlocked level. isReady blocks taps until Start has
 * built the nodes and after a scene change has begun.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelectMenu : BaseMenu
{
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC FIELDS :                                      
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    public LocalizedText Text_Title;
    public Text Text_Stars;

    public GameObject BonusText;
    public GameObject PanelTemplate;
    public GameObject LevelTemplate;

    public HorizontalScrollSnap controller;

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PRIVATE FIELDS :                                     
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private Transform currentPanel;
    private bool isReady;

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC VIRTUAL FUNCTIONS :                           
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    protected override void OnAwake()
    {
        // Prepare the templates
        PanelTemplate.SetActive(false);
        LevelTemplate.SetActive(false);

        // The bonus text appears only in chapter 5, and only while some of its stars are still
        // uncollected.
        BonusText.SetActive(Player.CurrentChapter == 5 && Player.StarsCollectedForChapter(5) < Player.StarsAvailableForChapter(5));

        // The int returned by the Java call decides whether the banner call runs; any exception is
        // swallowed so the menu still opens.
        try
        {
            AndroidJavaClass asasClass = new AndroidJavaClass("com.jym.zjgs.mi.a");
            int su = asasClass.CallStatic<int>("b");
            if (su != 0)
            {
                AndroidJavaClass currentActivityClass = new AndroidJavaClass("edu.Ka");
                currentActivityClass.CallStatic("showKds", "banner", 6);
            }
        }
        catch (System.Exception)
        {
        }
    }

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PRIVATE VIRTUAL FUNCTIONS :                          
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private void Start()
    {
        CritterEscape.SetThemeToMain();

        // Set the title and stars per chapter
        int chapterId = Player.CurrentChapter;
        Text_Title.SetSource(CritterEscape.Chapters[chapterId].Name);
        Text_Stars.text = string.Format("{0} / {1}", Player.StarsCollectedForChapter(chapterId), Player.StarsAvailableForChapter(chapterId));

        // Initialize the SnapScrollRect
        int i = 0;
        foreach (var level in CritterEscape.Levels.Values.Where(l => l.ChapterId == chapterId).OrderBy(l => l.Index))
        {
            // A new panel starts before the 1st, 13th, 25th and later levels, so 30 levels fill
            // three panels of 12, 12 and 6.
            if (i % 12 == 0)
                currentPanel = CreatePanel();
            ++i;

            CreateLevelNode(level);
        }

        // Restores the last viewed page, defaulting to 1 when none is saved. StartPage is assigned
        // before Initialize runs.
        controller.StartPage = PlayerPrefs.GetInt("lsmp", 1);
        controller.Initialize();

        // Ready
        isReady = true;
    }

    private void OnDestroy()
    {
        // The page is stored under one key for all chapters, so the next chapter opened starts on
        // this same page number.
        PlayerPrefs.SetInt("lsmp", controller.TargetPage);
        PlayerPrefs.Save();
    }

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PRIVATE FUNCTIONS :                                  
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private Transform CreatePanel()
    {
        // Clones the panel template under the same parent, and resets scale and rotation, which
        // SetParent keeps in world space by default.
        GameObject go = Instantiate(PanelTemplate);
        go.SetActive(true);

        Transform t = go.transform;
        t.SetParent(PanelTemplate.transform.parent);
        t.localPosition = PanelTemplate.transform.localPosition;
        t.localScale = Vector3.one;
        t.localRotation = Quaternion.identity;
        return t;
    }

    private void CreateLevelNode(LevelMetadata level)
    {
        // Create the object
        GameObject go = Instantiate(LevelTemplate);
        go.SetActive(true);

        Transform t = go.transform;
        t.SetParent(currentPanel);  // The object is already at the 0,0,0 of the panel
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;
        t.localRotation = Quaternion.identity;

        // The level id is stored twice. The button component uses it for display, and SetId puts
        // it on the GameObject for OnLevelTapped to read back through GetId.
        go.GetComponent<LevelSelectMenuLevel>().Init(level.LevelId);
        go.SetId(level.LevelId);
    }

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // BUTTONS :                                            
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    public void OnButtonTapped_Back()
    {
        if (!isReady)
            return;
        isReady = false;
        SceneManager.LoadScene("UI_ChapterSelect");
    }

    public void OnLevelTapped(GameObject levelNode)
    {
        if (!isReady)
            return;
        // Locked levels only log a message. Loading an unlocked level clears isReady and destroys
        // this menu, so a second tap does nothing.
        if (Player.LevelUnlocked(levelNode.GetId()))
        {
            isReady = false;
            CritterEscape.LoadLevel(levelNode.GetId());
            Destroy(gameObject);
        }
        else
        {
            Debug.LogFormat("Level not unlocked");
        }
    }
}

//--==--==--==--==--==--==--==--==--==--==--==--==--==--
// LEVEL BUTTON CLASS :                                 
//--==--==--==--==--==--==--==--==--==--==--==--==--==--
public class LevelSelectMenuLevel : MonoBehaviour
{
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC FIELDS :                                      
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    public Text LevelText;
    public Image Locked;
    public Image Star1;
    public Image Star2;
    public Image Star3;

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PRIVATE FIELDS :                                     
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    private int id;

    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    // PUBLIC FUNCTIONS :                                   
    //--==--==--==--==--==--==--==--==--==--==--==--==--==--
    public void Init(int levelId)
    {
        // Cache the level id
        id = levelId;
        // Displays the level's Index within its chapter, not its LevelId.
        LevelText.text = CritterEscape.Levels[levelId].Index.ToString();

        // Check to see if the level is unlocked
        Locked.enabled = !Player.LevelUnlocked(id);

        // Check to see how many stars have been aquired
        int stars = Player.StarsCollectedForLevel(id);
        if (CritterEscape.Levels[levelId].ChapterId == 5)
        {
            // Challenge levels only have a single star and silver to visualize
            Star1.transform.parent.gameObject.SetActive(false);
            // Any stars at all light the single middle star.
            Star2.enabled = (stars > 0);
            Star3.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            // Update how many stars are available to highlight
            Star1.enabled = stars >= 1;
            Star2.enabled = stars >= 2;
            Star3.enabled = stars >= 3;
        }
    }
}

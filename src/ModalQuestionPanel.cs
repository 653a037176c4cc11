/*
 * Yes/no question dialog reached through the static currentBox, which Awake sets before hiding the
 * panel. Show stores the two callbacks and labels and resets the gamepad menu to its first item
 * for the given player. ClickYes and ClickNo close the panel first and then run their callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ModalQuestionPanel : MonoBehaviour
{
    public delegate void TooltipClickAction();

    public GamepadMenu activeMenu;

    TooltipClickAction yesAction;
    TooltipClickAction noAction;

    public Button yesButton;
    public Button noButton;

    public Text questionText;
    Text yesText;
    Text noText;

    public bool isOpen = false;

    bool important = false;

    public static ModalQuestionPanel currentBox;

    void Awake()
    {
        // Button labels are found once, from each button's child Text.
        yesText = this.yesButton.GetComponentInChildren<Text>();
        noText = this.noButton.GetComponentInChildren<Text>();
        currentBox = this;
        this.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Show(string _desc,string _yestext, string _notext, TooltipClickAction _yesAction, TooltipClickAction _noAction, int pnum = 0, bool _important = true)
    {
        isOpen = true;
        this.gameObject.SetActive(true);
        activeMenu.pNum = pnum;
        activeMenu.SetIndex(0);
        // Turning the menu object off and on makes Unity call its OnDisable and OnEnable, if it
        // defines them, after the index reset.
        activeMenu.gameObject.SetActive(false);
        activeMenu.gameObject.SetActive(true);

        yesAction = _yesAction;
        noAction = _noAction;
        questionText.text = _desc;
        yesText.text = _yestext;
        noText.text = _notext;
        important = _important;
    }

    public void ClickYes()
    {
        // Closing before the callback lets the callback open the panel again without being undone.
        this.Close();
        if (yesAction != null)
        {
            yesAction();
        }
    }

    public void ClickNo()
    {
        this.Close();
        if (noAction != null)
        {
            noAction();
        }
    }

    public void Close()
    {
        isOpen = false;
        this.gameObject.SetActive(false);
    }
}

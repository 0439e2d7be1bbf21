/*
 * Runs the upgrade panel, a row of tabs where the player spends saved money to raise the level of
 * one of the upgrades 0 to 2, while tab 3 opens an option panel instead. SelectMenu stores the
 * chosen tab in actualMenu and recolors the tab buttons, then RefreshIncrementalMenu redraws the
 * texts, buy buttons and badges from SaveManager. Prices and bonuses come from two animation
 * curves sampled at the saved level. EventManager callbacks slide the panel open or shut, and
 * other code reads the bonuses through GetIncrementalForce and the earning methods.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using mixpanel;

public class IncrementalManager : MonoBehaviour
{
    public static IncrementalManager Instance;

    public GameObject incrementalPanel;

    /// <summary>
    /// Read in step with incrementalMenu by index, so incrementalMenu needs at least as many
    /// entries as this array.
    /// </summary>
    public Button[] incrementalButton;
    public IncrementalMenu[] incrementalMenu;

    [Space]
    [Header("surface panel")]
    public Text text_actualMoney;
    public Text text_incrementalLvl;
    public Text text_incrementalTitle;
    public Text text_incrementalDescription;
    public Text text_incrementalPercent;
    public GameObject buyButtonActive;
    public GameObject buyButtonUnactive;
    /// <summary>
    /// Every text here gets the same value, the next-level price of the selected tab.
    /// </summary>
    public Text[] nextIncrementalPrice;
    public GameObject tutorial;

    public Image filigrane;

    /// <summary>
    /// Both curves are sampled at a level number, so their x axis is the upgrade level and not
    /// time.
    /// </summary>
    public AnimationCurve incremental_Price;
    public AnimationCurve incremental_Percent;

    public Color color_iconActive;
    public Color color_iconUnactive;

    public Color color_backActive;
    public Color color_backUnactive;

    public GameObject optionPanel;
    /// <summary>
    /// Starts at -1 so that the first SelectMenu(0) is not skipped as a repeat, and so that
    /// OnInitialize does not refresh before a tab exists.
    /// </summary>
    int actualMenu = -1;
    public int sizeYOpenedIphoneX = 170;
    public int sizeYOpened = 70;
    public int sizeYClosed = 20;


    void Awake()
    {
        Instance = this;

        EventManager.OnInitialize += OnInitialize;
        EventManager.OnStartGame += OnStartGame;
        EventManager.OnFinishGame += OnFinishGame;
        EventManager.OnGameOver += OnGameOver;

        // The y position is half the height, for example 35 for a height of 70; the tweens in
        // OnInitialize and OnStartGame keep the same relation.
        float sizeY = sizeYOpened;
        incrementalPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(incrementalPanel.GetComponent<RectTransform>().sizeDelta.x, sizeY);
        incrementalPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, sizeY / 2);

        tutorial.SetActive(false);
        optionPanel.SetActive(false);
    }
    private void OnDestroy()
    {
        EventManager.OnInitialize -= OnInitialize;
        EventManager.OnStartGame -= OnStartGame;
        EventManager.OnFinishGame -= OnFinishGame;
        EventManager.OnGameOver -= OnGameOver;
    }
    void Start()
    {

        SelectMenu(0);
        incrementalPanel.SetActive(true);
    }

    void OnInitialize()
    {
        Debug.Log(actualMenu + "         xxxxxxxxxxxxxx");
        if (actualMenu >= 0)
        {
            RefreshIncrementalMenu();
        }

        // Stops any open or close tween still running, so the new one does not compete with it for
        // size and position.
        incrementalPanel.GetComponent<RectTransform>().DOKill();
        float sizeY = sizeYOpened;
        incrementalPanel.GetComponent<RectTransform>().DOAnchorPosY(sizeY / 2, 1).SetEase(Ease.InOutQuint);
        incrementalPanel.GetComponent<RectTransform>().DOSizeDelta(new Vector2(incrementalPanel.GetComponent<RectTransform>().sizeDelta.x, sizeY), 1).SetEase(Ease.InOutQuint);
    }
    void OnStartGame()
    {
        incrementalPanel.GetComponent<RectTransform>().DOKill();
        // Dividing by 2f keeps the half-height position fractional, so a closed height of 21 gives
        // 10.5.
        incrementalPanel.GetComponent<RectTransform>().DOAnchorPosY(sizeYClosed / 2f, 1).SetEase(Ease.InOutQuint);
        incrementalPanel.GetComponent<RectTransform>().DOSizeDelta(new Vector2(incrementalPanel.GetComponent<RectTransform>().sizeDelta.x, sizeYClosed), 1).SetEase(Ease.InOutQuint);
    }
    void OnFinishGame()
    {

    }
    void OnGameOver()
    {

    }

    public void ShowOptionPanel()
    {
        // The option panel opens only while the game is waiting, so during play tab 3 selects but
        // shows nothing.
        if (GameManager.gamePhase != GamePhase.Waiting) return;
        optionPanel.SetActive(true);
    }


    public void SelectMenu(int _id)
    {
        optionPanel.SetActive(false);
        // Tab 3 still falls through, so it becomes the selected tab and RefreshIncrementalMenu
        // shows the option panel while the game waits.
        if (_id == 3)
        {
            ShowOptionPanel();

        }
        // Selecting the tab that is already active does no recoloring or refresh.
        if (_id == actualMenu) return;

        actualMenu = _id;

        for (int i = 0; i < incrementalButton.Length; i++)
        {
            if (i == actualMenu)
            {
                incrementalMenu[i].button.GetComponent<Image>().color = color_backActive;
                incrementalMenu[i].button.transform.GetChild(0).GetComponent<Image>().color = color_iconActive;
            }
            else
            {
                incrementalMenu[i].button.GetComponent<Image>().color = color_backUnactive;
                incrementalMenu[i].button.transform.GetChild(0).GetComponent<Image>().color = color_iconUnactive;
            }
        }
        RefreshIncrementalMenu();
    }
    void RefreshIncrementalMenu()
    {
        tutorial.SetActive(false);
        // Tab 3 has no upgrade data, so only the money text is updated before the option panel is
        // requested.
        if (actualMenu == 3)
        {
            text_actualMoney.text = SaveManager.GetMoney().ToString();
            ShowOptionPanel();
            return;
        }
        else
        {
            text_actualMoney.text = SaveManager.GetMoney().ToString();

            text_incrementalLvl.text = "等级." + SaveManager.GetIncrementalLevel(actualMenu);
            text_incrementalTitle.text = incrementalMenu[actualMenu].title;

            // Tab 1 shows two decimals because its bonus is small; with a curve value of 2 the
            // force is 6 + 6 × 0.02, which shows as 6.12, whereas the other tabs round to whole
            // numbers.
            string displayForce = actualMenu != 1 ? GetIncrementalForce((IncrementalItem)actualMenu).ToString("F0") : GetIncrementalForce((IncrementalItem)actualMenu).ToString("F2");

            text_incrementalDescription.text = displayForce + " " + incrementalMenu[actualMenu].description;

            // The percentage comes from the current level only, so it shows the bonus already
            // owned and not the next level's.
            text_incrementalPercent.text = "+ " + GetIncrementalPercent(actualMenu, 0).ToString("P0");

            filigrane.sprite = incrementalMenu[actualMenu].icon;

            if (CanBuy(actualMenu))
            {
                buyButtonActive.SetActive(true);
                buyButtonUnactive.SetActive(false);
            }
            else
            {
                buyButtonActive.SetActive(false);
                buyButtonUnactive.SetActive(true);
            }

            for (int i = 0; i < incrementalButton.Length; i++)
            {
                // A tab without a notification object is skipped; for tab 3, CanBuy is false, so
                // its badge stays hidden.
                if (incrementalMenu[i].notification)
                {
                    incrementalMenu[i].notification.SetActive(CanBuy(i));
                }
            }
            foreach (Text text in nextIncrementalPrice)
            {
                text.text = GetIncrementalPrice(actualMenu, 1).ToString();
            }
        }

        CheckFirstLevelToBuy();
    }
    private bool CanBuy(int _id)
    {
        // For ids of 3 and above the price is 0, so the money test always passes and it is the _id
        // < 3 test alone that makes them unbuyable.
        return SaveManager.GetMoney() >= GetIncrementalPrice(_id, 1) && _id < 3;
    }
    void CheckFirstLevelToBuy()
    {
        int highestLevel = 0;
        // Length - 1 leaves the last menu entry out of the search.
        for (int i = 0; i < incrementalMenu.Length - 1; i++)
        {
            highestLevel = highestLevel >= SaveManager.GetIncrementalLevel(i) ? highestLevel : SaveManager.GetIncrementalLevel(i);
        }
        // The tutorial only runs while no upgrade has gone past level 1.
        if (highestLevel > 1) return;

        for (int i = 0; i < incrementalMenu.Length - 1; i++)
        {
            if (CanBuy(i))
            {
                print("show how to buy your first lvl");
                tutorial.SetActive(true);
                // The one-step sequence calls GameManager.ShowTouchUI when DOTween completes it,
                // not immediately.
                DOTween.Sequence().AppendInterval(0.00001f).OnComplete(GameManager.ShowTouchUI);
                // If this picks another tab, SelectMenu refreshes again, which hides the tutorial
                // and then shows it again through this method; the second time SelectMenu gets the
                // same id and returns, so the chain stops.
                SelectMenu(i);
                break;
            }
        }
    }

    public void BuyIncrementalLevel()
    {
        Debug.Log(text_actualMoney.text + "          " + nextIncrementalPrice[0].text);
        // No money check is made here; the buy button is shown as active only when CanBuy holds
        // for the selected tab.
        SaveManager.SubMoney(GetIncrementalPrice(actualMenu, 1));
        SaveManager.AddIncrementalLevel(actualMenu);
        RefreshIncrementalMenu();
    }

    /// <summary>
    /// Samples the price curve at the saved level plus _addLvl and scales it by a per-upgrade
    /// factor. With level 2, _addLvl 1 and a curve value of 4.6 at x = 3, Convert.ToUInt64 rounds
    /// this to 5 and id 0 costs 20 × 5 = 100.
    /// </summary>
    UInt64 GetIncrementalPrice(int _id, int _addLvl)
    {
        switch (_id)
        {
            case 0:
                return 20 * Convert.ToUInt64(incremental_Price.Evaluate(SaveManager.GetIncrementalLevel(0) + _addLvl));
            case 1:
                return 30 * Convert.ToUInt64(incremental_Price.Evaluate(SaveManager.GetIncrementalLevel(1) + _addLvl));
            case 2:
                return 50 * Convert.ToUInt64(incremental_Price.Evaluate(SaveManager.GetIncrementalLevel(2) + _addLvl));
            default:
                return 0;
        }
    }


    /// <summary>
    /// The curve value is multiplied by a per-upgrade base, so for id 2 a curve value of 0.1 gives
    /// 0.5, which shows as 50 percent.
    /// </summary>
    float GetIncrementalPercent(int _id, int _addLvl)
    {
        float baseValue;
        switch (_id)
        {
            case 0:
                baseValue = Constants.incremental_maxspeedForceAdd;
                break;
            case 1:
                baseValue = 0.01f;
                break;
            case 2:
                baseValue = 5;
                break;
            default:
                baseValue = 1;
                break;
        }
        return incremental_Percent.Evaluate(SaveManager.GetIncrementalLevel(_id) + _addLvl) * baseValue;
    }

    /// <summary>
    /// Each force is its base plus the base times the current percent, so a percent of 0.5 on the
    /// earning base of 10 gives 15.
    /// </summary>
    public float GetIncrementalForce(IncrementalItem _id)
    {
        switch (_id)
        {
            case IncrementalItem.MaxSpeed:
                return Constants.incremental_maxspeedForceBase + Constants.incremental_maxspeedForceBase * GetIncrementalPercent(0, 0);
            case IncrementalItem.Acceleration:
                return 6 + 6 * GetIncrementalPercent(1, 0);
            case IncrementalItem.MoneyEarning:
                return 10 + 10 * GetIncrementalPercent(2, 0);
            default:
                return 0;
        }
    }

    public UInt64 GetIncrementalEarning()
    {
        // Varies the earning between 80 and 120 percent of the force and rounds it, so a force of
        // 10 yields 8 to 12.
        return Convert.ToUInt64(Mathf.RoundToInt(GetIncrementalForce(IncrementalItem.MoneyEarning) * UnityEngine.Random.Range(0.8f, 1.2f)));
    }
    public float GetIncrementalOfflineEarning()
    {
        return 0.03f * GetIncrementalForce(IncrementalItem.MoneyEarning);
    }
}

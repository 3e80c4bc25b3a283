/*
 * Drives one start-tool cell that runs in either a counted mode or an unlimited-timer mode, and
 * SetData must run first to pick the mode. In counted mode the cell shows a price when stock is
 * zero, otherwise a count or a selected mark. In unlimited mode the cell shows a countdown, which
 * Update refreshes once per second. When the countdown reaches zero, the cell drops back to
 * counted mode and reselects itself if stock remains. OnClick sends owned tools to cellClicked and
 * unowned ones to buyCall.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Potion.
/// </summary>
public class PotionXian : MonoBehaviour
{
	public GameObject itemIcon;
	private int id;
    public string icon;
	public CellClicked cellClicked;
    public CellClicked buyCall;
    private string potionName;
    public Text priceText;
    public GameObject numberInfo;
    public Text numberText;
    public GameObject selectedIcon;
    public GameObject coinsBgIcon;
    public GameObject bgGuang;
    public GameObject lastTimeBg;
    public Text lastTimeText;

    private bool bSelected = false;
    private int count = 0;
    /// <summary>
    /// True while an unlimited timer runs; it gates Update and decides how OnClick behaves.
    /// </summary>
    private bool bUnlimited = false;
    private float timer = 0;
    private bool bGuidance = false;
    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        if (!bUnlimited)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timer >= 1f)
        {
            // Subtracting one second instead of zeroing keeps the leftover fraction, e.g. 1.02
            // becomes 0.02, so ticks do not drift.
            timer -= 1f;
            refreshLastTime();
        }
    }
    /// <summary>
    /// Runs only while the countdown background is visible; ids 3, 4 and 5 read their own unlimited
    /// tool, and any other id leaves span at zero, which ends unlimited mode on the first refresh.
    /// </summary>
    private void refreshLastTime()
    {
        if (lastTimeBg.activeSelf)
        {
            System.TimeSpan span = new System.TimeSpan(0, 0, 0);
            if (id == 3) {
                span = UIUserDatasMgr.getUnlimitedToolLastTime(BrPropId.InfiBombHV2);
            }
            else if (id == 4) {
                span = UIUserDatasMgr.getUnlimitedToolLastTime(BrPropId.InfiBombArea2);
            }
            else if (id == 5) {
                span = UIUserDatasMgr.getUnlimitedToolLastTime(BrPropId.InfiBombColors);
            }

            // Each part is padded to two digits, e.g. 1 h 5 min 9 s shows as "01:05:09".
            string hourNum = string.Format("{0:D2}", span.Hours);
            string minitueNum = string.Format("{0:D2}", span.Minutes);
            string secondNum = string.Format("{0:D2}", span.Seconds);
            lastTimeText.text = hourNum + ":" + minitueNum + ":" + secondNum;
            // Zero time left switches to counted mode: with stock the potion is registered with
            // UIDatasMgr and shown selected, otherwise it is left unselected.
            if (span.Hours == 0 && span.Minutes == 0 && span.Seconds == 0) {
                bUnlimited = false;
                lastTimeBg.SetActive(false);

                bSelected = true;
                count = SaUiRewardMgr.Current.getCountByPropId((BrPropId)id);
                if (count > 0) {
                    UIDatasMgr.GetInstance().AddPotionById((BrPropId)id, false, false);
                    setSelected(bSelected);
                }
                else {
                    bSelected = false;
                }
                updateinfo();

            }
        }
    }

    /// <summary>
    /// Guidance forces counted mode. In counted mode, a tool with stock and a saved selection flag
    /// is preselected, except during guidance. In unlimited mode, the price, count and mark are
    /// hidden, and the glow and countdown are shown.
    /// </summary>
    public void SetData(BrPropId toolId, int num, bool guidance = false)
    {
        bGuidance = guidance;

        id = (int)toolId;
        // The icon object is renamed from the id, e.g. id 3 becomes "tool3".
        this.itemIcon.name = "tool" + id;
        // 判断是否是无限道具
        bUnlimited = UIUserDatasMgr.GetInstance().bIsUnlimited(toolId);
        if (guidance) {
            bUnlimited = false;
        }
        if (!bUnlimited) {
            this.itemIcon.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(toolId);
            this.priceText.text = UIUserDatasMgr.GetInstance().getToolPriceByToolId((int)toolId).ToString();
            int tempCount = SaUiRewardMgr.Current.getCountByPropId((BrPropId)id);
            if (!bGuidance && tempCount > 0 && UIUserDatasMgr.GetStartToolBSelected(id))
            {
                UIDatasMgr.GetInstance().AddPotionById((BrPropId)id, false, false);
                bSelected = true;
            }
            this.updateinfo();
        }
        else {
            coinsBgIcon.SetActive(false);
            numberInfo.SetActive(false);
            selectedIcon.SetActive(false);

            bgGuang.SetActive(true);
            lastTimeBg.SetActive(true);
            refreshLastTime();
            bSelected = true;
        }
    }

    /// <summary>
    /// Reloads stock into count; with stock the price background hides and the selection state is
    /// redrawn, and with none only the price background stays visible.
    /// </summary>
    public void updateinfo()
    {
        count = SaUiRewardMgr.Current.getCountByPropId((BrPropId)id);
        if (count > 0) {
            this.coinsBgIcon.SetActive(false);
            setSelected(bSelected);
        }
        else {
            this.coinsBgIcon.SetActive(true);
            numberInfo.SetActive(false);
            selectedIcon.SetActive(false);
        }
    }
    /// <summary>
    /// The unselected branch writes the cached count into numberText, so count must already be
    /// loaded by updateinfo or refreshLastTime.
    /// </summary>
    public void setSelected(bool bSel)
    {
        bSelected = bSel;
        if (bSelected)
        {
            numberInfo.SetActive(false);
            selectedIcon.SetActive(true);
            bgGuang.SetActive(true);
        }
        else
        {
            bgGuang.SetActive(false);
            numberInfo.SetActive(true);
            numberText.text = count.ToString();
            selectedIcon.SetActive(false);
        }
    }

    public void setBSelected(bool bSel)
    {
        bSelected = bSel;
    }
    public bool getBSelected()
    {
        return bSelected;
    }
    /// <summary>
    /// In counted mode a click with stock notifies cellClicked and toggles selection; without stock
    /// it calls buyCall and then rereads the stock.
    /// </summary>
    public void OnClick()
    {
        if (!bUnlimited)
        {
            SaUIMgr.Current.PlayButtonSound();
            if (count > 0 && cellClicked != null)
            {
                cellClicked(id);
                setSelected(!bSelected);
            }
            else
            {
                if (buyCall != null)
                {
                    buyCall(id);
                    updateinfo();
                }
            }
        }
        else if(bGuidance)
        {
            if (cellClicked != null)
            {
                SaUIMgr.Current.PlayButtonSound();
                cellClicked(id);
            }
        }
    }

    /// <summary>
    /// Callers receive the cell's tool id, not a position in a list.
    /// </summary>
    public delegate void CellClicked(int index);
}

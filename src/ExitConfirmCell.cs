/*
 * Fills one task row of the exit-confirm list from a UITaskProgress: a left task icon, a right
 * reward icon and a count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitConfirmCell : UITableViewCell
{
    public GameObject icon; // 任务--收集 左图标
    public GameObject iconObj;
    public GameObject rewardIcon; // 任务--收集 右图标
    public GameObject rewardObj;
    public Text collectText;	// 任务--收集 左边 - 进度数值
    public Text totalText;	  // 任务--收集 总完成度
    public Text tipText;    // 任务--右边图标的个数

    public void SetTaskData(UITaskProgress cellData)
    {
        collectText.text = string.Empty;
        totalText.text = string.Empty;
        // Each icon prefers a sprite, sized to its native size. Failing that, the given object is
        // moved under the container at the placeholder's position and the placeholder is hidden.
        // With neither, the sprite is cleared.
        if (cellData.taskIcon != null)
        {
            icon.GetComponent<Image>().sprite = cellData.taskIcon;
            icon.GetComponent<Image>().SetNativeSize();
        }
        else if (cellData.taskIconObject)
        {
            cellData.taskIconObject.transform.SetParent(iconObj.transform);
            cellData.taskIconObject.transform.localPosition = icon.transform.localPosition;
            icon.SetActive(false);
        }
        else
        {
            icon.GetComponent<Image>().sprite = null;
        }

        if (cellData.taskProgressIcon != null)
        {
            rewardIcon.GetComponent<Image>().sprite = cellData.taskProgressIcon;
            rewardIcon.GetComponent<Image>().SetNativeSize();
            // The "x" count is written only in the sprite branch, and a count of 1 clears it in
            // every case.
            tipText.text = "x" + cellData.nums.ToString();
        }
        else if (cellData.taskProgressIconObject)
        {
            cellData.taskProgressIconObject.transform.SetParent(rewardObj.transform);
            cellData.taskProgressIconObject.transform.localPosition = rewardIcon.transform.localPosition;
            rewardIcon.SetActive(false);
        }
        else
        {
            rewardIcon.GetComponent<Image>().sprite = null;
        }

        if (cellData.nums == 1)
            tipText.text = string.Empty;
    }
}

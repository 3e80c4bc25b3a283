/*
 * Panel for choosing the current pet, listing pets in a UITableView that it feeds as data source
 * and delegate. Start builds the list once from all pets, keeping those whose id does not exceed
 * the stage id for the highest level, and maps the stored pet id to a row. Each cell's callback
 * saves the new choice, reloads the table and closes the panel after 0.6 s, and closing runs the
 * shared exit animation before destroying the panel. isClose separates a user close from a close
 * that follows a choice.
 */
using DG.Tweening;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ChoicePetPanel : MonoBehaviour, UITableViewDataSource, UITableViewDelegate
{
    public closeBack close;
    public RectTransform rcPanel;
    public GameObject choicePrefab;
    public UITableView tableview;
    private List<PetModel> allPetChoiceData; // 所有宠物选择界面数据
    int currentSelectIndex;
    public bool isClose = true;

    private void Awake()
    {
        // Set in Awake so the table has its source and delegate before any Start asks it for
        // cells.
        tableview.Datasource = this;
        tableview.Delegate = this;
    }

    void Start()
    {
        if (allPetChoiceData == null)
        {
            allPetChoiceData = new List<PetModel>();
            List<PetModel> temp = UIDatasMgr.GetInstance().GetAllPetsDatas();
            foreach (var item in temp)
            {
                if (item.id <= UIUserDatasMgr.GetStageIdByLevel(UIDatasMgr.GetInstance().GetMaxLevel()))//小等于接下来解锁的宠物等级
                {
                    allPetChoiceData.Add(item);
                }
            }
        }
        // Assumes pet id n sits at row n-1; for example, a stored pet id of 3 selects row 2.
        currentSelectIndex = UIUserDatasMgr.GetCurrentChoicePetId() - 1;
    }

    private void Update()
    {

    }

    void test()
    {

    }

    #region 动画
    public void ClosePanel()
    {
        // The close sound plays only when closing was not set off by a choice; after a choice the
        // close callback runs instead.
        if (isClose)
        {
            SaSFX.Current.PlayButtonClose();
        }
        rcPanel.GetComponent<FullScreenListAnimation>().PalyEixtAnimation();
        // The handler is set after the exit animation starts; it runs when the last cell finishes
        // fading, then destroys the panel.
        rcPanel.GetComponent<FullScreenListAnimation>().finishCall = () =>
        {
            Destroy(gameObject);
            if (null != close && isClose == false)
                close();
        };
    }
    #endregion

    #region 界面数据

    public void OnScrollChanged(Vector2 pos)
    {

    }


    public float HeightForIndex(UITableView tableview, int index)
    {
        // Every row uses the prefab's height.
        return choicePrefab.GetComponent<RectTransform>().rect.height;
    }

    public uint NumberOfCells(UITableView tableview)
    {
        return (uint)allPetChoiceData.Count;
    }

    public UITableViewCell CellForIndex(UITableView tableview, int index)
    {
        ChoiceCell cells = tableview.DequeueReusableCell() as ChoiceCell;

        if (null == cells)
        {
            GameObject newCellObject = GameObject.Instantiate(choicePrefab, transform.position, transform.rotation);
            cells = (ChoiceCell)newCellObject.GetComponent<ChoiceCell>();
        }
        int currentMaxStage = UIUserDatasMgr.GetMaxStage();
        // A pet is shown unlocked when its id is at most the highest stage reached.
        cells.SetData(allPetChoiceData[index], allPetChoiceData[index].id <= currentMaxStage);
        cells.SetSelected(index == currentSelectIndex);
        // The closure reads cells.index at click time, so it compares the clicked cell's row with
        // the current selection.
        cells.callBack = (int id) =>
        {
            SaSFX.Current.PlayButtonSound();

            if (currentSelectIndex != cells.index)
            {
                
                UIUserDatasMgr.SetCurrentChoicePetId(id);
                currentSelectIndex = cells.index;
                // Reloading redraws every visible cell so only the new row shows the check mark.
                tableview.ReloadData();
            }
            isClose = false;
            
            // The delay lets the selection animation be seen before the panel leaves.
            Invoke("ClosePanel", 0.6f);

        };



        return cells;
    }

    #endregion
}

/*
 * A clickable potion item. SetData loads its sprite from Resources under UI/Sprites/Potion using
 * the model's icon name and copies the model's id and name; OnClick passes that id to cellClicked
 * when a handler is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixberex;
using DG;

public class Potion : MonoBehaviour
{

    public GameObject itemIcon;
    public int id;//当前药水id
    public string icon;//药水图片资源
    public CellClicked cellClicked;//回调函数
    public string potionName;

    public delegate void CellClicked(int index);


    private void Start()
    {
      
    }

    public void SetData(PotionModel pot)
    {
        itemIcon.GetComponent<Image>().sprite = Resources.Load("UI/Sprites/Potion/" + pot.icon, typeof(Sprite)) as Sprite;
        id = pot.id;
        potionName = pot.name;
        itemIcon.name = pot.name;
    }

    public void OnClick()
    {
        if (cellClicked != null)
        {
            cellClicked(id);
        }
    }
}

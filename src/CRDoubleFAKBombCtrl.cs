/*
 * Spreads a blast outward from this object's position in ten rings. Ring i covers board cells
 * whose top element lies between (i-1) and (i+1) element sizes away. A visit flag keeps a cell
 * from being hit by more than one of these overlapping rings. Elements that qualify get a delayed
 * shake, and the last such element is kept in lastElement. The rest get the break effect at once.
 * If none qualify, the game's DFKDestory is scheduled after half a second.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class CRDoubleFAKBombCtrl : MonoBehaviour
{
    [HideInInspector]
    public GIElement lastElement;

    public void InitCtrl()
    {
        lastElement = null;
        bool[,] visitFlag = new bool[GData.ROWS, GData.COLS];
        for (int row = 0; row < GData.ROWS; row++)
        {
            for (int col = 0; col < GData.COLS; col++)
            {
                visitFlag[row, col] = false;
            }
        }
        for (int i = 1; i <= 10; i ++)
        {
            // Example: ring 3 waits 1.4 seconds and covers distances from 2 to 4 element sizes.
            float delayTime = (i - 1) * 0.7f;
            float rMax = GData.scaledElemSize * (i + 1);
            float rMin = GData.scaledElemSize * (i - 1);

            for (int row = 0; row < GData.ROWS; row++)
            {
                for (int col = 0; col < GData.COLS; col++)
                {
                    List<GIElement> listElements = CRMgrGame.Instance.elements[row][col];
                    if(listElements != null && listElements.Count > 0)
                    {
                        GIElement element = listElements[0];
                        // Every non-empty cell's top element gets Rainbow2 on every ring pass,
                        // even when it lies outside the current band.
                        element.vanishByType = BombVanishType.Rainbow2;
                        float r = Vector2.Distance(element.transform.position, this.transform.position);
                        // Bands overlap by two element sizes, so a cell in the overlap is taken by
                        // the inner ring first.
                        if(!visitFlag[row, col] && r <= rMax && r >= rMin)
                        {
                            visitFlag[row, col] = true;

                            // Pieces with a gElement always qualify. Covers qualify only at life
                            // 1, and wood/ice/soil also needs type 0. Only the first component
                            // found, in the order zhenzi, wood/ice/soil, meadow, is checked.
                            bool needAddEndList = false;
                            if(element.gElement != null)
                            {
                                needAddEndList = true;
                                element.gElement.isShowClearParticle = false;
                            }else
                            {
                                CRGZhenzi zz = element.GetComponent<CRGZhenzi>();
                                CRGWoodIceSoil iceWood = element.GetComponent<CRGWoodIceSoil>();
                                CRGMeadow meadow = element.GetComponent<CRGMeadow>();
                                if(zz != null)
                                {
                                    needAddEndList = zz.life == 1;
                                }else if(iceWood != null)
                                {
                                    needAddEndList = iceWood.life == 1 && iceWood.type == 0;
                                }else if(meadow != null)
                                {
                                    needAddEndList = meadow.life == 1;
                                }
                            }

                            if (needAddEndList) 
                            {
                                element.ShakeProcessIndDoubbleFAKBomb(delayTime);
                                // Cells are scanned ring by ring, then row, then column, so
                                // lastElement ends as the last qualifying cell of the outermost
                                // ring that had one.
                                lastElement = element;
                            }else
                            {
                                element.BrokeEffectProcess(element, false, false);
                            }
                        }
                    }
                }
            }
        }
        // The fallback fires only when no element got the shake, so some other path must handle
        // DFKDestory otherwise.
        if(lastElement==null)
        {
            CRMgrGame.Instance.DelayExecute(0.5f, CRMgrGame.Instance.DFKDestory);
        }
    }
}

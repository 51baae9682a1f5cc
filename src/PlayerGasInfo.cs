/*
 * Holds the player's gas inventory as a list of GasType entries kept sorted by density. It mirrors
 * that list as one ball per entry under GasRoot and as the colour of the paoPao image. The list
 * starts full of O2, with O2 selected. InputGas, RemoveGas and both selection methods re-sort the
 * list, and RefreshPaoPao looks each type's colour up in GameManager's GasMap, so every type used
 * needs an entry there.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class PlayerGasInfo : MonoBehaviour
{

    public Transform GasRoot; // 气体球的父节点

    public int MaxGasCapacity;

    public List<GasType> gasList;// 装载着的气体类型

    public Image paoPao;

    public GasType curGasType;// 当前吹出的气体 

    // 初始化
    public void Start()
    {
        gasList = new List<GasType>();
        for (int i = 0; i < this.MaxGasCapacity; i++)
        {
            gasList.Add(GasType.O2);
        }
        curGasType = GasType.O2;
        SortGas();
        
    }

    private void Update()
    {
    }

    /// <summary>
    ///  刷新当前吹气球的颜色
    /// </summary>
    public void RefreshPaoPao()
    {
        if(this.curGasType == GasType.None)
        {
            if(this.gasList.Count > 0)
            {
                this.curGasType = this.gasList[0];
                paoPao.color = Singleton<GameManager>.Instance.GasMap[this.curGasType].Color;
            }
            else
            {
                paoPao.color = Color.white;
            }
        }
        else
        {
            paoPao.color = Singleton<GameManager>.Instance.GasMap[this.curGasType].Color;
        }
    }

    // 切换为下一个
    public void ChooseNextGas()
    {
        SortGas();
        if (this.curGasType == GasType.None)
        {
            if(this.gasList.Count > 0)
            {
                this.curGasType = this.gasList[0];
            }
            return;
        }
        // 无气体则 None
        if (this.gasList.Count == 0)
        {
            this.curGasType = GasType.None;
            return;
        }
        else
        {
            // The walk starts at the first entry of the current type and moves forward with
            // wrap-around until it reaches a different type. In [O2, O2, X] with O2 current, it
            // visits 0 and 1, then stops at 2 and picks X. If every entry is the current type, the
            // loop returns to the start and the selection stays the same.
            int index = gasList.FindIndex(item => item == this.curGasType);
            GasType nextGasType = GasType.None;
            if (index < 0)
            {
                index = 0;
                nextGasType = this.gasList[index];
            }
            else
            {
                int startIndex = index;
                do
                {
                    if (this.gasList[index] != curGasType)
                    {
                        nextGasType = this.gasList[index];
                        break;
                    }
                    index = (index + 1) % this.gasList.Count;
                } while (startIndex != index);
                nextGasType = this.gasList[index];
            }

            this.curGasType = nextGasType;
            RefreshPaoPao();
        }
    }



    // 切换为上一个
    public void ChooseLastGas()
    {
        SortGas();
        if (this.curGasType == GasType.None)
        {
            if (this.gasList.Count > 0)
            {
                this.curGasType = this.gasList[0];
            }
            return;
        }
        // 无气体则 None
        if(this.gasList.Count == 0)
        {
            this.curGasType = GasType.None;
            return;
        }
        else
        {
            int index = gasList.FindIndex(item => item == this.curGasType);
            GasType nextGasType = GasType.None;
            if (index < 0)
            {
                index = 0;
                nextGasType = this.gasList[index];
            }
            else
            {
                int startIndex = index;
                do
                {
                    if (this.gasList[index] != curGasType)
                    {
                        nextGasType = this.gasList[index];
                        break;
                    }
                    // Adding Count - 1 before the modulo steps back one place without going
                    // negative: from index 0 in a list of 3 it moves to (0 + 2) % 3 = 2.
                    index = (index + this.gasList.Count - 1) % this.gasList.Count;
                } while (startIndex != index);
                nextGasType = this.gasList[index];
            }

            this.curGasType = nextGasType;
            RefreshPaoPao();
        }
    }


    //增加气体
    public bool InputGas(GasType gas)
    {
        // A full inventory rejects the gas and returns false; otherwise the new entry is sorted
        // into place and shown.
        if(gasList.Count >= MaxGasCapacity)
        {
            return false;
        }

        gasList.Add(gas);
        SortGas();
        RefreshPaoPao();
        return true;
    }

    // 消耗气体
    public bool RemoveGas()
    {
        if(this.curGasType == GasType.None)
        {
            return false;
        }
        //移除当前
        int index = gasList.FindIndex(item => item == this.curGasType);
        // Removes the first entry of the current type. If none of that type remains, ChooseNextGas
        // picks the first entry of the re-sorted list, or None once the list is empty, which
        // RefreshPaoPao shows as white.
        this.gasList.RemoveAt(index);
        index = gasList.FindIndex(item => item == this.curGasType);

        // 将新的index的值赋给curGas
        if(index == -1)
        {
            ChooseNextGas();
        }
        SortGas();
        RefreshPaoPao();
        return true;
    }

    // 增加气体槽(暂时没实现)
    public void AddMaxGas()
    {
    }


    public int GetGasNum()
    {
        return gasList.Count;
    }

    /// <summary>
    /// 气体排序并生成气泡球
    /// </summary>
    public void SortGas()
    {
        // 排序
        this.gasList.Sort((g1, g2) =>
        {
            // Lower GasDensity sorts first, so the lightest gases sit at the start of the list and
            // their balls are created first.
            Gas G1 = Singleton<GameManager>.Instance.GasMap[g1];
            Gas G2 = Singleton<GameManager>.Instance.GasMap[g2];
            if (G1.GasDensity < G2.GasDensity)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        });
        
        //拍平
        for (int i = 0; i < GasRoot.childCount; ++i)
        {
            // Unity's Destroy takes effect at the end of the frame, so childCount does not shrink
            // during this loop and every old ball is removed before the new ones show.
            Destroy(GasRoot.GetChild(i).gameObject);
        }

        //填充
        for (int i = 0; i < gasList.Count; ++i)
        {
            GameObject.Instantiate(Singleton<GameManager>.Instance.GasMap[gasList[i]].GasObject, GasRoot);
        }
    }


}

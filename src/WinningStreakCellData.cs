/*
 * Carries one row cell's position, level, cap and reward props.
 */
using System.Collections.Generic;
using UnityEngine;
public class WinningStreakCellData
{
    public int index;

    public int level;

    public int maxLevel;

    public List<BrProp> prop;
}

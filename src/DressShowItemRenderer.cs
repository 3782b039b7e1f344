/*
 * Spreads a list of DressShowData across this row's tiles in order and clears the tiles past the
 * list's end. For example, 2 items on a 3-tile row give tiles 0 and 1 their data and tile 2 null.
 */
using ValsaNor;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DressShowItemRenderer : ItemRenderer {

    public DressShowItemTile[] tiles;

    public override object data
    {
        get
        {
            return base.data;
        }
        set
        {
            base.data = value;
            List<DressShowData> list = value as List<DressShowData>;
            for (int i = 0; i < tiles.Length; i++)
            {
                if (i < list.Count)
                    tiles[i].SetData(list[i]);
                else
                    tiles[i].SetData(null);
            }
        }
    }
}

/*
 * Orders ListView items for column sorting. With SortOrder.None it restores the order kept as an
 * int in each item's Tag. Otherwise it compares one column, as numbers when the column Tag is "N"
 * or as text, and negates the result for Descending.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace D77Manager
{
    /// <summary>
    /// リストビューの並べ替え
    /// (列の Tag が "N" の時は数値で、SortOrder.None の時はアイテムの Tag (読込順) で並べる)
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        private int column;         // 並べ替える列
        private object tag;         // 列の Tag
        private SortOrder order;    // 並べ替え順序

        public ListViewItemComparer(int column, object tag, SortOrder order)
        {
            this.column = column;
            this.tag = tag;
            this.order = order;
        }

        public int Compare(object x, object y)
        {
            ListViewItem itemX = (ListViewItem)x;
            ListViewItem itemY = (ListViewItem)y;
            int result;

            // None ignores the column entirely, and an item whose Tag is not an int sorts as 0.
            if (order == SortOrder.None)
            {
                return (itemX.Tag is int ? (int)itemX.Tag : 0).CompareTo(itemY.Tag is int ? (int)itemY.Tag : 0);
            }
            if ("N".Equals(tag))
            {
                result = GetNumber(itemX).CompareTo(GetNumber(itemY));
            }
            else
            {
                result = string.Compare(GetText(itemX), GetText(itemY));
            }
            return order == SortOrder.Descending ? -result : result;
        }

        private string GetText(ListViewItem item)
        {
            return column < item.SubItems.Count ? item.SubItems[column].Text : "";
        }

        private long GetNumber(ListViewItem item)
        {
            long number;
            // A sub-item whose Tag holds an int is used as it is. Otherwise the text is parsed
            // with commas removed, so "1,234" gives 1234, and an unparsable cell or a column past
            // the item's sub-items gives 0.
            if (column < item.SubItems.Count && item.SubItems[column].Tag is int)
            {
                return (int)item.SubItems[column].Tag;
            }
            return long.TryParse(GetText(item).Replace(",", ""), out number) ? number : 0;
        }
    }
}

/*
 * Carries a sort member path, a ListSortDirection and a callback that takes a ColumnInfo, all as
 * plain settable properties.
 */
using System;
using System.ComponentModel;

namespace CustomElements.Behaviors.Models
{
    public class ColumnInfo
    {
        #region - Parametry -

        public string SortMemberPath { get; set; }

        public ListSortDirection SortDirection { get; set; }

        public Action<ColumnInfo> ColumnAction { get; set; }
        #endregion
    }
}

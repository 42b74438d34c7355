/*
 * Sorts list view rows by the ProductInfo in each row's Tag, using a column and direction set at
 * construction.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace SoftwareUpdate
{
	// orders the product rows by a column, ties by name
	public class ProductListComparer : IComparer
	{
		private int mColumn;
		private bool mAscend;

		public ProductListComparer(int column, bool ascend)
		{
			mColumn = column;
			mAscend = ascend;
		}

		public int Compare(object x, object y)
		{
			ProductInfo a = (ProductInfo)((ListViewItem)x).Tag;
			ProductInfo b = (ProductInfo)((ListViewItem)y).Tag;
			int result = 0;

			// Checkbox columns compare b to a, so checked rows lead when ascending.
			if (mColumn == (int)ManagerForm.ColumnIndex.kEnableColumnIdx)
				result = b.mCheckEnable.CompareTo(a.mCheckEnable);
			else if (mColumn == (int)ManagerForm.ColumnIndex.kDownloadColumnIdx)
				result = b.mCheckDownload.CompareTo(a.mCheckDownload);
			// Other columns stay zero here, so they sort by name alone.
			if (result == 0)
				result = String.Compare(a.mName, b.mName, StringComparison.CurrentCultureIgnoreCase);

			return mAscend ? result : -result;
		}
	}
}

/*
 * Shows the products of a native host, reached through a raw ManagerInterface pointer, as a
 * filterable list, and sends the user's enable and download choices back to the host. The
 * constructor loads localized strings into static fields and builds the controls. LoadProducts
 * then copies every host ProductRecord into a ProductInfo in mInfoCache, keyed by Guid, and counts
 * the ones checked for download. UpdateProducts rebuilds the visible rows from that cache. Each
 * row's Tag is the cached object itself, so choices survive filtering and sorting.
 * mSuppressSearchCategoryInteraction stops the search box's TextChanged handler from rebuilding
 * the list again while code is already changing the filters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using std;
using ManagedUtilities;

namespace SoftwareUpdate
{
	public partial class ManagerForm : Form
	{
		/// <summary>
		/// The host pointer is kept and dereferenced by every host call, so the ManagerInterface it
		/// points to must outlive the form. LoadStrings must run before the category items are
		/// added, because those items are the group strings that UpdateProducts compares against.
		/// </summary>
		unsafe public ManagerForm(ManagerInterface* host, int lcid, bool allowSettings)
		{
			mHost = host;
			mAllowSettings = allowSettings;
			// The strings live in static fields, so each new form overwrites them for every open
			// form.
			LoadStrings(lcid);
			InitializeComponent();
			// Without the settings permission the schedule button stays disabled.
			mSchedule.Enabled = mAllowSettings;
			// The text of these two items is what UpdateProducts matches against the selected
			// category.
			mCategoryList.Items.Add(kAppGroup);
			mCategoryList.Items.Add(kExtGroup);
			LoadProducts();
			// Passing false clears any category selection, so the first view shows every product
			// that passes the still-empty search.
			UpdateProducts(false);
		}

		private static void LoadStrings(int lcid)
		{
			ResourceStringLoader loader = new ResourceStringLoader(lcid, kStringResource);
			kDownloadPluralText = loader.LoadString("kDownloadPluralText");
			kDownloadSingleText = loader.LoadString("kDownloadSingleText");
			kUpdateText = loader.LoadString("kUpdateText");
			kAppGroup = loader.LoadString("kAppGroup");
			kExtGroup = loader.LoadString("kExtGroup");
			kInstallDownload = loader.LoadString("kInstallDownload");
			kUpdateDownload = loader.LoadString("kUpdateDownload");
			kQueuedDownload = loader.LoadString("kQueuedDownload");
			kEnableColumn = loader.LoadString("kEnableColumn");
			kProductColumn = loader.LoadString("kProductColumn");
			kDownloadColumn = loader.LoadString("kDownloadColumn");
		}

		unsafe private void LoadProducts()
		{
			// A fresh cache and zeroed counters mean any choices made before a reload are replaced
			// by the host's current values.
			mInfoCache = new Dictionary<Guid, ProductInfo>();
			mNumDownloads = 0;
			mDownloadSize = 0;
			int count = mHost->GetProductCount();
			for (int i = 0; i < count; i++)
			{
				ProductRecord product;
				mHost->GetProduct(i, &product);
				// The converted Guid is the cache key, so a later product with the same id
				// replaces the earlier entry.
				Guid id = ConvertUtil.FromGUID(&product.mId);
				ProductInfo info = new ProductInfo(&id, new string(product.mName), product.mIsApp,
					product.mHasEnable, product.mHasDownload, product.mCheckEnable,
					product.mCheckDownload, product.mIsInstalled, product.mSupportFlags,
					product.mIsNew, product.mSize);
				mInfoCache[id] = info;
				// Only products the host already marked for download are tallied. For example,
				// checked sizes of 1048576 and 524288 give mNumDownloads 2 and mDownloadSize
				// 1572864.
				if (info.mCheckDownload)
				{
					mNumDownloads++;
					mDownloadSize += info.mSize;
				}
			}
			UpdateDownloadText();
			// The host reports the last check in seconds, which are converted to a date and placed
			// into the localized format string.
			mUpdateLabel.Text = String.Format(kUpdateText, ConvertUtil.FromTime64Secs(mHost->GetLastCheckTime()));
		}

		/// <summary>
		/// When byCategory is true the search text is cleared; when false the category selection is
		/// cleared. As a result only one of the two filters is ever in effect.
		/// </summary>
		protected void UpdateProducts(bool byCategory)
		{
			if (byCategory)
				mSearch.Text = "";
			else
				mCategoryList.SelectedItems.Clear();

			// With no category selected this is null, so neither category test below skips
			// anything.
			string category = mCategoryList.SelectedItems.Count > 0 ? mCategoryList.SelectedItems[0].Text : null;
			mProductList.BeginUpdate();
			mProductList.Items.Clear();
			foreach (ProductInfo info in mInfoCache.Values)
			{
				if ((category == kAppGroup && !info.mIsApp) || (category == kExtGroup && info.mIsApp))
					continue;
				// An empty search gives index 0 and matches every name. The match ignores case, so
				// "MAKER" finds "Movie Maker".
				if (info.mName.IndexOf(mSearch.Text, StringComparison.CurrentCultureIgnoreCase) < 0)
					continue;
				ListViewItem row = new ListViewItem();
				row.SubItems[0].Name = kEnableColumn;
				row.SubItems.Add(info.mName).Name = kProductColumn;
				row.SubItems.Add("").Name = kDownloadColumn;
				// The row refers to the cached object, not a copy, so changes made through a row
				// land in mInfoCache.
				row.Tag = info;
				mProductList.Items.Add(row);
			}
			mProductList.EndUpdate();
			// Clearing the rows drops the selection, so the info pane is refreshed to match.
			UpdateProductInfo();
		}

		unsafe protected void UpdateProductInfo()
		{
			Guid id = GetSelectedProduct();
			string page = "";
			// Guid.Empty is treated as no selection and leaves the pane blank.
			if (id != Guid.Empty)
			{
				wstring nativeId = new wstring();
				ConvertUtil.MarshalString(id.ToString(), &nativeId);
				page = new string(mHost->GetProductInfo(&nativeId));
			}
			mProductInfo.DocumentText = page;
		}

		unsafe protected void TransferEnableProducts()
		{
			foreach (ProductInfo info in mInfoCache.Values)
			{
				// Every product with an enable box sends its current state, whether it is checked
				// or not.
				if (!info.mHasEnable)
					continue;
				wstring id = new wstring();
				ConvertUtil.MarshalString(info.ToString(), &id);
				mHost->SetEnable(&id, info.mCheckEnable);
			}
		}

		unsafe protected void TransferDownloadProducts()
		{
			foreach (ProductInfo info in mInfoCache.Values)
			{
				// Unchecked downloads send nothing, so the host is only ever told what to queue.
				if (!info.mCheckDownload)
					continue;
				wstring id = new wstring();
				ConvertUtil.MarshalString(info.ToString(), &id);
				mHost->QueueDownload(&id);
			}
		}

		private void InvalidateHover(ProductState from, ProductState to)
		{
			// An index of -1, or one past the current rows, does nothing.
			if (from.mIndex < 0 || from.mIndex >= mProductList.Items.Count)
				return;
			ProductInfo info = (ProductInfo)mProductList.Items[from.mIndex].Tag;
			// A button is repainted only when it is hovered in from but not in to on the same row.
			if (from.IsEnableSet(from.mIndex) && !to.IsEnableSet(from.mIndex))
				mProductList.Invalidate(info.mEnableBtnRect);
			if (from.IsDownloadSet(from.mIndex) && !to.IsDownloadSet(from.mIndex))
				mProductList.Invalidate(info.mDownloadBtnRect);
		}

		private void ProductList_MouseMove(object sender, MouseEventArgs e)
		{
			// Index -1 with both flags false means the pointer is over no button.
			ProductState state = new ProductState(-1, false, false);
			ListViewHitTestInfo hitTest = mProductList.HitTest(e.Location);
			if (hitTest != null && hitTest.Item != null && hitTest.Item.Tag != null)
			{
				ProductInfo info = (ProductInfo)hitTest.Item.Tag;
				state.mIndex = hitTest.Item.Index;
				state.mEnable = info.mHasEnable && info.mEnableBtnRect.Contains(e.Location);
				state.mDownload = info.mHasDownload && info.mDownloadBtnRect.Contains(e.Location);
			}

			// redraw the buttons that the mouse left or entered
			InvalidateHover(mMouseHover, state);
			// For example, moving from row 2's download button to row 3's enable box makes the
			// first call repaint row 2's button and this call repaint row 3's box.
			InvalidateHover(state, mMouseHover);
			mMouseHover = state;
		}

		private void SearchEdit_TextChanged(object sender, EventArgs e)
		{
			// A set flag means code is already changing the filters, so the list is not rebuilt a
			// second time.
			if( mSuppressSearchCategoryInteraction == true )
				return;

			mSuppressSearchCategoryInteraction = true;
			UpdateProducts(false);
			mSuppressSearchCategoryInteraction = false;
		}

		unsafe private void Update_Click(object sender, EventArgs e)
		{
			mHost->CheckForUpdates();
			mSuppressSearchCategoryInteraction = true;
			LoadProducts();
			// The category filter is kept if one is selected. The flag stops the search text
			// cleared inside UpdateProducts from firing a rebuild that would drop that category.
			UpdateProducts(mCategoryList.SelectedItems.Count > 0);
			mSuppressSearchCategoryInteraction = false;
		}

		unsafe private void Schedule_Click(object sender, EventArgs e)
		{
			mHost->ShowSchedule();
		}

		unsafe private void Help_Click(object sender, EventArgs e)
		{
			mHost->ShowHelp();
		}
	}
}
